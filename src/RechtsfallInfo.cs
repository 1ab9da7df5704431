/*
 * Holds one driver's legal case as an immutable record whose status code and hearing and verdict
 * flags are supplied by the caller. The computed members only read these values: IsOpen and
 * IsDecided sort the status codes into before and after the hearing, and StatusName turns the
 * status and its flags into a translated short label through UiText.T, checking HearingOpen before
 * HearingMissed and Acquitted before InAbsentia.
 */
namespace SyvaVex;

/// <summary>
/// Rechtsfall eines Fahrers.
/// </summary>
public sealed record RechtsfallInfo(
    string Id,
    string? UserId,
    string? DriverName,
    string Status,                 // ANZEIGE · VORGELADEN · VERHANDELT · ERLEDIGT
    string? SeverityName,
    string Party,
    string? PartyName,
    string? Plaintiff,
    string? Court,
    string? City,
    int SpeedKmh,
    double DamagePercent,
    bool CrashFine,
    string? GameAtText,
    string? Statement,
    long Claim,
    long Fine,
    int Points,
    int BanDays,
    int? DueGame,
    DateTimeOffset? HearingAt,
    string? HearingText,
    DateTimeOffset? HearingClosesAt,
    string? Plea,
    string? Verdict,
    long FinalFine,
    long FinalClaim,
    bool Acquitted,
    bool InAbsentia,
    DateTimeOffset? DecidedAt,
    DateTimeOffset CreatedAt,
    bool CanReact,
    bool CanAppear,
    bool HearingOpen,
    bool HearingMissed,
    bool NeedsAction,
    string? CountryName = null,
    bool Abroad = false,
    int DayUnits = 0,
    int DayRate = 0,
    string? FineText = null,
    long CompanyFine = 0,
    long FinalCompanyFine = 0)
{
    /// <summary>Offen: noch nicht verhandelt.</summary>
    public bool IsOpen => Status is "ANZEIGE" or "VORGELADEN";

    /// <summary>
    /// Together with IsOpen this splits the four listed codes into two groups. An unlisted code
    /// makes both false, and StatusName then shows that raw code untranslated.
    /// </summary>
    public bool IsDecided => Status is "VERHANDELT" or "ERLEDIGT";

    /// <summary>Kurztext zum Status.</summary>
    public string StatusName => Status switch
    {
        "ANZEIGE" => UiText.T("Anzeige liegt vor"),
        "VORGELADEN" => HearingOpen ? UiText.T("Gericht tagt jetzt")
                        : HearingMissed ? UiText.T("Termin versäumt")
                        : UiText.T("Termin steht"),
        "VERHANDELT" => Acquitted ? UiText.T("Freispruch")
                        : InAbsentia ? UiText.T("Urteil in Abwesenheit")
                        : UiText.T("Urteil"),
        "ERLEDIGT" => UiText.T("Erledigt"),
        _ => Status,
    };
}
