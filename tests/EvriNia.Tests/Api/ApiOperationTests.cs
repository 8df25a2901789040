using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using alroVel;
using alroVel.Api;
using alroVel.AR;
using alroVel.Route;
using Backend;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvriNia.Tests.Api
{
    [Collection("Backend")]
    public class ApiOperationTests
    {
        private readonly BackendFixture backend;

        public ApiOperationTests(BackendFixture backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// The probes exist only to reach the protected ParseResult.
        /// </summary>
        private class ServerTimeProbe : dravivioApiOperationGetServerTime
        {
            public ServerTimeProbe() : base(null) { }

            public DateTime Parse(JToken json) => ParseResult(json);
        }

        private class AsyncStateProbe : dravivioApiOperationGetAsyncState
        {
            public AsyncStateProbe(string id) : base(null, id) { }

            public dravivioAsyncStateData Parse(JObject json) => ParseResult(json);
        }

        [Fact]
        public async Task ServerTime_IsTheServersClockPlusHalfTheRoundTrip()
        {
            DateTime before = DateTime.UtcNow;
            ServerTimeProbe op = new ServerTimeProbe();
            await op.Start();

            op.ThrowExceptionIfError();
            Assert.InRange(op.Result, before.AddSeconds(-1), DateTime.UtcNow.AddSeconds(1));
            Assert.True(op.ElapsedTime > TimeSpan.Zero);
            // A server time of 0 gives the epoch plus half the measured round trip.
            Assert.Equal(DateTime.UnixEpoch + TimeSpan.FromTicks(op.ElapsedTime.Ticks / 2), op.Parse(new JValue(0.0)));
            // A response that is not a single value throws.
            Assert.Throws<ApplicationException>(() => op.Parse(new JObject()));
        }

        [Fact]
        public async Task AsyncState_IsParsed_AnUnknownProcessIsNotFound_AnotherIdIsRefused()
        {
            AsyncJob job = backend.Store.AddJob();
            job.State = "finished";
            job.StateDetail = "imported";
            job.Result = JsonNode.Parse("{\"activityid\":7}");
            job.Completed = true;

            dravivioApiOperationGetAsyncState op = new dravivioApiOperationGetAsyncState(null, job.Id);
            await op.Start();
            Assert.True(op.Success);
            Assert.Equal(dravivioApiAsyncState.Finished, op.Result.State);
            Assert.Equal("imported", op.Result.StateDetail);
            Assert.Equal(7, (int)op.Result.Result["activityid"]);
            Assert.True(op.Result.Completed);

            dravivioApiOperationGetAsyncState unknown = new dravivioApiOperationGetAsyncState(null, "none");
            await unknown.Start();
            Assert.False(unknown.Success);
            Assert.Equal("No process none.", Assert.Throws<dravivioApiNotFoundException>(() => unknown.ThrowExceptionIfError()).Message);

            // A response whose id differs from the requested one is refused.
            Assert.Throws<InvalidOperationException>(() => new AsyncStateProbe("1").Parse(JObject.Parse("{\"id\":\"2\",\"state\":\"running\"}")));
        }

        [Fact]
        public async Task MultiplayerServer_IsGivenPerRouteAndRace_AndWithoutIds()
        {
            dravivioARDataManager manager = new dravivioARDataManager();

            MultiplayerServerInfo route = await manager.GetServerInfoForRoute(null, 12);
            Assert.True(route.IsValid());
            Assert.EndsWith("Room=route-12", route.ConnectionString);
            Assert.EndsWith("Room=race-5", (await manager.GetServerInfoForOnlineRace(null, 5)).ConnectionString);
            Assert.EndsWith("Room=lobby", manager.GetMPServer());
        }

        [Fact]
        public async Task ARFile_IsDownloaded_ThenAfterARestartRefreshedWithA304()
        {
            dravivioRouteOverview route = new dravivioRouteOverview() { ID = 1, ARFileUrl = backend.Url + "/ar/route_1.bundle" };
            string shipped = Path.Combine(AppContext.BaseDirectory, "ARFiles", "route_1.bundle");
            dravivioARDataManager manager = new dravivioARDataManager();

            Assert.Null(manager.GetARFile(route));
            string path = await manager.GetOrDownloadARFileAsync(route);
            Assert.Equal(File.ReadAllText(shipped), File.ReadAllText(path));
            Assert.Equal(path, manager.GetARFile(route));

            // The validators are saved in the background; a new manager (a restart) asks again.
            string list = Path.Combine(Path.GetDirectoryName(path), "_cache.json");
            for (int i = 0; i < 100 && !(File.Exists(list) && File.ReadAllText(list).Contains("eTag")); i++)
                await Task.Delay(50);
            File.WriteAllText(path, "kept");
            // The file is given new content and an old time. A 304 then has to leave the content
            // as it is and only reset the time.
            File.SetLastWriteTimeUtc(path, new DateTime(2000, 1, 1));

            Assert.Equal(path, await new dravivioARDataManager().GetOrDownloadARFileAsync(route));
            Assert.Equal("kept", File.ReadAllText(path));
            DateTime served = File.GetLastWriteTimeUtc(shipped);
            // HTTP dates carry whole seconds, so the served time is cut to the second before it is
            // compared.
            Assert.Equal(served.AddTicks(-(served.Ticks % TimeSpan.TicksPerSecond)), File.GetLastWriteTimeUtc(path));
        }
    }
}
