namespace SyvaVex;

/// <summary>
/// Ein Kalendertag mit Info.
/// </summary>
public sealed record KalenderTag(
    DateOnly Date,
    string Title,
    string Description,
    string CargoNames,
    double Multiplier
)
{
    /// <summary>
    /// z.b. <code>+24 %</code>
    /// </summary>
    public string BonusText => $"+{Math.Round((Multiplier - 1) * 100)} %";
}
