// Part of the stand-in for the product's backend server (stubs/Backend): the data it keeps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.Json.Nodes;

namespace Backend
{
    /// <summary>
    /// The data the stand-in keeps, in memory for the run.
    /// </summary>
    public class BackendStore
    {
        private readonly ConcurrentDictionary<string, AsyncJob> jobs = new ConcurrentDictionary<string, AsyncJob>();
        private int lastJobId;
        private readonly ConcurrentDictionary<string, BackendUser> users = new ConcurrentDictionary<string, BackendUser>();
        private readonly ConcurrentDictionary<string, BackendUser> sessions = new ConcurrentDictionary<string, BackendUser>();
        private int lastUserId;
        private readonly ConcurrentDictionary<int, JsonObject> activities = new ConcurrentDictionary<int, JsonObject>();
        private int lastActivityId;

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
