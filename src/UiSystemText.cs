/*
 * Translates German text assembled at runtime into English when UiText.English is set, and
 * otherwise returns the German input unchanged. Goal and Court use the German sentence shape
 * itself as a catalogue template, so one entry covers every number or place name. WeeklyReview
 * builds its sentences from catalogue pieces in either language.
 */
using System.Text.RegularExpressions;

namespace SyvaVex;

/// <summary>Maps localised strings produced outside the text catalogue. Unknown values remain visible in German.</summary>
public static class UiSystemText
{
    public static string Goal(string source)
    {
        if (!UiText.English) return source;
        // For example, "Fahre diese Woche 350 km" captures "350", which is then inserted into the
        // translated template; text that matches none of the three shapes falls through to a
        // whole-string lookup.
        var distance = Regex.Match(source, @"^Fahre diese Woche (\d+) km$");
        if (distance.Success) return UiText.F("Fahre diese Woche {0} km", distance.Groups[1].Value);
        var jobs = Regex.Match(source, @"^Fahre diese Woche (\d+) Touren$");
        if (jobs.Success) return UiText.F("Fahre diese Woche {0} Touren", jobs.Groups[1].Value);
        var cargo = Regex.Match(source, @"^Liefere (\d+) Touren mit höchstens (\d+) % Schaden ab$");
        if (cargo.Success) return UiText.F("Liefere {0} Touren mit höchstens {1} % Schaden ab", cargo.Groups[1].Value, cargo.Groups[2].Value);
        return UiText.T(source);
    }

    /// <summary>
    /// The slice at 12 skips the 11 letters of "Amtsgericht" plus the space, so "Amtsgericht Köln"
    /// passes "Köln" into the template.
    /// </summary>
    public static string Court(string source) => UiText.English && source.StartsWith("Amtsgericht ", StringComparison.Ordinal) ? UiText.F("Amtsgericht {0}", source[12..]) : source;

    /// <summary>
    /// The original German text is kept unless the language is English and a date is present; the
    /// date is converted to local time and formatted with en-GB names.
    /// </summary>
    public static string HearingDate(DateTimeOffset? when, string original) => UiText.English && when is { } date
        ? date.ToLocalTime().ToString("dddd, d MMMM yyyy 'at' HH:mm", UiText.Culture)
        : original;

    public static RueckblickAnsage WeeklyReview(Wochenrueckblick review)
    {
        var unit = UiText.T(review.Jobs == 1 ? "Tour" : "Touren");
        // The place and trend sentences are left out when Place or PrevKm is zero or negative.
        var place = review.Place > 0 ? UiText.F(" Platz {0} von {1}.", review.Place, review.Total) : "";
        var trend = review.PrevKm <= 0 ? "" : UiText.T(review.Km > review.PrevKm ? " Mehr als in der Vorwoche." : review.Km < review.PrevKm ? " Etwas weniger als in der Vorwoche." : " Genauso viel wie in der Vorwoche.");
        // The second string adds the postbox sentence, while the third spells out Kilometer and
        // Euro and omits that sentence.
        return new(UiText.T("Deine Woche"), UiText.F("{0:N0} km, {1} {2}, {3:N0} € verdient.", review.Km, review.Jobs, unit, review.Revenue) + place + trend + UiText.T(" Der Brief dazu liegt im Postfach."),
            UiText.T("Deine Woche: ") + UiText.F("{0:N0} Kilometer, {1} {2}, {3:N0} Euro verdient.", review.Km, review.Jobs, unit, review.Revenue) + place + trend);
    }
}
