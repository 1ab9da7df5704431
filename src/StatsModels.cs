namespace SyvaVex;

/// <summary>One spot on the rank ladder, with the driver and their progress.</summary>
public sealed record RankStanding(int Place, string DriverName, string Rank, int Level,
    int DistanceKm, int ToNext, double Progress)
{
    /// <summary>The distance, e.g. "1.234 km".</summary>
    public string DistanceText => $"{DistanceKm:N0} km";

    /// <summary>What's still missing to the next rank.</summary>
    public string NextText => ToNext > 0 ? UiText.F("noch {0:N0} km", ToNext) : UiText.T("höchster Rang");

    /// <summary>The filled part of the bar in pixels, of 120 total.</summary>
    public double BarWidth => 120 * Progress;

    /// <summary>Whether this is the MIRALIO's top driver.</summary>
    public bool IsFirst => Place == 1;

    /// <summary>Place, name and rank as text.</summary>
    public override string ToString() => $"{Place}. {DriverName}, {Rank}";
}

/// <summary>One driver's line in the leaderboard or the per-driver table.</summary>
public sealed record DriverStanding(int Rank, string DriverName, int DistanceKm, int Jobs, long Revenue);

/// <summary>One month: jobs, distance, revenue — for the monthly chart.</summary>
public sealed record MonthPoint(string Month, int Jobs, int DistanceKm, long Revenue);

/// <summary>One day: jobs, revenue — for the daily chart.</summary>
public sealed record DayPoint(string Label, int Jobs, long Revenue, bool IsToday)
{
    /// <summary>The revenue, e.g. "12.345 €".</summary>
    public string RevenueText => $"{Revenue:N0} €";

    /// <summary>Label plus revenue.</summary>
    public override string ToString() => Label + ": " + RevenueText;
}

/// <summary>
/// The MIRALIO statistics: overall totals and the figures of the current period.
/// </summary>
public sealed record CompanyStats(
    int TotalJobs, int TotalDistanceKm, long TotalRevenue, double AvgDamage,
    int PeriodJobs, int PeriodDistanceKm, long PeriodRevenue, string LeaderboardMonth,
    IReadOnlyList<DriverStanding> Leaderboard, IReadOnlyList<DriverStanding> PerDriver,
    IReadOnlyList<RankStanding> Ranking, IReadOnlyList<MonthPoint> Monthly,
    IReadOnlyList<DayPoint> Daily, double AvgStyle = 0);
