namespace SyvaVex;

public sealed record ApplicationInfo(
    string Id,
    string UserId,
    string DisplayName,
    string Note,
    DateTimeOffset CreatedAt,
    string RankName,
    int RankDistanceKm)
{
    /// <summary>
    /// A null or empty rank name shows the no-rank text and drops the distance; otherwise N0
    /// formats the distance with thousands separators.
    /// </summary>
    public string Detail => string.IsNullOrEmpty(RankName)
        ? UiText.T("noch ohne Rang")
        : UiText.F("{0} · {1:N0} km gefahren", RankName, RankDistanceKm);
}

/// <summary>
/// Company and City are nullable, so callers must check them before use.
/// </summary>
public sealed record FoundOutcome(ApiResult Result, Membership? Company, int Fee, string? City, int Price, int Rate, int Months);

/// <summary>
/// Eine Rechtsformzeile aus der Firmenverwaltung: Einrichtungsgebühr,
/// Einladungspolitik und der Grund dafür.
/// </summary>
public sealed record RechtsformInfo(string Id, string Name, int Fee, string Hint, bool CanInvite);

/// <summary>
/// Ein Stadt-Angebot aus der Übersicht pro Bundesland.
/// </summary>
public sealed record StadtAngebot(
    string Name,
    int Pop,
    int Price,
    int Rate,
    int Total,
    int Monthly);

public sealed record LandInfo(
    string Code,
    string Name,
    IReadOnlyList<StadtAngebot> Cities);

/// <summary>
/// Kreditbedingungen (Aufschlag, Laufzeit, Fälligkeitsraster).
/// </summary>
public sealed record KreditBedingungen(double Markup, int Months, int IntervalHours);
