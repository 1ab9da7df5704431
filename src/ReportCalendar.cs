using System.Globalization;
using System.Text.RegularExpressions;

namespace SyvaVex;

/// <summary>Monatsnamen der Berichte in der Sprache der Oberfläche.</summary>
public static partial class ReportCalendar
{
    private static readonly string[] Deutsch = CultureInfo.GetCultureInfo("de-DE").DateTimeFormat.MonthNames;

    /// <summary>
    /// Der Server schickt den deutschen Namen ("März" oder "März 2026"); auf Englisch wird jeder
    /// Monatsname darin übersetzt. Fehlt er, gibt die Monatszahl (1–12) den Namen.
    /// </summary>
    public static string MonthName(int month, string serverName)
    {
        if (string.IsNullOrWhiteSpace(serverName))
            return month is >= 1 and <= 12 ? UiText.Culture.DateTimeFormat.GetMonthName(month) : "";
        return UiText.English
            ? MonatsWort().Replace(serverName, m => UiText.Culture.DateTimeFormat.GetMonthName(Array.IndexOf(Deutsch, m.Value) + 1))
            : serverName;
    }

    [GeneratedRegex(@"\b(Januar|Februar|März|April|Mai|Juni|Juli|August|September|Oktober|November|Dezember)\b")]
    private static partial Regex MonatsWort();
}

/// <summary>Tagesgrenzen in einer Zeitzone.</summary>
public static class CalendarTime
{
    /// <summary>Mitternacht des Tages in der Zone, mit deren Versatz an diesem Tag.</summary>
    public static DateTimeOffset DayStart(DateOnly day, TimeZoneInfo zone)
    {
        var midnight = day.ToDateTime(TimeOnly.MinValue, DateTimeKind.Unspecified);
        return new DateTimeOffset(midnight, zone.GetUtcOffset(midnight));
    }
}

/// <summary>Fristen in Spielminuten (ein Spieltag hat 1440) als Worte.</summary>
public static class Frist
{
    /// <summary>"noch 3 Tage im Spiel", "noch 5 Std. im Spiel", "überfällig"; ohne Frist leer.</summary>
    public static string InWorten(int? dueGame, int gameNow)
    {
        if (dueGame is not { } due) return "";
        var rest = due - gameNow;
        if (rest < 0) return UiText.T("überfällig");
        return (rest / 1440) switch
        {
            0 => UiText.F("noch {0} Std. im Spiel", (rest + 59) / 60),
            1 => UiText.T("noch 1 Tag im Spiel"),
            var tage => UiText.F("noch {0} Tage im Spiel", tage),
        };
    }
}
