// Part of the stand-in for the product's backend server (stubs/Backend): the workouts it serves.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Backend
{
    public partial class BackendStore
    {
        /// <summary>
        /// The workouts of Workouts.json ({id, name, type, tss, rating, ofTheDay, segments}), their
        /// segments' values in % of the FTP.
        /// </summary>
        private readonly JsonArray workouts = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Workouts.json"))).AsArray();

        /// <summary>
        /// All the workouts, or those marked ofTheDay: every user's workouts of the day in
        /// TrainingPeaks, to which every user is connected.
        /// </summary>
        public JsonArray FindWorkouts(bool ofTheDay)
        {
            return new JsonArray(workouts.Where(w => !ofTheDay || (bool)w["ofTheDay"]).Select(w => w.DeepClone()).ToArray());
        }

        public JsonNode FindWorkout(int id)
        {
            return workouts.FirstOrDefault(w => (int)w["id"] == id)?.DeepClone();
        }
    }
}
