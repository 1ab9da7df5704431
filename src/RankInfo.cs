namespace SyvaVex;

/// <summary>
/// A driver's career point in the company.
/// </summary>
public sealed record RankInfo(
    string Name,
    int Level,
    int Xp,
    int ToNext,
    double Progress,
    string? NextName,
    int Jobs,
    int DistanceKm,
    int Offences,
    int OnTimeJobs,
    int CleanRate,
    int AvgDistanceKm)
{
    /// <summary>A neutral placeholder until the first real tier arrives.</summary>
    public static readonly RankInfo Unknown = new(UiText.T("Anwärter"), 1, 0, 0, 0, null, 0, 0, 0, 0, 0, 0);

    /// <summary>
    /// The tier threshold is Xp + ToNext, so Xp 1200 and ToNext 300 show "1,200 / 1,500 XP"; the
    /// top tier shows Xp alone.
    /// </summary>
    public string Progressed => NextName != null
        ? $"{Xp:N0} / {Xp + ToNext:N0} XP"
        : $"{Xp:N0} XP";

    /// <summary>
    /// Null NextName means the top tier.
    /// </summary>
    public string NextLabel => NextName ?? UiText.T("Höchste Stufe");

    /// <summary>There is no next tier at the very top.</summary>
    public bool HasNext => NextName != null;
}
