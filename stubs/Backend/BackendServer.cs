// Stand-in for the product's backend server (not to be had): an ASP.NET Core app that answers
// the client's API operations from the data it keeps (BackendStore) and serves the AR route
// files. A failure is a non-2xx status with {"error": text}. The trial and voucher operations
// always refuse: no days are left, and every voucher is rejected.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

namespace Backend
{
    public static class BackendServer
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
            return app;
        }

        private static IResult Error(int status, string text)
        {
            return Results.Json(new { error = text }, statusCode: status);
        }
    }
}
