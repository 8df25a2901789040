using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using EvriNia.AR;
using alroVel.Logging.GA;
using EvriNia.AR.Shared;
using Xunit;

namespace EvriNia.Tests.Build
{
    public class FirstCommitJobsTests
    {
        [Fact]
        public void Base36_RoundTripsAndWritesUpperCaseDigits()
        {
            Assert.Equal("2S", Base36Converter.ToBase36(100));
            Assert.Equal("-2S", Base36Converter.ToBase36(-100));
            Assert.Equal(100, Base36Converter.FromBase36("2S"));
            Assert.Equal(int.MaxValue, Base36Converter.FromBase36(Base36Converter.ToBase36(int.MaxValue)));
        }

        [Fact]
        public void UnityMessage_SplitOverTwoReads_IsPutBackTogether()
        {
            string wire = UnityMessage.BuildMessage("set_slope", "{\"slope\":2.5}") + UnityMessage.BuildMessage("quit");
            UnityMessageParser parser = new UnityMessageParser();

            parser.AddInput(wire.Substring(0, 15));
            Assert.Empty(parser.ParseAll());

            parser.AddInput(wire.Substring(15));
            var messages = parser.ParseAll().ToList();

            Assert.Equal(new[] { "set_slope", "quit" }, messages.Select(m => m.Command));
            Assert.Equal("{\"slope\":2.5}", messages[0].Data);
            Assert.Null(messages[1].Data);
        }

        [Fact]
        public async Task ARIpcServer_ExchangesUtf16TextWithItsOneViewer()
        {
            using (ARIpcServer server = new ARIpcServer())
            using (TcpClient viewer = new TcpClient())
            {
                server.Start();
                Task accepted = server.AcceptClient();
                await viewer.ConnectAsync("127.0.0.1", server.Port);
                await accepted;
                NetworkStream stream = viewer.GetStream();

                byte[] sent = Encoding.Unicode.GetBytes(UnityMessage.BuildMessage("connected"));
                await stream.WriteAsync(sent, 0, sent.Length);
                Assert.Equal("connected 0  ", await server.Read());

                await server.WriteAsync("quit 0  ");
                byte[] received = new byte[16];
                int read = await stream.ReadAsync(received, 0, received.Length);
                Assert.Equal("quit 0  ", Encoding.Unicode.GetString(received, 0, read));

                viewer.Close();
                Assert.Null(await server.Read());
            }
        }
    }
}
