namespace SyvaVex;

/// <summary>
/// Ein Monat eines Jahres.
/// </summary>
/// <param name="Month">1..12</param>
public sealed record KalenderMonat(
    int Year,
    int Month,
    DateOnly Today,
    IReadOnlyList<KalenderWoche> Weeks,
    IReadOnlyList<KalenderTag> Days
);
