using System.IO;
using System.Linq;
using System.Threading.Tasks;
using alroVel;
using Backend;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace EvriNia.Tests.Api
{
    /// <summary>
    /// Starts the backend stand-in on a free port of 127.0.0.1 and points alroVel at it, with an
    /// empty data folder; stops it after the collection. Tests that use the backend or the data
    /// folder join [Collection("Backend")].
    /// </summary>
    public sealed class BackendFixture : IAsyncLifetime
    {
        private WebApplication app;

        public string Url { get; private set; }

        public BackendStore Store => app.Services.GetRequiredService<BackendStore>();

        public async Task InitializeAsync()
        {
            app = BackendServer.Build("http://127.0.0.1:0");
            await app.StartAsync();
            Url = app.Urls.First();
            dravivioApplicationBackendConfig.ServerUrl = Url;
            dravivioApplicationBackendConfig.AppVersion ??= "1.0";
            dravivioApplicationBackendConfig.DataDir = Directory.CreateTempSubdirectory("EvriNia.Tests");
        }

        public async Task DisposeAsync()
        {
            await app.DisposeAsync();
            dravivioApplicationBackendConfig.DataDir.Delete(true);
        }
    }

    [CollectionDefinition("Backend")]
    public class BackendCollection : ICollectionFixture<BackendFixture> { }
}
