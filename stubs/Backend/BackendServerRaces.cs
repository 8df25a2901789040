// Part of the stand-in for the product's backend server (stubs/Backend): the operations of the
// online races, the users' notifications, career tasks and challenges.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// The races of Races.json with registration and the riders' progress as they send it; each
        /// user's notifications with their read marks; each user's career tasks and challenges.
        /// </summary>
        private static void MapRaces(WebApplication app)
        {
            app.MapGet("/onlinerace/find", (HttpRequest request, BackendStore store) => SignedIn(request, store, user => Results.Json(store.FindRaces(BaseUrl(request)))));
            app.MapGet("/onlinerace/detail", (HttpRequest request, int raceid, BackendStore store) => SignedIn(request, store, user =>
                store.FindRace(raceid) is BackendRace race ? Results.Json(store.RaceJson(race, BaseUrl(request))) : NoRace(raceid)));
            app.MapPost("/onlinerace/register", (HttpRequest request, JsonObject body, BackendStore store) => SignedIn(request, store, user => Registration(store, user, body, true)));
            app.MapPost("/onlinerace/unregister", (HttpRequest request, JsonObject body, BackendStore store) => SignedIn(request, store, user => Registration(store, user, body, false)));
            app.MapPost("/onlinerace/progress", (HttpRequest request, JsonObject body, BackendStore store) => SignedIn(request, store, user =>
            {
                if (store.FindRace((int)body["raceid"]) is not BackendRace race)
                    return NoRace((int)body["raceid"]);
                JsonObject rider = store.Progress(user, race, body, out string error);
                return rider != null ? Results.Json(rider) : Error(StatusCodes.Status400BadRequest, error);
            }));

            app.MapGet("/notification/find", (HttpRequest request, BackendStore store) => SignedIn(request, store, user => Results.Json(store.FindNotifications(user))));
            app.MapPost("/notification/read", (HttpRequest request, JsonObject body, BackendStore store) => SignedIn(request, store, user =>
                store.ReadNotification(user, (int)body["id"]) ? Results.Json(new { }) : Error(StatusCodes.Status404NotFound, $"No notification {body["id"]}.")));
            app.MapGet("/user/career", (HttpRequest request, BackendStore store) => SignedIn(request, store, user => Results.Json(store.CareerTasks(user))));
            app.MapGet("/challenge/find", (HttpRequest request, BackendStore store) => SignedIn(request, store, user => Results.Json(store.Challenges(user))));
        }

        private static IResult Registration(BackendStore store, BackendUser user, JsonObject body, bool register)
        {
            if (store.FindRace((int)body["raceid"]) is not BackendRace race)
                return NoRace((int)body["raceid"]);
            string error = store.Register(user, race, register);
            return error == null ? Results.Json(new { }) : Error(StatusCodes.Status400BadRequest, error);
        }

        private static IResult NoRace(int raceId)
        {
            return Error(StatusCodes.Status404NotFound, $"No race {raceId}.");
        }
    }
}
