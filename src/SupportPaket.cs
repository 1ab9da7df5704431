/*
 * Carries a support package's data and renders a one-line header and one combined log text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvaVex;

public sealed record SupportPaket(
    string Id,
    string UserName,
    string Version,
    string Machine,
    string Note,
    IReadOnlyDictionary<string, string> Logs,
    DateTimeOffset CreatedAt)
{
    /// <summary>
    /// CreatedAt is shown in the local time zone.
    /// </summary>
    public string Kopf => $"{UserName} · Launcher {Version} · {Machine} · {CreatedAt.ToLocalTime():dd.MM.yyyy HH:mm}";
    /// <summary>
    /// Each log sits under a line with its key, with a blank line between logs.
    /// </summary>
    public string Text => string.Join("\n\n", Logs.Select(l => $"===== {l.Key} =====\n{l.Value}"));
}
