/*
 * Immutable records for a player's moderation history entries and for player reports, with
 * computed properties that turn raw codes and timestamps into display text built through UiText.
 */
using System;

namespace SyvaVex;

// Der Mod-Verlauf eines Spielers.
public sealed record ModEintrag(
    string Id, string Action,
    string? Reason,
    DateTimeOffset? Until,
    DateTimeOffset? ReviewedAt,
    DateTimeOffset CreatedAt, bool Open,
    string? UserId, string? UserName,
    DateTimeOffset? UserSuspendedUntil, bool UserBanned,
    string ActorName, bool ActorIsAdmin)
{
    /// <summary>
    /// Maps the action code to a label; SUSPEND shows its end time in local time only when Until is
    /// set, and any unknown code is shown as is.
    /// </summary>
    public string ActionText => Action switch
    {
        "SUSPEND" => Until is { } u ? UiText.F("Kurzsperre bis {0:dd.MM. HH:mm}", u.ToLocalTime()) : UiText.T("Kurzsperre"),
        "UNSUSPEND" => UiText.T("Kurzsperre aufgehoben"),
        "BAN" => UiText.T("Endgültig gesperrt"),
        "UNBAN" => UiText.T("Entsperrt"),
        "NOTE" => UiText.T("Notiz"),
        _ => Action
    };
    /// <summary>
    /// Local time as two-digit day and month, four-digit year and 24-hour clock.
    /// </summary>
    public string When => CreatedAt.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
    public string ActorText => (ActorIsAdmin ? "[ADMIN] " : "") + ActorName;
    public bool HasReason => !string.IsNullOrWhiteSpace(Reason);
    public bool IsSuspend => Action == "SUSPEND";
    /// <summary>
    /// Open takes precedence over ReviewedAt; an entry that is neither open nor reviewed yields an
    /// empty string.
    /// </summary>
    public string StateText => Open ? UiText.T("wartet auf Prüfung")
        : ReviewedAt is not null ? UiText.T("geprüft") : "";
}

public sealed record Meldung(
    string Id, string Reason, string? Context, string Status, string? Outcome,
    DateTimeOffset? HandledAt, DateTimeOffset CreatedAt,
    string ReporterId, string ReporterName, string TargetId, string TargetName)
{
    /// <summary>
    /// Only the exact, case-sensitive status OPEN counts as open.
    /// </summary>
    public bool IsOpen => Status == "OPEN";
    public string When => CreatedAt.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
    public string Zeile => UiText.F("{0} meldet {1}", ReporterName, TargetName);
    public bool HasContext => !string.IsNullOrWhiteSpace(Context);
    /// <summary>
    /// Open reports always show "offen"; closed ones show Outcome, or "erledigt" when it is null.
    /// </summary>
    public string OutcomeText => IsOpen ? UiText.T("offen") : Outcome ?? UiText.T("erledigt");
}
