// Part of the stand-in for the product's backend server (stubs/Backend): the online races, the
// users' notifications, career tasks and challenges it keeps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace Backend
{
    public partial class BackendStore
    {
        /// <summary>
        /// The races of Races.json, their starts counted from the stand-in's.
        /// </summary>
        private readonly List<BackendRace> races = LoadRaces();
        private readonly ConcurrentDictionary<int, List<JsonObject>> notifications = new ConcurrentDictionary<int, List<JsonObject>>();
        private int lastNotificationId;

        private static List<BackendRace> LoadRaces()
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            List<BackendRace> races = JsonSerializer.Deserialize<List<BackendRace>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Races.json")), JsonSerializerOptions.Web);
            races.ForEach(race => race.Start = now.AddMinutes(race.StartMinutes));
            return races;
        }

        public BackendRace FindRace(int id)
        {
            return races.FirstOrDefault(race => race.Id == id);
        }

        public JsonArray FindRaces(string baseUrl)
        {
            return new JsonArray(races.Select(race => (JsonNode)RaceJson(race, baseUrl)).ToArray());
        }

        /// <summary>
        /// The race as the client reads it: its status now, the SHA-256 (hex) of its password,
        /// its route's overview; a rider who never rode a finished race did not finish.
        /// </summary>
        public JsonObject RaceJson(BackendRace race, string baseUrl)
        {
            string status = race.Status(DateTimeOffset.UtcNow);
            lock (race)
                return new JsonObject
                {
                    ["id"] = race.Id, ["name"] = race.Name, ["startTime"] = race.Start.UtcDateTime, ["status"] = status,
                    ["registrationClosed"] = status == "Finished",
                    ["password"] = race.Password == null ? null : Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(race.Password))),
                    ["deviceFilter"] = race.DeviceFilter, ["routeId"] = race.RouteId, ["route"] = Overview(routes[race.RouteId], baseUrl), ["ownerUserName"] = race.Owner,
                    ["riders"] = new JsonArray(race.Riders.Select(r =>
                    {
                        JsonNode rider = r.DeepClone();
                        if (status == "Finished" && (string)rider["status"] == "StatusRegistered")
                            rider["status"] = "StatusDnF";
                        return rider;
                    }).ToArray()),
                };
        }

        /// <summary>
        /// Registers the user (with the next race number, and a notification) until the race is
        /// over, or unregisters the user before its start; null when done, else why not.
        /// </summary>
        public string Register(BackendUser user, BackendRace race, bool register)
        {
            string status = race.Status(DateTimeOffset.UtcNow);
            lock (race)
            {
                JsonObject rider = race.Riders.FirstOrDefault(r => (int)r["userId"] == user.Id);
                if (!register)
                {
                    if (status == "Running" || status == "Finished")
                        return "The race has started.";
                    race.Riders.Remove(rider);
                    return null;
                }
                if (status == "Finished")
                    return "The registration is closed.";
                if (rider == null)
                {
                    int number = race.Riders.Select(r => (int)r["raceNumber"]).DefaultIfEmpty(0).Max() + 1;
                    race.Riders.Add(UserJson(user, new JsonObject { ["raceNumber"] = number, ["status"] = "StatusRegistered", ["distance"] = 0.0, ["rideTime"] = 0.0 }));
                    AddNotification(user, "EventRouteScheduled", $"Registered to {race.Name}", $"The race starts at {race.Start:u}.", race.RouteId.ToString());
                }
                return null;
            }
        }

        /// <summary>
        /// The rider after the progress the user sent ({distance, ridetime, finished}): taken while
        /// the race runs, unless the rider has finished or sent a later time; finished when it
        /// says so at the route's end. Null and the error when refused.
        /// </summary>
        public JsonObject Progress(BackendUser user, BackendRace race, JsonObject progress, out string error)
        {
            lock (race)
            {
                JsonObject rider = race.Riders.FirstOrDefault(r => (int)r["userId"] == user.Id);
                error = rider == null ? "Not registered to the race." : (string)rider["status"] != "StatusFinished" && race.Status(DateTimeOffset.UtcNow) != "Running" ? "The race is not running." : null;
                if (error != null)
                    return null;
                double distance = (double)progress["distance"], rideTime = (double)progress["ridetime"];
                if ((string)rider["status"] != "StatusFinished" && rideTime >= (double)rider["rideTime"])
                {
                    rider["distance"] = distance;
                    rider["rideTime"] = rideTime;
                    rider["status"] = (bool)progress["finished"] && distance >= Length(routes[race.RouteId]) ? "StatusFinished" : "StatusAlmostLive";
                }
                return rider.DeepClone().AsObject();
            }
        }

        /// <summary>
        /// The user's notifications: a welcome one, then one for each race registration.
        /// </summary>
        public JsonArray FindNotifications(BackendUser user)
        {
            List<JsonObject> list = Notifications(user);
            lock (list)
                return new JsonArray(list.Select(n => n.DeepClone()).ToArray());
        }

        /// <summary>
        /// Marks the user's notification read; false when the user has none with that id.
        /// </summary>
        public bool ReadNotification(BackendUser user, int id)
        {
            List<JsonObject> list = Notifications(user);
            lock (list)
            {
                JsonObject notification = list.FirstOrDefault(n => (int)n["id"] == id);
                if (notification != null)
                    notification["read"] = true;
                return notification != null;
            }
        }

        /// <summary>
        /// The tasks every user has, with the user's progress from the activities the user uploaded:
        /// an FTP test, a ride on route 1, the longest ride and all rides (km); the climbing of
        /// ChallengePower is not computed.
        /// </summary>
        public JsonArray CareerTasks(BackendUser user)
        {
            List<JsonObject> rides = activities.Values.Where(a => (int)a["userid"] == user.Id).ToList();
            double[] km = rides.Select(a => (double)a["distance"] / 1000).DefaultIfEmpty(0).ToArray();
            bool ftpTest = rides.Any(a => (int)a["activitysourcetype"] == 1);
            bool route = rides.Any(a => (int)a["virtualrouteid"] == 1);
            return new JsonArray(
                CareerTask("FtpTest", 0, false, 0, ftpTest, "Ride an FTP test to set your zones."),
                CareerTask("Route", 1, false, 0, route, "Ride Lakeside Road."),
                CareerTask("ChallengeDistance", 20, false, (int)km.Max(), km.Max() >= 20, "Ride 20 km in one ride."),
                CareerTask("ChallengeDistanceTotal", 100, true, (int)km.Sum(), km.Sum() >= 100, "Ride 100 km in all."),
                CareerTask("ChallengePower", 500, false, 0, false, "Climb @@value in one ride."));
        }

        /// <summary>
        /// Three challenges of this month (local time) with the user's progress from the activities
        /// uploaded in it: the distance (km), the climbing along the routes (m) and the rides.
        /// </summary>
        public JsonArray Challenges(BackendUser user)
        {
            DateTime start = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), end = start.AddMonths(1);
            List<JsonObject> rides = activities.Values.Where(a => (int)a["userid"] == user.Id && (DateTime)a["starttime"] >= start && (DateTime)a["starttime"] < end).ToList();
            return new JsonArray(
                Challenge(1, "Monthly 300 km", "Ride 300 km in all this month.", start, end, 300, rides.Sum(a => (double)a["distance"]) / 1000),
                Challenge(2, "Monthly climb", "Climb 1000 m along the routes this month.", start, end, 1000, rides.Sum(Climb)),
                Challenge(3, "Ten rides", "Ride ten times this month.", start, end, 10, rides.Count));
        }

        private static JsonObject Challenge(int id, string name, string description, DateTime start, DateTime end, int value, double userValue)
        {
            return new JsonObject
            {
                ["id"] = id, ["name"] = name, ["description"] = description, ["start"] = start.ToUniversalTime(), ["end"] = end.ToUniversalTime(),
                ["value"] = value, ["userValue"] = (int)userValue,
            };
        }

        /// <summary>
        /// The rises between the route's points (m) up to the distance the activity rode on it; 0
        /// for a ride on no route.
        /// </summary>
        private double Climb(JsonObject ride)
        {
            if (!routes.TryGetValue((int)ride["virtualrouteid"], out JsonObject route))
                return 0;
            JsonArray points = route["geometryPoints"].AsArray();
            return points.Zip(points.Skip(1)).Where(p => (double)p.Second["distance"] <= (double)ride["distance"])
                .Sum(p => Math.Max(0, (double)p.Second["altitude"] - (double)p.First["altitude"]));
        }

        private static JsonObject CareerTask(string type, int value, bool multi, int userValue, bool finished, string description)
        {
            return new JsonObject { ["type"] = type, ["value"] = value, ["isMultiTask"] = multi, ["userValue"] = userValue, ["isFinished"] = finished, ["description"] = description };
        }

        private List<JsonObject> Notifications(BackendUser user)
        {
            return notifications.GetOrAdd(user.Id, id => new List<JsonObject> { NewNotification("RouteReady", "Lakeside Road is ready", "Ride along the lake whenever you like.", "1") });
        }

        private void AddNotification(BackendUser user, string type, string title, string text, string value)
        {
            List<JsonObject> list = Notifications(user);
            lock (list)
                list.Add(NewNotification(type, title, text, value));
        }

        private JsonObject NewNotification(string type, string title, string text, string value)
        {
            return new JsonObject
            {
                ["id"] = Interlocked.Increment(ref lastNotificationId), ["type"] = type, ["title"] = title, ["text"] = text, ["value"] = value,
                ["created"] = DateTime.UtcNow, ["read"] = false,
            };
        }
    }

    /// <summary>
    /// A race of Races.json and its riders ({userId, userName, …, raceNumber, status, distance,
    /// rideTime}).
    /// </summary>
    public class BackendRace
    {
        /// <summary>
        /// Riders may enter this long before the start.
        /// </summary>
        private static readonly TimeSpan EnteringTime = TimeSpan.FromMinutes(10);

        public int Id { get; set; }
        public string Name { get; set; }
        public int RouteId { get; set; }

        /// <summary>
        /// Minutes from the stand-in's start to the race's.
        /// </summary>
        public double StartMinutes { get; set; }

        /// <summary>
        /// The race is over this long after its start.
        /// </summary>
        public double DurationMinutes { get; set; }

        public string Owner { get; set; }

        /// <summary>
        /// Names of the client's device filter flags.
        /// </summary>
        public string DeviceFilter { get; set; }

        /// <summary>
        /// Plain; clients get its hash. Null: none.
        /// </summary>
        public string Password { get; set; }

        public DateTimeOffset Start { get; set; }
        public List<JsonObject> Riders { get; } = new List<JsonObject>();

        /// <summary>
        /// Scheduled, Entering (before the start), Running, Finished.
        /// </summary>
        public string Status(DateTimeOffset now)
        {
            return now < Start - EnteringTime ? "Scheduled" : now < Start ? "Entering" : now < Start.AddMinutes(DurationMinutes) ? "Running" : "Finished";
        }
    }
}
