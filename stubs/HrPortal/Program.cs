// Stand-in for the HR portal web service: the command-line start (dotnet run --project stubs/HrPortal -- --urls http://127.0.0.1:5080).
var app = HrPortalServer.Create(args);
app.Start();
Console.WriteLine("HR portal stand-in listening on " + string.Join(", ", app.Urls) + " (path base /hrms/); Ctrl+C stops it.");
app.WaitForShutdown();
