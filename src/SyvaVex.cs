/*
 * Immutable records carry backend results: a resolved identity, a connectivity outcome, an upload
 * failure diagnostic, and incident and breakdown notices whose derived properties supply display
 * text through UiText.
 */
namespace SyvaVex;

/// <summary>
///     RoleName ist die Anzeigebezeichnung der Rolle (OWNER/MANAGER/DRIVER).
/// </summary>
public sealed record BackendIdentity(string Driver, string Company, string Role, string KeyName)
{
    /// <summary>
    /// Only DRIVER goes through UiText.T; any unlisted role code is returned unchanged.
    /// </summary>
    public string RoleName => Role switch
    {
        "OWNER" => "CEO",
        "MANAGER" => "Manager",
        "DRIVER" => UiText.T("Fahrer"),
        _ => Role
    };
}

public sealed record ConnectivityResult(ConnectivityStatus Status, BackendIdentity? Identity, string Message);

public sealed record JobUploadDiagnostic(string Reason, int? HttpStatus = null, string? ServerMessage = null);

public sealed record IncidentNotice(string Id, string Status, string SeverityName, string Plaintiff, string PartyName, long Claim, long Fine, string HearingText, string Court)
{
    /// <summary>
    /// The comparison is exact and case-sensitive.
    /// </summary>
    public bool Vorgeladen => Status == "VORGELADEN";
}

public sealed record BreakdownNotice(string Kind, string Name, string Text, long Cost, string Plate)
{
    /// <summary>
    /// Name and Text are translated before being inserted, while Cost is passed in unchanged.
    /// </summary>
    public string Ansage => UiText.F("Achtung, {0}. {1} Der Abschleppdienst kostet {2} Euro.", UiText.T(Name), UiText.T(Text), Cost);
}
