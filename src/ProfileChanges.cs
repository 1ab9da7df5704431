namespace SyvaVex;

/// <summary>Änderungen am eigenen Profil — nur gesetzte Felder.</summary>
public sealed record ProfileChanges(
    string? Banner = null,
    string? Accent = null,
    string? Motto = null,
    string? About = null,
    string? Country = null,
    string? FavoriteTruck = null,
    string? Twitch = null,
    string? Discord = null,
    string? Youtube = null,
    bool? Substitute = null,
    string? ShowcaseAward = null,
    AppearanceDesign? Appearance = null,
    DecorationUpload[]? DecorationAssets = null);
