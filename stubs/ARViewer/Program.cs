// Stand-in for the AR viewer (a Unity program, a host that is not rebuilt): ARProcess starts it in
// the viewer's place. It connects to -app-port on 127.0.0.1, speaks the program's framing
// (AR/Shared/UnityMessage.cs, UTF-16LE), takes the handshake, moves each local rider along the
// route at the speed of its update_rider values, and sends set_power, set_gear and set_slope for
// it and quit at the route's end; it exits when the connection closes. It draws nothing; before
// quit it records each rider's main part into the rider's mainTrainingFilePath (it rides no
// warm-up or cool-down, so their files stay unwritten). The other arguments of ARProcess are taken
// and ignored, except -arlogfile, where it writes its log (else to the console).
// Start by hand: dotnet stubs/ARViewer/bin/Debug/net10.0-windows/ARViewer.dll -app-port <port>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using alroVel;
using alroVel.IO;
using alroVel.Training;
using EvriNia.AR.Shared;
using EvriNia.AR.Shared.Data;

namespace ARViewer
{
    public static class Program
    {
        /// <summary>
        /// A local rider: where it is on the route, the time stamp of its last speed and the slope
        /// last sent for it (null: its ride has not started), the time stamp of its first values
        /// and the values it had at each second since (by attribute).
        /// </summary>
        private class Rider
        {
            public AddRiderData Data;
            public double Distance;
            public double? Time;
            public float? Slope;
            public double Start;
            public List<Dictionary<int, double>> Seconds = new List<Dictionary<int, double>>();
        }

        /// <summary>
        /// What the program reads as no value (dravivioActivityFactory.ArTrainingInvalidValue).
        /// </summary>
        private const double InvalidValue = -99999;

        private static readonly Dictionary<int, Rider> riders = new Dictionary<int, Rider>();
        private static string logFile;
        private static NetworkStream stream;
        private static EnvironmentData environment;
        private static SetRouteData route;
        private static bool quitSent;

        public static int Main(string[] args)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i]] = args[i + 1];
            }

            if (!options.TryGetValue("-app-port", out string port))
            {
                Console.Error.WriteLine("Usage: ARViewer -app-port <port> [-arlogfile <file>]");
                return 1;
            }

            logFile = options.GetValueOrDefault("-arlogfile");

            using TcpClient client = new TcpClient();
            client.Connect(IPAddress.Loopback, int.Parse(port));
            stream = client.GetStream();
            Log($"Connected to port {port}.");
            Send(UnityMessage.ConnectedCommand, null);

            StreamReader reader = new StreamReader(stream, Encoding.Unicode);
            UnityMessageParser parser = new UnityMessageParser();
            char[] buffer = new char[4096];
            try
            {
                int read;
                while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                {
                    parser.AddInput(new string(buffer, 0, read));
                    foreach (UnityMessage message in parser.ParseAll())
                    {
                        Handle(message);
                    }
                }
            }
            catch (IOException)
            {
                // The program resets the connection when it goes away.
            }

            Log("Connection closed.");
            return 0;
        }

        private static void Handle(UnityMessage message)
        {
            switch (message.Command)
            {
                case UnityMessage.SetEnvironmentCommand:
                    environment = JsonHelper.LoadJsonFromString<EnvironmentData>(message.Data);
                    break;
                case UnityMessage.SetRouteCommand:
                    route = JsonHelper.LoadJsonFromString<SetRouteData>(message.Data);
                    Log($"Route {route.routeID} {route.routeName}: {route.points.Length} points, {End()} m.");
                    break;
                case UnityMessage.RouteSplitsCommand:
                    Log($"{JsonHelper.LoadJsonFromString<RouteSplitsData>(message.Data).splits.Length} splits.");
                    break;
                case UnityMessage.AddRiderCommand:
                    AddRiderData rider = JsonHelper.LoadJsonFromString<AddRiderData>(message.Data);
                    riders[rider.ID] = new Rider { Data = rider };
                    Log($"Rider {rider.ID} {rider.name}.");
                    break;
                case UnityMessage.AddVirtualRiderCommand:
                    // A virtual rider comes with its recorded series but no speed, and nothing
                    // the viewer sends is about it, so it is only named here.
                    AddVirtualRiderData partner = JsonHelper.LoadJsonFromString<AddVirtualRiderData>(message.Data);
                    Log($"Virtual rider {partner.ID} {partner.name}.");
                    break;
                case UnityMessage.UpdateRiderCommand:
                    UpdateRider(JsonHelper.LoadJsonFromString<UpdateRiderData>(message.Data));
                    break;
                default:
                    Log($"Unknown command: {message.Command}");
                    break;
            }
        }

        /// <summary>
        /// The rider's first values start its ride: set_power where the environment gives the
        /// simulated rider's power (simulatorPower, ≥ 0 only on the program's simulated trainer),
        /// set_gear with the gear of add_rider where the trainer has gears (bikeGearCount > 0; the
        /// program keeps it on the bike). Each speed (m/s) moves the rider on over the seconds since
        /// its last one; set_slope follows (%, which also puts the trainer back to simulating the
        /// slope) whenever the slope under the rider changes, and quit once every local rider has
        /// reached the route's end.
        /// </summary>
        private static void UpdateRider(UpdateRiderData data)
        {
            if (route == null || !riders.TryGetValue(data.ID, out Rider rider))
            {
                return;
            }

            if (rider.Slope == null)
            {
                rider.Start = data.samples[0].timestamp;
                if (environment != null && environment.simulatorPower >= 0)
                {
                    Send(UnityMessage.SetPowerCommand, new SetPowerData { ID = rider.Data.ID, power = environment.simulatorPower });
                }

                if (rider.Data.bikeGearCount > 0)
                {
                    Send(UnityMessage.RiderGearChangedCommand, new SetGearData { ID = rider.Data.ID, gear = rider.Data.bikeGear });
                }
            }

            foreach (Sample sample in data.samples.Where(s => s.type == (int)dravivioAttribute.Speed))
            {
                if (rider.Time != null)
                {
                    rider.Distance += sample.value * Math.Max(0, sample.timestamp - rider.Time.Value);
                }

                rider.Time = sample.timestamp;
                Record(rider, (int)dravivioAttribute.Dest, Math.Min(rider.Distance, End()), sample.timestamp);
            }

            foreach (Sample sample in data.samples)
            {
                Record(rider, sample.type, sample.value, sample.timestamp);
            }

            float slope = SlopeAt(rider.Distance);
            if (slope != rider.Slope)
            {
                rider.Slope = slope;
                Send(UnityMessage.SetSlopeCommand, new SetSlopeData { ID = rider.Data.ID, Slope = slope });
            }

            if (!quitSent && riders.Values.All(r => r.Distance >= End()))
            {
                quitSent = true;
                Log($"Route's end reached at {rider.Distance:0} m.");
                foreach (Rider each in riders.Values)
                {
                    WriteMainPart(each);
                }

                Send(UnityMessage.QuitCommand, null);
            }
        }

        /// <summary>
        /// The value at its second of the ride; a second holds the values of the second before
        /// until new ones come.
        /// </summary>
        private static void Record(Rider rider, int type, double value, double timestamp)
        {
            int second = (int)(timestamp - rider.Start);
            while (rider.Seconds.Count <= second)
            {
                rider.Seconds.Add(new Dictionary<int, double>(rider.Seconds.LastOrDefault() ?? new Dictionary<int, double>()));
            }

            rider.Seconds[second][type] = value;
        }

        /// <summary>
        /// The rider's main part in the form dravivioActivityFactory.ParseActivityFromAR reads: the
        /// rider, the route, its start (local time), seconds and metres, no pauses, and a series of
        /// one value a second for each attribute, InvalidValue before its first value.
        /// </summary>
        private static void WriteMainPart(Rider rider)
        {
            if (rider.Data.mainTrainingFilePath == null)
            {
                return;
            }

            int[] types = rider.Seconds.SelectMany(s => s.Keys).Distinct().ToArray();
            var ride = new
            {
                userid = rider.Data.ID,
                // The sport of the program's own rides (dravivioTrainingLocalUser).
                sportid = 8,
                virtualrouteid = route.routeID,
                title = route.routeName,
                raceMode = route.race,
                activitysourcetype = (int)dravivioTrainingType.dravivioTrainingTypeRoute,
                currentweight = rider.Data.weight,
                currentftp = rider.Data.ftp,
                starttime = DateTimeOffset.FromUnixTimeMilliseconds((long)(rider.Start * 1000)).LocalDateTime.ToString("s"),
                duration = rider.Seconds.Count,
                distance = Math.Min(rider.Distance, End()),
                trainingPauses = new object[0],
                timeseries = types.Select(type => new
                {
                    meta = new { atributeid = type, interval = 1 },
                    data = rider.Seconds.Select(s => s.GetValueOrDefault(type, InvalidValue))
                })
            };
            File.WriteAllText(rider.Data.mainTrainingFilePath, JsonHelper.SaveJsonToString(ride));
            Log($"Main part of rider {rider.Data.ID}: {rider.Seconds.Count} s.");
        }

        /// <summary>
        /// The slope in % of the route's stretch at the distance (its last stretch from its end).
        /// </summary>
        private static float SlopeAt(double distance)
        {
            RoutePoint[] points = route.points;
            int i = 0;
            while (i + 2 < points.Length && points[i + 1].distance <= distance)
            {
                i++;
            }

            if (i + 1 >= points.Length || points[i + 1].distance <= points[i].distance)
            {
                return 0;
            }

            return (float)((points[i + 1].altitude - points[i].altitude) / (points[i + 1].distance - points[i].distance) * 100);
        }

        private static double End()
        {
            return route.points.Length > 0 ? route.points[route.points.Length - 1].distance : 0;
        }

        private static void Send(string command, object data)
        {
            string message = UnityMessage.BuildMessage(command, data == null ? null : JsonHelper.SaveJsonToString(data));
            byte[] bytes = Encoding.Unicode.GetBytes(message);
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void Log(string text)
        {
            if (logFile == null)
            {
                Console.WriteLine(text);
                return;
            }

            File.AppendAllText(logFile, $"{DateTime.Now:HH:mm:ss} {text}{Environment.NewLine}");
        }
    }
}
