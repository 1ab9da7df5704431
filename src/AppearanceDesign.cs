using System.Text.RegularExpressions;

namespace SyvaVex;

/// <summary>Das Erscheinungsbild eines Fahrers: Akzent- und Grundfarbe (#RRGGBB) und die platzierten Dekorationen.</summary>
public sealed partial record AppearanceDesign(
    string Accent = AppearanceDesign.StandardAkzent,
    string Background = AppearanceDesign.StandardGrundton,
    IReadOnlyList<DecorationPlacement>? Decorations = null)
{
    public const string StandardAkzent = "#FF6B1A";
    public const string StandardGrundton = "#14161A";

    /// <summary>
    /// Eine bereinigte Kopie: Farben als #RRGGBB (sonst der Standard), nur Dekorationen mit einer
    /// Asset-Id, die als URL-Pfadsegment taugt. Zweimal bereinigt ändert nichts mehr.
    /// </summary>
    public AppearanceDesign Sanitize() => new(
        Farbe(Accent, StandardAkzent),
        Farbe(Background, StandardGrundton),
        (Decorations ?? []).Where(d => d?.AssetId is { } id && AssetId().IsMatch(id)).ToList());

    private static string Farbe(string? hex, string standard) =>
        hex is not null && Hex().IsMatch(hex.Trim()) ? hex.Trim().ToUpperInvariant() : standard;

    [GeneratedRegex("^#[0-9A-Fa-f]{6}$")]
    private static partial Regex Hex();

    [GeneratedRegex("^[A-Za-z0-9_-]{1,64}$")]
    private static partial Regex AssetId();
}

/// <summary>Eine platzierte Dekoration; das Bild liegt unter api/users/{userId}/decorations/{AssetId}.</summary>
public sealed record DecorationPlacement(string AssetId);

/// <summary>Ein neues Dekorationsbild zum Hochladen (JPEG/PNG als Base64) unter seiner Asset-Id.</summary>
public sealed record DecorationUpload(string AssetId, string Data);
