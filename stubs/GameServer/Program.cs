// Stand-in for the game's server (SPAS): the program. Listens on http://127.0.0.1:<port>, takes the SDK's
// POST (one form field "data": a base64 protobuf RequestPacket), answers a base64 protobuf ResultPacket,
// and serves the bundle folder under /bundles/ for an http bundle URL.
//
// Usage: GameServer [--port N] [--data FILE] [--state SERVICE|CHECKING|INSPECTION|DEV] [--notice TEXT]
//                   [--bundle-url URL] [--bundles DIR] [--min-version N] [--allow-version N] [--new-version N]
//                   [--market-url URL]
// Environment: GAME_SERVER_PORT (port), GAME_BUNDLE_URL (bundle URL). Defaults: port 5080 (0: any free port,
// the first output line names it),
// data ./server-data/state.json, state SERVICE, bundles: the nearest "bundles" folder from the current
// directory upwards (else ./bundles), bundle URL file://<bundles>/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Primitives;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SPASProtocol;

public static class Program
{
    public static void Main(string[] args)
    {
        Dictionary<string, string> options = new Dictionary<string, string>();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            options[args[i].TrimStart('-')] = args[i + 1];
        }
        string option(string name, string fallback) => options.TryGetValue(name, out string value) ? value : fallback;

        int port = int.Parse(option("port", Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "5080"));
        string bundleDir = Path.GetFullPath(option("bundles", findBundleFolder()));
        ServerSettings settings = new ServerSettings
        {
            DataPath = Path.GetFullPath(option("data", Path.Combine("server-data", "state.json"))),
            State = Enum.Parse<ServiceState>(option("state", "SERVICE"), true),
            Notice = option("notice", string.Empty),
            BundleUrl = option("bundle-url", Environment.GetEnvironmentVariable("GAME_BUNDLE_URL") ?? new Uri(bundleDir).AbsoluteUri.TrimEnd('/') + "/"),
            MinClientVersion = int.Parse(option("min-version", "0")),
            AllowClientVersion = int.Parse(option("allow-version", "0")),
            NewClientVersion = int.Parse(option("new-version", "0")),
            MarketUrl = option("market-url", string.Empty),
        };
        GameService service = new GameService(settings, AppContext.BaseDirectory);

        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        WebApplication app = builder.Build();

        app.MapPost("/{**path}", async (HttpContext context) =>
        {
            Dictionary<string, StringValues> form = await new FormReader(context.Request.Body) { ValueLengthLimit = int.MaxValue }.ReadFormAsync();
            byte[] request;
            try
            {
                request = Convert.FromBase64String(form.GetValueOrDefault("data").ToString());
            }
            catch (FormatException)
            {
                return Results.BadRequest();
            }
            return Results.Text(Convert.ToBase64String(service.Handle(request).Encode()));
        });
        app.MapGet("/bundles/{**path}", (string path) =>
        {
            string file = Path.GetFullPath(Path.Combine(bundleDir, path ?? string.Empty));
            bool inside = file.StartsWith(bundleDir + Path.DirectorySeparatorChar);
            return inside && File.Exists(file) ? Results.File(file, "application/octet-stream") : Results.NotFound();
        });

        app.Start();
        Console.WriteLine($"Game server on {app.Urls.First()}/ (data {settings.DataPath}, state {settings.State}, bundles {settings.BundleUrl})");
        app.WaitForShutdown();
    }

    /// <summary>The nearest folder named "bundles" from the current directory upwards; else ./bundles.</summary>
    private static string findBundleFolder()
    {
        for (DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
        {
            string candidate = Path.Combine(dir.FullName, "bundles");
            if (Directory.Exists(candidate))
            {
                return candidate;
            }
        }
        return Path.Combine(Directory.GetCurrentDirectory(), "bundles");
    }
}
