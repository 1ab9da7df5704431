/*
 * Records that turn raw daily-task, weekly-goal and convoy data into display values, deriving a
 * percentage, a pixel bar width and localized text through UiText. Each derived property is
 * recomputed on every read from the record's own fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace SyvaVex;

/// <summary>Eine Tagesaufgabe aus Bureau-Sicht.</summary>
public sealed record TagesaufgabeInfo(
    string Key, string Text, string Unit, int Target, int Progress, int Reward, bool Done)
{
    /// <summary>
    /// A Target of zero or less yields 0 instead of dividing by it, and overshoot is capped, so
    /// Progress 150 of Target 100 still gives 100.
    /// </summary>
    public double Percent => Target > 0 ? Math.Clamp(Progress * 100.0 / Target, 0, 100) : 0;
    /// <summary>
    /// The bar is 200 pixels wide at full progress, so 50 percent gives 100.
    /// </summary>
    public double BarWidth => 200.0 * Percent / 100.0;

    /// <summary>
    /// Once Done is set, the counter text is replaced by the finished text, whatever Progress says.
    /// </summary>
    public string ProgressText => Done ? UiText.T("erledigt") : UiText.F("{0} von {1} {2}", Progress, Target, Unit);
    public string RewardText => $"+{Reward:N0} €";
}

/// <summary>Die heutigen Tagesaufgaben mit Fortschritt.</summary>
public sealed record Tagesaufgaben(string Day, IReadOnlyList<TagesaufgabeInfo> Tasks)
{
    public int Erledigt => Tasks.Count(t => t.Done);
}

/// <summary>Wochenziel aus Bureau-Sicht.</summary>
public sealed record WeeklyGoalInfo(
    int Week, string Kind, int Target, int Reward,
    int Progress, bool Done, string Text, string Unit)
{
    /// <summary>
    /// Same clamping as the daily task, so a Target of zero or less reads 0 percent.
    /// </summary>
    public double Percent => Target > 0 ? Math.Clamp(Progress * 100.0 / Target, 0, 100) : 0;

    /// <summary>Breite der Fortschrittsleiste in Pixeln (280er-Leiste, ohne WPF-Abhängigkeit).</summary>
    public double BarWidth => 280.0 * Percent / 100.0;

    public string ProgressText => UiText.F("{0} von {1} {2}", Progress, Target, Unit);
    public string RewardText => UiText.F("{0:N0} € Prämie", Reward);
}

/// <summary>Ein Konvoi-Termin aus Bureau-Sicht.</summary>
public sealed record ConvoyEventInfo(
    string Id, string Title, string MeetPoint, string? Route,
    string? Note, DateTimeOffset StartsAt, string CreatedBy,
    IReadOnlyList<string> Yes, IReadOnlyList<string> No, bool? MyAnswer)
{
    private static CultureInfo Culture => UiText.Culture;

    /// <summary>
    /// The start time is shifted to local time first, then formatted with the UI culture.
    /// </summary>
    public string WhenText => StartsAt.ToLocalTime()
        .ToString("dddd, d. MMMM · HH:mm", Culture) + UiText.T(" Uhr");

    public string CountdownText
    {
        get
        {
            // Read against the current clock on every access, so the text ages without any change
            // to the record.
            var diff = StartsAt - DateTimeOffset.Now;
            if (diff.TotalMinutes <= 0) return UiText.T("läuft");
            // Each unit rounds up, so 30.2 minutes shows 31. Anything from 90 minutes to under 36
            // hours is shown in hours, and 40 hours becomes 2 days.
            if (diff.TotalMinutes < 90) return UiText.F("in {0:0} Min.", Math.Ceiling(diff.TotalMinutes));
            if (diff.TotalHours < 36) return UiText.F("in {0:0} Std.", Math.Ceiling(diff.TotalHours));
            return UiText.F("in {0:0} Tagen", Math.Ceiling(diff.TotalDays));
        }
    }

    public string YesText => Yes.Count > 0 ? string.Join(", ", Yes) : UiText.T("Noch keine Zusagen");
    public int YesCount => Yes.Count;
    /// <summary>
    /// A null Route and an empty one both count as having no route.
    /// </summary>
    public bool HasRoute => !string.IsNullOrEmpty(Route);
    public bool HasNote => !string.IsNullOrEmpty(Note);
}
