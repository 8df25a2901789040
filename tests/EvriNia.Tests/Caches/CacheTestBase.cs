using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using alroVel;
using Xunit;

namespace EvriNia.Tests.Caches
{
    /// <summary>
    /// Test helper: a loopback server and an empty temporary folder for each test.
    /// </summary>
    public abstract class CacheTestBase : IDisposable
    {
        internal readonly LoopbackHttpServer Server = new LoopbackHttpServer();
        protected readonly string Dir = Directory.CreateTempSubdirectory("evrinia-caches-").FullName;

        /// <summary>
        /// Sets the app version as the program's start does, before any test sends a request (the
        /// User-Agent is built once per process).
        /// </summary>
        [ModuleInitializer]
        internal static void SetAppVersion()
        {
            dravivioApplicationBackendConfig.AppVersion = AssemblyInfoHelper.GetInformationalVersion();
        }

        protected static byte[] Bytes(int count)
        {
            return Enumerable.Range(0, count).Select(i => (byte)(i * 7)).ToArray();
        }

        protected int RequestCount(string path)
        {
            return Server.Requests.Count(r => r.Path == path);
        }

        protected string LastHeader(string path, string header)
        {
            return Server.Requests.Last(r => r.Path == path).Headers[header];
        }

        protected static async Task WaitUntil(Func<bool> condition)
        {
            bool met = condition();
            for (int i = 0; i < 200 && !met; i++)
            {
                await Task.Delay(25);
                met = condition();
            }
            Assert.True(met);
        }

        public void Dispose()
        {
            Server.Dispose();
            try { Directory.Delete(Dir, true); }
            catch (IOException) { }  // a background save may still be writing
        }
    }
}
