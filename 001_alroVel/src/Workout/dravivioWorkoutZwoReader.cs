using System;
using System.IO;
using System.Xml.Linq;

namespace alroVel.Workout
{
    /// <summary>
    /// Reads a workout file in the .zwo format (XML) into a workout of Type dravivioWorkoutTypeFTP
    /// (no Id): its Name from &lt;name&gt;, its segments from the children of &lt;workout&gt;, whose
    /// powers are shares of the FTP (0.75: 75 %) and durations seconds:
    /// SteadyState (Duration, Power) is one segment; Warmup, Cooldown and Ramp (Duration, PowerLow at
    /// the start, PowerHigh at the end) are a segment a minute (the last one the rest), each at the
    /// ramp's power in its middle; IntervalsT (Repeat, OnDuration, OffDuration, OnPower, OffPower)
    /// is Repeat pairs of an on and an off segment; FreeRide (Duration), whose power is the rider's
    /// choice and which a workout on the trainer can't leave free, is held at an easy 50 %.
    /// A file that can't be read (no XML, no &lt;workout&gt;, a child of another kind or without
    /// those attributes, no segment) throws alroVelException, its message saying why.
    /// </summary>
    public static class dravivioWorkoutZwoReader
    {
        private const float FREE_RIDE_PERCENT = 50;
        private const int RAMP_STEP = 60;

        /// <summary>
        /// A workout without a name is named after the file.
        /// </summary>
        public static dravivioWorkout Read(string path)
        {
            dravivioWorkout workout = Read(() => XDocument.Load(path));
            if (string.IsNullOrEmpty(workout.Name))
                workout.Name = Path.GetFileNameWithoutExtension(path);
            return workout;
        }

        public static dravivioWorkout Read(Stream stream)
        {
            return Read(() => XDocument.Load(stream));
        }

        private static dravivioWorkout Read(Func<XDocument> load)
        {
            try
            {
                XDocument document = load();
                XElement parts = document.Root.Element("workout") ?? throw Error("it has no <workout>.");
                dravivioWorkout workout = new dravivioWorkout() { Type = dravivioWorkoutType.dravivioWorkoutTypeFTP, Name = (string)document.Root.Element("name") };
                foreach (XElement part in parts.Elements())
                    Add(workout, part);
                if (workout.Segments.Count == 0)
                    throw Error("its workout has no segments.");
                return workout;
            }
            catch (Exception e) when (!(e is alroVelException))
            {
                throw Error(e.Message);
            }
        }

        private static void Add(dravivioWorkout workout, XElement part)
        {
            switch (part.Name.LocalName)
            {
                case "SteadyState":
                    Add(workout, Seconds(part, "Duration"), Percent(part, "Power"));
                    break;
                case "Warmup":
                case "Cooldown":
                case "Ramp":
                    int duration = Seconds(part, "Duration");
                    float low = Percent(part, "PowerLow"), high = Percent(part, "PowerHigh");
                    for (int start = 0; start < duration; start += RAMP_STEP)
                    {
                        int length = Math.Min(RAMP_STEP, duration - start);
                        Add(workout, length, low + (high - low) * (start + length / 2f) / duration);
                    }
                    break;
                case "IntervalsT":
                    for (int i = (int)Number(part, "Repeat"); i > 0; i--)
                    {
                        Add(workout, Seconds(part, "OnDuration"), Percent(part, "OnPower"));
                        Add(workout, Seconds(part, "OffDuration"), Percent(part, "OffPower"));
                    }
                    break;
                case "FreeRide":
                    Add(workout, Seconds(part, "Duration"), FREE_RIDE_PERCENT);
                    break;
                default:
                    throw Error($"its workout has a part of an unknown kind, {part.Name}.");
            }
        }

        private static void Add(dravivioWorkout workout, int duration, float percent)
        {
            workout.Segments.Add(new dravivioWorkoutSegment() { Duration = duration, Value = percent });
        }

        private static int Seconds(XElement part, string name)
        {
            return (int)Math.Round(Number(part, name));
        }

        private static float Percent(XElement part, string name)
        {
            return (float)(Number(part, name) * 100);
        }

        private static double Number(XElement part, string name)
        {
            return (double?)part.Attribute(name) ?? throw Error($"its {part.Name} has no {name}.");
        }

        private static alroVelException Error(string reason)
        {
            return new alroVelException(new dravivioError("The workout file can't be read: " + reason));
        }
    }
}
