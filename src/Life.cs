namespace SyvaVex;

/// One need that is running short, with its gauge value.
public sealed record Shortage(string Need, string Name, int Value);

/// Everything life-side that riding, parking and the shop need, in one value.
public sealed record DriverLife(
    int Thirst,
    int Hunger,
    int Rest,
    int PenaltyPercent,
    IReadOnlyList<Shortage> Shortages,
    bool Fit = false,
    int FitThreshold = 75,
    int FitBonusPercent = 3)
{
    /// No need is running short.
    public bool IsFine => Shortages.Count == 0;

    public bool LosesWages => PenaltyPercent > 0;

    /// <summary>
    /// Lowest of the three gauges: 80, 40 and 65 give 40.
    /// </summary>
    public int Worst => Math.Min(Thirst, Math.Min(Hunger, Rest));

    /// "du bist durstig und müde": names the need rather than the gauge.
    public string Summary
    {
        get
        {
            if (IsFine) return UiText.T("Fit für die Tour.");
            // Needs outside the three known keys fall back to the shortage's own name, lowercased.
            var names = Shortages.Select(s => s.Need switch
                {
                    "thirst" => UiText.T("durstig"),
                    "hunger" => UiText.T("hungrig"),
                    "rest" => UiText.T("müde"),
                    _ => s.Name.ToLowerInvariant(),
                })
                .ToList();
            // IsFine returned early, so names holds at least one entry. Three entries read
            // "durstig, hungrig und müde".
            string joined = names.Count == 1
                ? names[0]
                : string.Join(", ", names.Take(names.Count - 1)) + UiText.T(" und ") + names[^1];
            return UiText.F("Du bist {0}.", joined);
        }
    }

    /// The default sent before anything has been tracked: fine, wages full, and fit.
    public static readonly DriverLife Full = new(100, 100, 100, 0, Array.Empty<Shortage>(), true, 75, 3);
}
