// Stand-in for the product's backend server (not to be had): serves the API operations the
// client calls and the AR route files, on the address given as argument, by default the one
// EvriNia's ServerUrl setting points at. Start: dotnet run --project stubs/Backend [url]
Backend.BackendServer.Build(args.Length > 0 ? args[0] : "http://127.0.0.1:5080").Run();
