/*
 * Has one user record and import a ride, then has CreateVirtualRider build a virtual rider from
 * that ride while IoC hands out a second user's activity manager. The rider's ID, name and FTP
 * must match the recorder, and its power samples must match the recorded series.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using alroVel;
using alroVel.Activity;
using alroVel.Route.RouteRecords;
using Caliburn.Micro;
using EvriNia.AR;
using EvriNia.AR.Shared.Data;
using EvriNia.Tests.Activities;
using Xunit;

namespace EvriNia.Tests.AR
{
    [Collection("Backend")]
    public class RiderDataFactoryTests
    {
        [Fact]
        public async Task VirtualRider_CarriesTheRecordedRidesSeriesAndFtp()
        {
            dravivioActivityManager recorder = new dravivioActivityFileBasedManager(await ActivityManagerTests.SignIn("recorder"));
            dravivioActivity ride = ActivityManagerTests.Ride(recorder, DateTime.UtcNow.AddHours(-1), 180);
            await recorder.ImportActivity(ride);
            dravivioActivityManager viewer = new dravivioActivityFileBasedManager(await ActivityManagerTests.SignIn("spectator"));
            // The original resolver is kept so that finally can put it back; during the call, any
            // IoC lookup of any type and key gets the spectator's manager.
            Func<Type, string, object> getInstance = IoC.GetInstance;
            IoC.GetInstance = (type, key) => viewer;
            try
            {
                AddVirtualRiderData data = await new RiderDataFactory().CreateVirtualRider(new dravivioRouteRecord() { UserID = recorder.User.Id, UserName = "recorder", ActivityID = ride.Id });

                Assert.Equal((recorder.User.Id, "recorder", (double)recorder.User.FTP), (data.ID, data.name, data.ftp));
                VirtualRiderSamples power = data.samples.Single(s => s.type == dravivioAttribute.POWER);
                // The power samples carry the recorded power series in its serialized form.
                Assert.Equal(ride.GetTimeseries(dravivioAttribute.Power).SerializeValues, power.data);
            }
            finally
            {
                IoC.GetInstance = getInstance;
            }
        }
    }
}
