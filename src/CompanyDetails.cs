namespace SyvaVex;

/// <summary>
/// "Meine Firma" — die eigene MIRALIO mit Kennzahlen, Rolle des Aufrufers und Boni-Schaltern.
/// </summary>
public sealed record CompanyDetails(
    string Id,
    string Name,
    string Tag,
    string HomeCity,
    int MemberCount,
    int JobCount,
    string Role,
    bool   HasDiscordWebhook,
    string DiscordWebhookUrl,
    string? Purpose = null,
    // FIRMA oder SOLO.
    string Kind = "FIRMA",
    string KindName = "Spedition",
    // Boni, jeder einzeln abwählbar.
    bool   VerpflegungAn = true,
    bool   PannenAn      = true,
    bool   LenkzeitAn    = true)
{
    /// <summary>
    /// Each property re-declares its positional parameter and has to keep the "= parameter"
    /// initializer. Without it, the value passed to the constructor is dropped and the property
    /// stays at its default.
    /// </summary>
    public string Id { get; init; } = Id;

    public string Name { get; init; } = Name;

    /// <summary>Firmen-Tag (im Spiel <c>[TAG]</c>).</summary>
    public string Tag { get; init; } = Tag;

    public string HomeCity { get; init; } = HomeCity;

    public int MemberCount { get; init; } = MemberCount;

    public int JobCount { get; init; } = JobCount;

    /// <summary>Rolle des Aufrufers in der Firma.</summary>
    public string Role { get; init; } = Role;

    public bool HasDiscordWebhook { get; init; } = HasDiscordWebhook;

    public string DiscordWebhookUrl { get; init; } = DiscordWebhookUrl;

    /// <summary>Zweck/Regelwerk der Firma.</summary>
    public string? Purpose { get; init; } = Purpose;

    /// <summary>"FIRMA" oder "SOLO".</summary>
    public string Kind { get; init; } = Kind;

    /// <summary>Gewähltes Beruf-Label, z.B. "Spedition".</summary>
    public string KindName { get; init; } = KindName;

    /// <summary>Boost "Verpflegung" aktiv.</summary>
    public bool VerpflegungAn { get; init; } = VerpflegungAn;

    /// <summary>Boost "Pannenhilfe" aktiv.</summary>
    public bool PannenAn { get; init; } = PannenAn;

    /// <summary>Boost "Lenkzeit" aktiv.</summary>
    public bool LenkzeitAn { get; init; } = LenkzeitAn;

    /// <summary>
    /// This is an exact, case-sensitive match on "SOLO". "FIRMA", "solo" or any other value counts
    /// as a company.
    /// </summary>
    public bool IsSolo => Kind == "SOLO";
}
