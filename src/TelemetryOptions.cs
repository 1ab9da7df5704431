/*
 * Holds init-only telemetry settings with defaults: a localhost server, 100 ms polling, a 1 km
 * minimum distance and a relative "queue" folder, plus optional speed-limit learning hooks.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Text.Json;

namespace SyvaVex;

public sealed class TelemetryOptions
{
    public string BaseUrl { get; init; } = "http://localhost:3000";
    public string ApiKey { get; init; } = "";
    public int PollIntervalMs { get; init; } = 100;
    public int MinDistanceKm { get; init; } = 1;
    public string? MapName { get; init; }
    public string QueueDirectory { get; init; } = "queue";
    public LocalSpeedLimitLearning? SpeedLimitLearning { get; init; }
    public Func<bool>? SpeedLimitLearningEnabled { get; init; }
}
