// Part of the stand-in for the product's backend server (stubs/Backend): the data it keeps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Backend
{
    /// <summary>
    /// The data the stand-in keeps, in memory for the run.
    /// </summary>
    public partial class BackendStore
    {
        private readonly ConcurrentDictionary<string, AsyncJob> jobs = new ConcurrentDictionary<string, AsyncJob>();
        private int lastJobId;
        private readonly ConcurrentDictionary<string, BackendUser> users = new ConcurrentDictionary<string, BackendUser>();
        private readonly ConcurrentDictionary<string, BackendUser> sessions = new ConcurrentDictionary<string, BackendUser>();
        private int lastUserId;
        private readonly ConcurrentDictionary<int, JsonObject> activities = new ConcurrentDictionary<int, JsonObject>();
        private int lastActivityId;
        private readonly ConcurrentQueue<JsonObject> comments = new ConcurrentQueue<JsonObject>();
        private static readonly string[] RouteUrls = { "arFileUrl", "videoUrl", "videoUrlHD", "arVideoUrl" };

        /// <summary>
        /// The routes shipped in Routes/*.json, by id; their URLs are relative to this server.
        /// </summary>
        private readonly Dictionary<int, JsonObject> routes = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Routes"), "*.json")
            .Select(file => JsonNode.Parse(File.ReadAllText(file)).AsObject()).ToDictionary(route => (int)route["overView"]["id"]);

        /// <summary>
        /// The ratings and comments users sent ({userid, routeid, rating, comment}).
        /// </summary>
        public IEnumerable<JsonObject> Comments => comments;

        /// <summary>
        /// A new job, running, that /async/state reports until it is completed.
        /// </summary>
        public AsyncJob AddJob()
        {
            AsyncJob job = new AsyncJob { Id = Interlocked.Increment(ref lastJobId).ToString(), State = "running" };
            jobs[job.Id] = job;
            return job;
        }

        public AsyncJob FindJob(string id)
        {
            return jobs.TryGetValue(id, out AsyncJob job) ? job : null;
        }

        /// <summary>
        /// A new session of the user of that name, who is created at the first sign-in.
        /// </summary>
        public string SignIn(string userName, out BackendUser user)
        {
            user = users.GetOrAdd(userName, name => new BackendUser { Id = Interlocked.Increment(ref lastUserId), UserName = name });
            string session = Guid.NewGuid().ToString("N");
            sessions[session] = user;
            return session;
        }

        public BackendUser FindSession(string session)
        {
            return sessions.TryGetValue(session, out BackendUser user) ? user : null;
        }

        /// <summary>
        /// Keeps an activity the user sent (in the form /activity/detail answers); its new id.
        /// </summary>
        public int AddActivity(BackendUser user, JsonObject activity)
        {
            int id = Interlocked.Increment(ref lastActivityId);
            activity["workoutid"] = id;
            activity["userid"] = user.Id;
            activities[id] = activity;
            return id;
        }

        public JsonObject FindActivity(int id)
        {
            return activities.TryGetValue(id, out JsonObject activity) ? activity : null;
        }

        /// <summary>
        /// The summaries of the user's activities, as /activity/find answers.
        /// </summary>
        public JsonArray FindActivities(BackendUser user)
        {
            string[] keys = { "workoutid", "duration", "distance", "title", "starttime", "activitysourcetype", "aggregates", "totals" };
            return new JsonArray(activities.Values.Where(a => (int)a["userid"] == user.Id)
                .Select(a => (JsonNode)new JsonObject(keys.Select(k => KeyValuePair.Create(k, a[k]?.DeepClone())))).ToArray());
        }

        /// <summary>
        /// The overviews of the routes whose name holds the request's Name, with a video if it asks
        /// for one, whose length, maximal and average slope lie within its ranges (a To of 0: no
        /// limit); the other fields of the request are not looked at.
        /// </summary>
        public JsonArray FindRoutes(JsonObject request, string baseUrl)
        {
            string name = (string)request["Name"];
            string owner = (string)request["Owner"];
            return new JsonArray(routes.Values.Where(route =>
            {
                JsonObject overview = route["overView"].AsObject();
                return (string.IsNullOrEmpty(name) || ((string)overview["name"]).Contains(name, StringComparison.OrdinalIgnoreCase))
                    && (string.IsNullOrEmpty(owner) || (string)overview["owner"] == owner)
                    && ((bool?)request["Video"] != true || overview["videoUrl"] != null) && InRange(Length(route), request, "Length")
                    && InRange((double)overview["maxSlope"], request, "MaximalSlope") && InRange((double)overview["averageSlope"], request, "AverageSlope");
            }).Select(route => (JsonNode)Overview(route, baseUrl)).ToArray());
        }

        /// <summary>
        /// The whole route, each split with the riders' best times to it from their records; null
        /// when there is no such route.
        /// </summary>
        public JsonObject FindRoute(int routeId, string baseUrl)
        {
            if (!routes.TryGetValue(routeId, out JsonObject data))
                return null;
            JsonObject route = data.DeepClone().AsObject();
            route["overView"] = Overview(data, baseUrl);
            var records = Records(routeId).Select(r => (r.User, Distances: Series(r.Ride, 5))).ToList();
            foreach (JsonNode split in route["splits"].AsArray())
            {
                // A value a second: the time to the split is that of the first value that reaches it.
                double distance = (double)split["distance"];
                split["userResults"] = new JsonArray(records.Select(r => (r.User, Second: Array.FindIndex(r.Distances, d => d >= distance) + 1)).Where(r => r.Second > 0)
                    .OrderBy(r => r.Second).Select((r, i) => (JsonNode)UserJson(r.User, new JsonObject { ["timeMs"] = 1000 * r.Second, ["position"] = i + 1 })).ToArray());
            }
            return route;
        }

        /// <summary>
        /// A page of the route's records whose rider's name holds userName: sorted by the name (true:
        /// A to Z), else by the duration (false: the slowest first), else the fastest first; null
        /// when there is no such route.
        /// </summary>
        public JsonArray FindRouteRecords(int routeId, string userName, bool? sortUserName, bool? sortDuration, int start, int count)
        {
            if (!routes.ContainsKey(routeId))
                return null;
            IEnumerable<(BackendUser User, JsonObject Ride)> records = Records(routeId).Where(r => userName == null || r.User.UserName.Contains(userName, StringComparison.OrdinalIgnoreCase));
            if (sortUserName != null)
                records = sortUserName.Value ? records.OrderBy(r => r.User.UserName, StringComparer.OrdinalIgnoreCase) : records.OrderByDescending(r => r.User.UserName, StringComparer.OrdinalIgnoreCase);
            else if (sortDuration == false)
                records = records.OrderByDescending(r => (double)r.Ride["duration"]);
            return new JsonArray(records.Skip(start).Take(count).Select(r => (JsonNode)UserJson(r.User, new JsonObject
            {
                ["activityID"] = (int)r.Ride["workoutid"],
                ["averageSpeed"] = (double)r.Ride["distance"] / (double)r.Ride["duration"],
            })).ToArray());
        }

        /// <summary>
        /// Keeps the user's rating and comment of the route; false when there is no such route.
        /// </summary>
        public bool AddComment(BackendUser user, JsonObject comment)
        {
            if (!routes.ContainsKey((int)comment["routeid"]))
                return false;
            comment["userid"] = user.Id;
            comments.Enqueue(comment);
            return true;
        }

        /// <summary>
        /// The route's records: each rider's fastest activity on the whole route, the fastest first.
        /// </summary>
        private List<(BackendUser User, JsonObject Ride)> Records(int routeId)
        {
            double length = Length(routes[routeId]);
            return activities.Values.Where(a => (int?)a["virtualrouteid"] == routeId && (double)a["distance"] >= length)
                .GroupBy(a => (int)a["userid"]).Select(g => g.MinBy(a => (double)a["duration"])).OrderBy(a => (double)a["duration"])
                .Select(a => (users.Values.First(u => u.Id == (int)a["userid"]), a)).ToList();
        }

        /// <summary>
        /// The values of the activity's series of that attribute (NaN where there is none), from
        /// its base64 of GZip-compressed JSON; empty when it has no such series.
        /// </summary>
        private static double[] Series(JsonObject activity, int attributeId)
        {
            using GZipStream json = new GZipStream(new MemoryStream(Convert.FromBase64String((string)activity["timeseries"])), CompressionMode.Decompress);
            JsonNode series = JsonNode.Parse(json).AsArray().FirstOrDefault(ts => (int)ts["meta"]["atributeid"] == attributeId);
            return series?["data"].AsArray().Select(v => v.GetValueKind() == JsonValueKind.Number ? (double)v : double.NaN).ToArray() ?? new double[0];
        }

        /// <summary>
        /// The route's overview with its URLs on this server.
        /// </summary>
        private static JsonObject Overview(JsonObject route, string baseUrl)
        {
            JsonObject overview = route["overView"].DeepClone().AsObject();
            foreach (string key in RouteUrls.Where(key => overview[key] != null))
                overview[key] = baseUrl + "/" + (string)overview[key];
            return overview;
        }

        private static double Length(JsonObject route)
        {
            return (double)route["geometryPoints"].AsArray().Last()["distance"];
        }

        private static bool InRange(double value, JsonObject request, string name)
        {
            double to = (double?)request[name + "To"] ?? 0;
            return value >= ((double?)request[name + "From"] ?? 0) && (to <= 0 || value <= to);
        }

        /// <summary>
        /// The user's id, name, country, avatar and gender, in the fields of the object.
        /// </summary>
        private static JsonObject UserJson(BackendUser user, JsonObject fields)
        {
            JsonNode profile = JsonSerializer.SerializeToNode(user.Profile());
            fields["userId"] = user.Id;
            fields["userName"] = user.UserName;
            fields["userCountryCode"] = profile["countryCode"]?.DeepClone();
            fields["userAvatarURL"] = profile["avatarURL"]?.DeepClone();
            fields["userGender"] = profile["gender"]?.DeepClone();
            return fields;
        }

        /// <summary>
        /// Sets what the user has paid for; nothing but a test calls it, so users have free access.
        /// </summary>
        public void SetFreeAccess(string userName, bool freeAccess)
        {
            users[userName].FreeAccess = freeAccess;
        }
    }

    /// <summary>
    /// A background job as /async/state sends it: state is running, finished or failed.
    /// </summary>
    public class AsyncJob
    {
        public string Id { get; set; }
        public string State { get; set; }
        public string StateDetail { get; set; }
        public JsonNode Result { get; set; }
        public bool Completed { get; set; }
    }

    /// <summary>
    /// A signed-up user. The profile holds made-up values; the zones follow the FTP and a maximum
    /// heart rate of 190.
    /// </summary>
    public class BackendUser
    {
        private const int Ftp = 200;
        private static readonly byte[][] ZoneColors = { new byte[] { 128, 128, 128 }, new byte[] { 0, 112, 192 }, new byte[] { 0, 176, 80 }, new byte[] { 255, 192, 0 }, new byte[] { 192, 0, 0 } };

        public int Id { get; set; }
        public string UserName { get; set; }
        public bool FreeAccess { get; set; } = true;

        public object Profile()
        {
            return new
            {
                id = Id, userName = UserName, countryCode = "CZ", avatarURL = (string)null, weight = 75, gender = "Male", ftp = Ftp,
                unitSystem = "Metric", subscription = new { isFreeAccess = FreeAccess },
                bike = new { weight = 10, gears = new { count = 22, selectedGearIndex = 10 } },
                zonesSettings = new[] { Zones("Power", Ftp, 0.55, 0.75, 0.9, 1.05, 1.5), Zones("HeartRate", 190, 0.6, 0.7, 0.8, 0.9, 1) },
            };
        }

        /// <summary>
        /// Five zones, each up to its share of top.
        /// </summary>
        private static object Zones(string type, double top, params double[] shares)
        {
            return new
            {
                type,
                zones = shares.Select((share, i) => new { id = i + 1, thresholdValue = Math.Round(top * share), r = ZoneColors[i][0], g = ZoneColors[i][1], b = ZoneColors[i][2] }),
            };
        }
    }
}
