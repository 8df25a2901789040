using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using alroVel;
using alroVel.Activity;
using alroVel.Route;
using alroVel.Route.RoutePoint;
using alroVel.User;
using EvriNia.AR;
using EvriNia.AR.Shared.Data;
using EvriNia.Properties;
using EvriNia.Routes;
using EvriNia.Tests.Training;
using Xunit;
using static EvriNia.Tests.Screens.Screens;

namespace EvriNia.Tests.AR
{
    /// <summary>
    /// The program's side of the AR ride, with the viewer's stand-in as ARProcess starts it: the
    /// apphost in ARViewer/ of the program's output, which the tests' output holds too.
    /// </summary>
    [Collection("Backend")]
    public class ARRideTests
    {
        [Fact]
        public async Task ARRide_OnTheSimulator_TheViewersSlopeReachesTheTrainer_UntilTheRoutesEnd_AndItsRecordOfTheMainPartIsRead()
        {
            dravivioUser user = (await Start("arrider")).LoggedUser;
            // 8 % up for 10 m, a point every 10 cm: set_route is longer than one of the viewer's reads.
            dravivioRoute route = new dravivioRoute() { OverView = new dravivioRouteOverview() { ID = 5, Name = "Ramp" } };
            route.GeometryPoints.AddRange(Enumerable.Range(0, 101).Select(i => new dravivioRouteGeometryPoint() { Distance = i / 10.0, Altitude = 100 + i * 0.008 }));
            ARRouteTraining ride = new ARRouteTraining(user, route, null, VideoTypeSelection.None, false);
            File.Delete(SydenorIni.ARLogFile);

            ride.StartViewer(-1);
            try
            {
                Assert.True(SpinWait.SpinUntil(() => Log().Contains($"Rider {user.Id} {user.UserName}."), 30000));
                Assert.Contains("Route 5 Ramp: 101 points, 10 m.", Log());
                // The simulated rider's 150 W up the viewer's 8 %.
                double uphill = dravivioRouteMath.GetSpeedFromWat(150, user.Weight + user.Bike.Weight, 8);
                Assert.True(SpinWait.SpinUntil(() => Math.Abs(TrainingTests.Trainer(user, dravivioAttribute.Speed) - uphill) < 0.01, 10000));
                // The viewer moves the rider on at the speeds update_rider carries.
                Assert.True(SpinWait.SpinUntil(() => Log().Contains("Route's end reached"), 30000));
                // quit: the trainer is back at its default power.
                Assert.True(SpinWait.SpinUntil(() => TrainingTests.Trainer(user, dravivioAttribute.Power) == 100, 10000));
                // The main part the viewer recorded before quit: a value a second, the rider's power.
                Assert.True(SpinWait.SpinUntil(() => ride.MainActivity != null, 10000));
                dravivioActivity main = ride.MainActivity;
                Assert.Equal((5, "Ramp", 10f), (main.VirtualRouteId, main.ActivityName, main.Distance));
                Assert.InRange(main.Duration.TotalSeconds, 10 / uphill - 1, 10 / uphill + 2);
                Assert.Equal(main.Duration.TotalSeconds, main.GetTimeseries(dravivioAttribute.Power).Values.Count);
                Assert.Equal(150, main.GetAverageValue(dravivioAttribute.Power));
            }
            finally
            {
                ride.Stop();
            }
        }

        private static string Log()
        {
            return File.Exists(SydenorIni.ARLogFile) ? File.ReadAllText(SydenorIni.ARLogFile) : "";
        }

        [Fact]
        public async Task EnvironmentData_GoesThroughTheSettings_AndSavesTheBikeOnceWhenTheSimulatorsPowerChanges()
        {
            dravivioUser user = (await Start("arsettings")).LoggedUser;
            AREnvironmentDataConverter converter = new AREnvironmentDataConverter(user);
            EnvironmentData before = converter.GetData();
            Assert.Equal((-1, false), (before.simulatorPower, before.saveActivity));
            EnvironmentData data = converter.GetData();
            data.mapType = before.mapType == 1 ? 2 : 1;
            data.warmUp = !before.warmUp;
            data.simulatorPower = 180;
            string userFile = Path.Combine(user.DataDir.FullName, "User.json");
            File.Delete(userFile);
            try
            {
                converter.SetData(data);
                EnvironmentData back = converter.GetData();
                Assert.Equal((data.mapType, data.warmUp, 180), (back.mapType, back.warmUp, back.simulatorPower));
                Assert.True(File.Exists(userFile));
                // The same power again: the bike is not saved again.
                File.Delete(userFile);
                converter.SetData(data);
                Assert.False(File.Exists(userFile));
            }
            finally
            {
                converter.SetData(before);
            }
        }
    }
}
