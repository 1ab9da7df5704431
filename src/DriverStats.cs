/*
 * Holds one driver's aggregated job statistics, including month totals, best jobs and optional
 * rank, awards, history, routes and season standing, and turns the stored driving-type code into
 * localized display text.
 */
using System.Text.Json;

namespace SyvaVex;

public sealed record DriverStats(
    string DriverId,
    string DisplayName,
    string Role,
    int Jobs,
    int DistanceKm,
    long Revenue,
    double AvgDamage,
    int AvgDistanceKm,
    long AvgRevenue,
    int MonthJobs,
    int MonthDistanceKm,
    long MonthRevenue,
    BestJob? Longest,
    BestJob? Richest,
    int CleanJobs,
    DateTimeOffset? FirstJobAt,
    DriverRank? Rank = null,
    IReadOnlyList<AwardInfo>? Awards = null,
    IReadOnlyList<OffenceInfo>? Record = null,
    IReadOnlyList<MonthStat>? History = null,
    IReadOnlyList<RouteStat>? Routes = null,
    SeasonStanding? Season = null,
    // REAL oder RENN.
    string? FahrArt = null,
    // Die Aufteilung dahinter: je Fahrart Läufe und Distanz.
    int RealJobs = 0,
    int RealKm = 0,
    int RennJobs = 0,
    int RennKm = 0)
{
    /// <summary>
    /// Only the exact codes RENN and REAL get localized text; null or any other value gives an
    /// empty string.
    /// </summary>
    public string FahrArtText => FahrArt switch
    {
        "RENN" => UiText.T("Rennfahrer"),
        "REAL" => UiText.T("Realer Fahrer"),
        _ => "",
    };

    /// <summary>
    /// True only for RENN or REAL, because every other value yields empty text.
    /// </summary>
    public bool HasFahrArt => FahrArtText.Length > 0;
}
