// Part of the stand-in for the product's backend server (stubs/Backend): the operations of the
// workouts and of the workouts of the day in TrainingPeaks.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// The workouts of Workouts.json with their segments, in the list and one by id; the user's
        /// workouts of the day in TrainingPeaks are those marked for it.
        /// </summary>
        private static void MapWorkouts(WebApplication app)
        {
            app.MapGet("/interval/find", (HttpRequest request, BackendStore store) => SignedIn(request, store, user => Results.Json(store.FindWorkouts(false))));
            app.MapGet("/interval/detail", (HttpRequest request, int intervalid, BackendStore store) => SignedIn(request, store, user =>
                store.FindWorkout(intervalid) is JsonNode workout ? Results.Json(workout) : Error(StatusCodes.Status404NotFound, $"No workout {intervalid}.")));
            app.MapGet("/trainingpeaks/today", (HttpRequest request, BackendStore store) => SignedIn(request, store, user => Results.Json(store.FindWorkouts(true))));
        }
    }
}
