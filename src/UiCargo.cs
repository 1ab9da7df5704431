/*
 * Translates cargo names and German quote notes for the English UI. An embedded JSON map of
 * canonical to display names is loaded once, with a reverse map for turning displayed text back
 * into the canonical key. Both lookups return the input unchanged when English is off or nothing
 * matches. QuoteNote rewrites known note sentences with regexes and reuses Display for names in
 * brackets.
 */
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SyvaVex;

public static class UiCargo
{
    private static IReadOnlyDictionary<string, string> Load()
    {
        using var stream = typeof(UiCargo).Assembly.GetManifestResourceStream("SyvaVex.Localization.Cargo.json");
        return JsonSerializer.Deserialize<Dictionary<string, string>>(stream!)!;
    }

    private static readonly IReadOnlyDictionary<string, string> Names = Load();
    /// <summary>
    /// Display values must be unique ignoring case, or ToDictionary throws during type
    /// initialisation.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, string> Original = Names.ToDictionary(p => p.Value, p => p.Key, StringComparer.OrdinalIgnoreCase);

    public static string Display(string name) => UiText.English && Names.TryGetValue(name, out var value) ? value : name;

    /// <summary>
    /// Trimming only affects the lookup, so unmatched text comes back untrimmed.
    /// </summary>
    public static string Canonical(string text) => UiText.English && Original.TryGetValue(text.Trim(), out var value) ? value : text;

    public static string QuoteNote(string note)
    {
        if (!UiText.English) return note;
        var translated = Regex.Replace(note, @"Tarif ([^:]+): ([\d.,]+) € je Kilometer", m =>
        {
            var cargo = Regex.Replace(m.Groups[1].Value, @"\(([^)]+)\)", c => "(" + Display(c.Groups[1].Value) + ")");
            var bracket = cargo.IndexOf(" (", StringComparison.Ordinal);
            // Only the text before the first " (" goes through UiText.T, and the already
            // translated bracket part is appended as is.
            cargo = bracket >= 0 ? UiText.T(cargo[..bracket]) + cargo[bracket..] : UiText.T(cargo);
            return "Rate for " + cargo + ": €" + m.Groups[2].Value + " per kilometre";
        });
        translated = Regex.Replace(translated, @"Aus (\d+) Touren deiner Spedition: im Schnitt ([\d.,]+) € je Kilometer\.", m =>
            $"Based on {m.Groups[1].Value} company trips: an average of €{m.Groups[2].Value} per kilometre.");
        // The amount's dots are thousands separators; removing them and reformatting with N0 in
        // the UI culture turns 1.250 into 1,250 for an English culture.
        return Regex.Replace(translated, @"Aus (\d+) gefahrenen Touren (.+?) – (.+?): im Schnitt ([\d.]+) € auf (\d+) km\.", m =>
            $"Based on {m.Groups[1].Value} trips from {m.Groups[2].Value} to {m.Groups[3].Value}: an average of €{long.Parse(m.Groups[4].Value.Replace(".", ""), CultureInfo.InvariantCulture).ToString("N0", UiText.Culture)} over {m.Groups[5].Value} km.")
            .Replace(" (mit Gewichtszuschlag)", " (including bracket surcharge)")
            .Replace("Entfernung nach Lage der Städte geschätzt.", "Distance estimated from the cities' locations.");
    }
}
