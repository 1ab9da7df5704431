/*
 * Keeps the current interface language and a catalogue of German and English texts, which is read
 * once from an embedded JSON resource. ReadPreference and Resolve pick the language from a saved
 * file or the system UI culture. Initialise must apply that choice, because Language starts as
 * "de" and T, F, Key and Country all read it.
 */
using System.IO;
using System.Globalization;
using System.Text.Json;

namespace SyvaVex;

/// <summary>Shared English interface catalogue. German remains the source text and every miss falls back safely to German.</summary>
public static class UiText
{
    public static string Language { get; private set; } = "de";
    public static bool English => Language == "en";
    public static CultureInfo Culture => CultureInfo.GetCultureInfo(English ? "en-GB" : "de-DE");
    public static string PreferencePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ConvoyCore", "language.txt");

    private sealed record Entry(string De, string En);
    private static readonly IReadOnlyDictionary<string, Entry> Entries = Load();
    /// <summary>
    /// This dictionary is indexed by German source text for T; when several keys share the same
    /// German text, only one of their English translations is used.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, Entry> BySource = Entries.Values.GroupBy(e => e.De, StringComparer.Ordinal).ToDictionary(g => g.Key, g => g.First(), StringComparer.Ordinal);

    /// <summary>
    /// Only the exact values "de" and "en" count as a preference. Otherwise a German system culture
    /// gives "de" and any other culture gives "en"; for example, "fr" on fr-FR resolves to "en".
    /// </summary>
    public static string Resolve(string? preference, CultureInfo? systemCulture = null) =>
        preference is "de" or "en" ? preference
        : (systemCulture ?? CultureInfo.InstalledUICulture).TwoLetterISOLanguageName == "de" ? "de" : "en";

    /// <summary>Reads an optional explicit preference. Missing files deliberately leave the passive system language in effect.</summary>
    public static string ReadPreference(string? path = null)
    {
        // Trim tolerates a trailing newline; unreadable files and unknown contents both fall back
        // to the system language.
        try { return Resolve(File.ReadAllText(path ?? PreferencePath).Trim()); }
        catch (IOException) { return Resolve(null); }
        catch (UnauthorizedAccessException) { return Resolve(null); }
    }

    public static void SavePreference(string language, string? path = null)
    {
        if (language != "de" && language != "en") throw new ArgumentOutOfRangeException(nameof(language));
        path ??= PreferencePath;
        // GetFullPath gives a directory even for a bare file name.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        var temporary = path + ".tmp";
        File.WriteAllText(temporary, language);
        // Writing to a temporary file and moving it with overwrite replaces the preference in one
        // step instead of editing it in place.
        File.Move(temporary, path, true);
    }

    /// <summary>Applies the chosen language to the default thread cultures and the current thread.</summary>
    public static void Initialise(string language)
    {
        // Resolve runs again so that an invalid argument falls back to the system language.
        Language = Resolve(language);
        // The default cultures only affect threads started later, so the current thread is set
        // separately as well.
        CultureInfo.DefaultThreadCurrentCulture = Culture;
        CultureInfo.DefaultThreadCurrentUICulture = Culture;
        CultureInfo.CurrentCulture = Culture;
        CultureInfo.CurrentUICulture = Culture;
    }

    public static string T(string source) => English && BySource.TryGetValue(source, out var e) ? e.En : source;

    public static string Key(string key)
    {
        // Unlike T, an unknown key throws instead of falling back to German.
        if (!Entries.TryGetValue(key, out var entry)) throw new KeyNotFoundException("Unknown UI text key: " + key);
        return English ? entry.En : entry.De;
    }

    /// <summary>
    /// Formatting uses Culture, so {0:N0} with 1234 gives "1,234" in English and "1.234" in German.
    /// </summary>
    public static string F(string source, params object?[] arguments) => string.Format(Culture, T(source), arguments);

    public static string Country(string code, string fallback)
    {
        if (!English) return fallback;
        // An unrecognised region code raises ArgumentException and falls back to the catalogue
        // translation of the fallback name.
        try { return new RegionInfo(code).EnglishName; }
        catch (ArgumentException) { return T(fallback); }
    }

    private static IReadOnlyDictionary<string, Entry> Load()
    {
        using var stream = typeof(UiText).Assembly.GetManifestResourceStream("SyvaVex.Localization.Texts.json") ?? throw new InvalidOperationException("UI text catalogue is missing.");
        // Case-insensitive matching lets lower-case JSON properties fill De and En.
        return JsonSerializer.Deserialize<Dictionary<string, Entry>>(stream, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? throw new InvalidOperationException("UI text catalogue is invalid.");
    }
}
