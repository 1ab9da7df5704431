using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using SyvaVex.Stubs;

namespace SyvaVex.Tests;

// Runs the MIRALIO stand-in (stubs/MiralioServer) in-process on 127.0.0.1 with a free port and a fresh data folder.
public sealed class StandIn : IAsyncDisposable
{
    private readonly WebApplication _app;

    private StandIn(WebApplication app, string url, string token, string dataDir)
    {
        _app = app;
        Url = url;
        Token = token;
        DataDir = dataDir;
    }

    public string Url { get; }
    public string Token { get; }
    public string DataDir { get; }

    public static async Task<StandIn> StartAsync(string token = "test-token")
    {
        var dataDir = Path.Combine(Path.GetTempPath(), "miralio-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataDir);
        File.WriteAllText(Path.Combine(dataDir, "tokens.txt"), token + "\n");
        var app = MiralioServer.Build(dataDir, "http://127.0.0.1:0");
        await app.StartAsync();
        return new StandIn(app, app.Urls.First().TrimEnd('/') + "/", token, dataDir);
    }

    /// <summary>Sets the answer for one request; replaces an earlier answer for the same method and path.</summary>
    public void Answer(string method, string pathAndQuery, string json, int status = 200) =>
        File.WriteAllText(AnswerFile(method, pathAndQuery) + (status == 200 ? ".json" : $".{status}.json"), json);

    public void AnswerBytes(string method, string pathAndQuery, byte[] bytes) =>
        File.WriteAllBytes(AnswerFile(method, pathAndQuery) + ".bin", bytes);

    // Folder created, earlier answer files of this name removed; returns the path without extension.
    private string AnswerFile(string method, string pathAndQuery)
    {
        var query = pathAndQuery.IndexOf('?') is var q and >= 0 ? pathAndQuery[q..] : "";
        var segments = pathAndQuery[..(pathAndQuery.Length - query.Length)].Trim('/').Split('/');
        var folder = Path.Combine([DataDir, method.ToUpperInvariant(), .. segments[..^1]]);
        var name = segments[^1] + query;
        Directory.CreateDirectory(folder);
        foreach (var old in Directory.EnumerateFiles(folder).Where(f => Path.GetFileName(f) is var n
            && (n == name + ".json" || n == name + ".bin" || n.Length == name.Length + 9 && n.StartsWith(name + ".") && n.EndsWith(".json"))))
            File.Delete(old);
        return Path.Combine(folder, name);
    }

    public IReadOnlyList<LoggedRequest> Requests()
    {
        var log = Path.Combine(DataDir, "requests.log");
        if (!File.Exists(log)) return [];
        return File.ReadAllLines(log).Where(l => l.Length > 0).Select(l =>
        {
            var e = JsonDocument.Parse(l).RootElement;
            return new LoggedRequest(e.GetProperty("method").GetString()!, e.GetProperty("path").GetString()!,
                e.GetProperty("body").GetString(), e.TryGetProperty("bodyLength", out var n) ? n.GetInt32() : null);
        }).ToList();
    }

    public async ValueTask DisposeAsync()
    {
        await _app.StopAsync();
        await _app.DisposeAsync();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }
}

public sealed record LoggedRequest(string Method, string Path, string? Body, int? BodyLength)
{
    public JsonElement Json => JsonDocument.Parse(Body ?? "null").RootElement.Clone();
}
