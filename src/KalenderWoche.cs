namespace SyvaVex;

/// <summary>
/// Eine Kalenderwoche mit Interninfo.
/// </summary>
public sealed record KalenderWoche(
    int Kw,
    DateTime StartsAt,
    DateTime EndsAt,
    string Title,
    string Description,
    string CargoNames,
    double Multiplier,
    bool Current
)
{
    /// <summary>
    /// z.b. <code>+24 %</code>
    /// </summary>
    public string BonusText => $"+{Math.Round((Multiplier - 1) * 100)} %";
}
