namespace SyvaVex;

/// <summary>Entfernt die [ADMIN]-Kennung aus Namen und liefert das Anfangszeichen für den Avatar.</summary>
public static class Namen
{
    public const string Kennung = "[ADMIN] ";

    /// <summary>
    /// Only one leading tag is removed and the match is case-sensitive; null or empty gives an
    /// empty string.
    /// </summary>
    public static string OhneKennung(string name) => string.IsNullOrEmpty(name) ? ""
        : !name.StartsWith(Kennung, StringComparison.Ordinal)
        ? name
        : name[Kennung.Length..];

    public static string Initial(string name)
    {
        var rest = OhneKennung(name).Trim();
        // Names that are empty after the tag and trimming show "?" as the avatar letter.
        return rest.Length == 0 ? "?" : rest[..1].ToUpperInvariant();
    }
}
