// A plain stand-in for the MIRALIO backend (the game company's server, which is not rebuilt here).
// It answers every request from files in a data folder and has no logic per endpoint and no state
// beyond those files:
//   DIR/tokens.txt      accepted bearer tokens, one per line; any other request -> 401
//   DIR/METHOD/a/b/...  for METHOD /a/b/c?query, in order: c?query.json, c?query.NNN.json, c?query.bin,
//                       then c.json (200), c.NNN.json (status NNN), c.bin (200, bytes); nothing -> 404
//   DIR/requests.log    every request as one JSON line: method, path with query, body (or bodyLength)
// Start: dotnet run --project stubs/MiralioServer -- --urls http://127.0.0.1:PORT --data DIR
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SyvaVex.Stubs;

public static class MiralioServer
{
    private static readonly JsonSerializerOptions LogJson = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static async Task Main(string[] args)
    {
        string Arg(string name, string fallback)
        {
            var i = Array.IndexOf(args, name);
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
        }
        var app = Build(Path.GetFullPath(Arg("--data", "data")), Arg("--urls", "http://127.0.0.1:5080"));
        await app.StartAsync();
        Console.WriteLine($"MIRALIO stand-in listening on {string.Join(", ", app.Urls)}, data folder {Arg("--data", "data")}");
        await app.WaitForShutdownAsync();
    }

    /// <summary>Builds the server (not started) for one data folder and one address; port 0 picks a free port.</summary>
    public static WebApplication Build(string dataDir, string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var logLock = new Lock();

        app.Run(async context =>
        {
            var request = context.Request;
            var pathAndQuery = request.Path.Value + request.QueryString.Value;
            using var buffer = new MemoryStream();
            await request.Body.CopyToAsync(buffer);
            var body = buffer.ToArray();
            var contentType = request.ContentType ?? "";
            var isText = contentType.Contains("json", StringComparison.OrdinalIgnoreCase)
                || contentType.StartsWith("text/", StringComparison.OrdinalIgnoreCase);
            var line = isText || body.Length == 0
                ? JsonSerializer.Serialize(new { method = request.Method, path = pathAndQuery, body = isText ? System.Text.Encoding.UTF8.GetString(body) : null }, LogJson)
                : JsonSerializer.Serialize(new { method = request.Method, path = pathAndQuery, body = (string?)null, bodyLength = body.Length }, LogJson);
            lock (logLock) File.AppendAllText(Path.Combine(dataDir, "requests.log"), line + "\n");

            var tokensFile = Path.Combine(dataDir, "tokens.txt");
            var tokens = File.Exists(tokensFile) ? File.ReadAllLines(tokensFile).Select(t => t.Trim()).Where(t => t.Length > 0) : [];
            var auth = request.Headers.Authorization.ToString();
            if (!auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) || !tokens.Contains(auth[7..].Trim()))
            {
                await Error(context, 401, "unauthorized", "Missing or unknown bearer token.");
                return;
            }

            var segments = request.Path.Value!.Trim('/').Split('/');
            var folder = Path.Combine([dataDir, request.Method.ToUpperInvariant(), .. segments[..^1]]);
            var name = segments[^1];
            string[] candidates = request.QueryString.HasValue ? [name + request.QueryString.Value, name] : [name];
            foreach (var candidate in candidates)
                if (await TryAnswer(context, folder, candidate)) return;
            await Error(context, 404, "not_found", $"No answer file for {request.Method} {pathAndQuery}.");
        });
        return app;
    }

    private static async Task<bool> TryAnswer(HttpContext context, string folder, string name)
    {
        var json = Path.Combine(folder, name + ".json");
        if (File.Exists(json))
        {
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.SendFileAsync(json);
            return true;
        }
        var statusFile = Directory.Exists(folder)
            ? Directory.EnumerateFiles(folder).Select(Path.GetFileName).FirstOrDefault(f =>
                f!.Length == name.Length + 9 && f.StartsWith(name + ".", StringComparison.Ordinal)
                && f.EndsWith(".json", StringComparison.Ordinal) && !f.AsSpan(name.Length + 1, 3).ContainsAnyExceptInRange('0', '9'))
            : null;
        if (statusFile is not null)
        {
            context.Response.StatusCode = int.Parse(statusFile.AsSpan(name.Length + 1, 3));
            context.Response.ContentType = "application/json; charset=utf-8";
            if (context.Response.StatusCode is not (204 or 304)) await context.Response.SendFileAsync(Path.Combine(folder, statusFile));
            return true;
        }
        var bin = Path.Combine(folder, name + ".bin");
        if (!File.Exists(bin)) return false;
        context.Response.ContentType = "application/octet-stream";
        await context.Response.SendFileAsync(bin);
        return true;
    }

    private static Task Error(HttpContext context, int status, string code, string message)
    {
        context.Response.StatusCode = status;
        return context.Response.WriteAsJsonAsync(new { error = new { code, message } });
    }
}
