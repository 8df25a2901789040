/*
 * Runs the AR viewer as its own dotnet process against an ARIpcServer and checks their exchange
 * end to end. The server listens first, and the viewer is given the server's port and a temporary
 * log file. Next and Send frame the traffic as UnityMessage command and data pairs with JSON
 * bodies. After the viewer's connected message, the test sends environment, route, splits, rider
 * and speed samples. It then expects power, gear, two slopes and quit back in that order, and the
 * route's end in the log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using alroVel;
using alroVel.IO;
using EvriNia.AR;
using EvriNia.AR.Shared;
using EvriNia.AR.Shared.Data;
using Xunit;

namespace EvriNia.Tests.AR
{
    public class ARViewerTests
    {
        /// <summary>
        /// The viewer stand-in's build, in the same bin/(configuration)/(framework) as the tests'.
        /// </summary>
        private static readonly string ViewerDll = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "EvriNia.Tests"), Path.Combine("stubs", "ARViewer")), "ARViewer.dll");

        [Fact]
        public async Task Viewer_RidesTheRouteAtTheRidersSpeed_SendsItsSlopesAndQuitsAtTheEnd()
        {
            using ARIpcServer server = new ARIpcServer();
            server.Start();
            // The accept is begun before the viewer process starts, so the viewer's connection is
            // already being awaited when it arrives.
            Task accept = server.AcceptClient();
            // A fresh temporary file for the viewer's log, deleted again in finally.
            string log = Path.GetTempFileName();
            using Process viewer = Process.Start("dotnet", $"\"{ViewerDll}\" -screen-fullscreen 0 -app-port {server.Port} -arlogfile \"{log}\" -routetest 0");
            try
            {
                await accept.WaitAsync(TimeSpan.FromSeconds(30));
                UnityMessageParser parser = new UnityMessageParser();
                async Task<(string, string)> Next()
                {
                    UnityMessage message;
                    // A read can hold part of a message or more than one; ParseNext gives null
                    // until a message is complete, and each further read, waited on for at most 30
                    // s, is added to the parser's input.
                    while ((message = parser.ParseNext()) == null)
                    {
                        parser.AddInput(await server.Read().WaitAsync(TimeSpan.FromSeconds(30)));
                    }

                    return (message.Command, message.Data);
                }

                Task Send(string command, object data) => server.WriteAsync(UnityMessage.BuildMessage(command, JsonHelper.SaveJsonToString(data)));

                // The viewer speaks first, with its connected message.
                Assert.Equal(UnityMessage.ConnectedCommand, (await Next()).Item1);

                // 2 % up for 100 m, then 1 % down for 100 m.
                await Send(UnityMessage.SetEnvironmentCommand, new EnvironmentData { simulatorPower = 180 });
                // The slopes follow from the points: (102 − 100) / 100 m is 2 % and (101 − 102) /
                // 100 m is −1 %.
                await Send(UnityMessage.SetRouteCommand, new SetRouteData { routeID = 1, routeName = "Test", points = new[]
                {
                    new RoutePoint { altitude = 100, distance = 0 },
                    new RoutePoint { altitude = 102, distance = 100 },
                    new RoutePoint { altitude = 101, distance = 200 }
                } });
                await Send(UnityMessage.RouteSplitsCommand, new RouteSplitsData { splits = new SplitResult[0] });
                await Send(UnityMessage.AddRiderCommand, new AddRiderData { ID = 7, name = "rider", bikeGearCount = 10, bikeGear = 3 });

                // 10 m/s at 0, 5, 12 and 20 s: at 0, 50, 120 and 200 m.
                foreach (int second in new[] { 0, 5, 12, 20 })
                {
                    // Timestamps 1000, 1005, 1012 and 1020 at 10 m/s put the rider at 0, 50, 120
                    // and 200 m, so 120 m is past the change at 100 m and 200 m is the route's
                    // end.
                    await Send(UnityMessage.UpdateRiderCommand, new { ID = 7, samples = new[] { new Sample { type = (int)dravivioAttribute.Speed, value = 10, timestamp = 1000 + second } } });
                }

                // The first replies echo what was sent: simulatorPower 180 comes back as a
                // set-power of 180 and bikeGear 3 as a gear change to 3, both ahead of the slopes.
                Assert.Equal(180, DataOf<SetPowerData>(await Next(), UnityMessage.SetPowerCommand).power);
                Assert.Equal(3, DataOf<SetGearData>(await Next(), UnityMessage.RiderGearChangedCommand).gear);
                Assert.Equal(2f, DataOf<SetSlopeData>(await Next(), UnityMessage.SetSlopeCommand).Slope, 0.001f);
                Assert.Equal(-1f, DataOf<SetSlopeData>(await Next(), UnityMessage.SetSlopeCommand).Slope, 0.001f);
                // Reaching 200 m makes the viewer send quit after the second slope.
                Assert.Equal(UnityMessage.QuitCommand, (await Next()).Item1);
                Assert.Contains("Route's end reached at 200 m.", File.ReadAllText(log));
            }
            finally
            {
                // Killed whatever the outcome, so the viewer process does not outlive the test.
                viewer.Kill();
                File.Delete(log);
            }
        }

        /// <summary>
        /// Checks the command first and only then parses the JSON body as T, so a message of the
        /// wrong kind fails as a command mismatch.
        /// </summary>
        private static T DataOf<T>((string Command, string Data) message, string command)
        {
            Assert.Equal(command, message.Command);
            return JsonHelper.LoadJsonFromString<T>(message.Data);
        }
    }
}
