/*
 * Immutable records carry a driver's penalty record, an overview of legal cases together with that
 * record, and the result of a legal action; the trial line record turns its raw role string into a
 * translated speaker label, a colour key and two role flags.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SyvaVex;

public sealed record FahrerAkte(
    int Points,
    int? BanUntilGame,
    bool BanActive,
    string BanUntilText,
    bool LicenceAtRisk);

public sealed record RechtUebersicht(
    IReadOnlyList<RechtsfallInfo> Cases,
    FahrerAkte Record,
    string UserId,
    int Pending);

/// <summary>
/// Case and Record are nullable, so a response can report success or failure without carrying
/// either of them.
/// </summary>
public sealed record RechtAntwort(
    bool Success,
    string Message,
    RechtsfallInfo? Case,
    FahrerAkte? Record);

// Eine Zeile aus dem laufenden Hauptverfahren.
public sealed record VerhandlungZeile(
    string Id,
    string Role,
    string Body,
    DateTimeOffset CreatedAt)
{
    /// <summary>
    /// Every role check compares exact, case-sensitive strings; an unlisted role such as "GERICHT"
    /// falls to the default "Saal" label and the "TextDim" key.
    /// </summary>
    public bool IsDefendant => Role == "ANGEKLAGTER";

    /// <summary>Deutsche Beschriftung zur Rolle.</summary>
    public string RoleName => Role switch
    {
        "RICHTER" => UiText.T("Vorsitz"),
        "STAATSANWALT" => UiText.T("Staatsanwaltschaft"),
        "ZEUGE" => UiText.T("Zeuge"),
        "VERTEIDIGER" => UiText.T("Verteidigung"),
        "SACHVERSTAENDIGER" => UiText.T("Sachverständiger"),
        "SCHOEFFE" => UiText.T("Schöffe"),
        "ANGEKLAGTER" => UiText.T("Du"),
        _ => UiText.T("Saal")
    };

    /// <summary>Schlüssel für den Farbakzent der Beschriftung.</summary>
    public string RoleKey => Role switch
    {
        "RICHTER" => "Gold",
        "STAATSANWALT" => "Bad",
        "ZEUGE" => "Cool",
        "VERTEIDIGER" => "Good",
        "SACHVERSTAENDIGER" => "Cool",
        "SCHOEFFE" => "Gold",
        "ANGEKLAGTER" => "Accent",
        _ => "TextDim"
    };

    /// <summary>Zeilen des Gerichts gelten als Regieanweisung ohne
    /// Wortmeldung.</summary>
    public bool IsRegie => Role == "GERICHT";
}
