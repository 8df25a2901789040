// Stand-in for the product's backend server (not to be had): an ASP.NET Core app that answers
// the client's API operations from the data it keeps (BackendStore) and serves the AR route
// files. A failure is a non-2xx status with {"error": text}. The trial and voucher operations
// always refuse: no days are left, and every voucher is rejected. Sign-in is a plain stand-in: any
// non-empty user name and password sign in; the operations of a user need the session it gave.
using System;
using System.IO;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

namespace Backend
{
    public static partial class BackendServer
    {
        /// <summary>
        /// The app listening on url (e.g. "http://127.0.0.1:0" for a free port); its BackendStore
        /// is in app.Services.
        /// </summary>
        public static WebApplication Build(string url)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton<BackendStore>();
            WebApplication app = builder.Build();

            // The AR route files, with ETag and Last-Modified; a matching conditional GET gets 304.
            app.UseStaticFiles(new StaticFileOptions
            {
                FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "ARFiles")),
                RequestPath = "/ar",
                ServeUnknownFileTypes = true,
            });

            // Unix seconds.
            app.MapGet("/utility/servertime", () => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0);

            app.MapGet("/async/state", (string processid, BackendStore store) =>
                store.FindJob(processid) is AsyncJob job ? Results.Json(job) : Error(StatusCodes.Status404NotFound, $"No process {processid}."));

            // There is no game server here: the string names this host and the room of the race,
            // else of the route, else the lobby.
            app.MapGet("/multiplayer/server", (HttpRequest request, int? routeid, int? raceid) =>
            {
                string room = raceid > 0 ? $"race-{raceid}" : routeid > 0 ? $"route-{routeid}" : "lobby";
                return new { connectionstring = $"Server={request.Host.Host};Port={request.Host.Port};Room={room}" };
            });

            app.MapGet("/trial/period", () => new { remainingdays = 0.0 });
            app.MapPost("/trial/voucher", () => Error(StatusCodes.Status400BadRequest, "The voucher is not valid."));

            app.MapPost("/user/login", (JsonObject body, BackendStore store) =>
            {
                string name = (string)body["username"];
                if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty((string)body["password"]))
                    return Error(StatusCodes.Status400BadRequest, "A user name and a password are needed.");
                string session = store.SignIn(name, out BackendUser user);
                return Results.Json(new { session, user = user.Profile() });
            });
            app.MapGet("/user/profile", (HttpRequest request, BackendStore store) => SignedIn(request, store, user => Results.Json(user.Profile())));

            // The activities: each user's own, kept as sent; any one's detail by its id.
            app.MapPost("/activity/upload", (HttpRequest request, JsonObject body, BackendStore store) =>
                SignedIn(request, store, user => Results.Json(new { workoutid = store.AddActivity(user, body) })));
            app.MapGet("/activity/find", (HttpRequest request, BackendStore store) => SignedIn(request, store, user => Results.Json(store.FindActivities(user))));
            app.MapGet("/activity/detail", (HttpRequest request, int workoutid, BackendStore store) => SignedIn(request, store, user =>
                store.FindActivity(workoutid) is JsonObject activity ? Results.Json(activity) : Error(StatusCodes.Status404NotFound, $"No activity {workoutid}.")));

            // The routes shipped in Routes/; their records and split times come from the activities
            // ridden on them (virtualrouteid).
            app.MapPost("/route/find", (HttpRequest request, JsonObject body, BackendStore store) =>
                SignedIn(request, store, user => Results.Json(store.FindRoutes(body, BaseUrl(request)))));
            app.MapGet("/route/detail", (HttpRequest request, int routeid, BackendStore store) => SignedIn(request, store, user =>
                store.FindRoute(routeid, BaseUrl(request)) is JsonObject route ? Results.Json(route) : NoRoute(routeid)));
            app.MapGet("/route/records", (HttpRequest request, int routeid, int start, int count, BackendStore store, string username = null, bool? sortusername = null, bool? sortduration = null) =>
                SignedIn(request, store, user => store.FindRouteRecords(routeid, username, sortusername, sortduration, start, count) is JsonArray records ? Results.Json(records) : NoRoute(routeid)));
            app.MapPost("/route/comment", (HttpRequest request, JsonObject body, BackendStore store) =>
                SignedIn(request, store, user => store.AddComment(user, body) ? Results.Json(new { }) : NoRoute((int)body["routeid"])));
            MapRaces(app);
            MapWorkouts(app);
            return app;
        }

        /// <summary>
        /// The answer for the user whose session the request sends ("Authorization: Bearer");
        /// without a valid session, 401 and "disconnect".
        /// </summary>
        private static IResult SignedIn(HttpRequest request, BackendStore store, Func<BackendUser, IResult> answer)
        {
            string header = request.Headers.Authorization.ToString();
            BackendUser user = header.StartsWith("Bearer ") ? store.FindSession(header.Substring(7)) : null;
            return user != null ? answer(user) : Results.Json(new { error = "Not signed in.", disconnect = true }, statusCode: StatusCodes.Status401Unauthorized);
        }

        private static string BaseUrl(HttpRequest request)
        {
            return $"{request.Scheme}://{request.Host}";
        }

        private static IResult NoRoute(int routeId)
        {
            return Error(StatusCodes.Status404NotFound, $"No route {routeId}.");
        }

        private static IResult Error(int status, string text)
        {
            return Results.Json(new { error = text }, statusCode: status);
        }
    }
}
