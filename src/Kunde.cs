/*
 * Client records and level thresholds that turn tour counts, lateness, standing and level into
 * localized display strings and style keys, mostly through UiText.
 */
namespace SyvaVex;

/// <summary>Eine Firma, für die gefahren wurde.</summary>
public sealed record Kunde(
    string Name,
    string City,
    int Tours,
    int Late,
    int Standing,
    string Level,
    int Bonus,
    DateTimeOffset LastAt,
    string? Next = null,
    int NextTours = 0,
    int NextStanding = 0
)
{
    public bool HasCity => !string.IsNullOrWhiteSpace(City);
    public string Detail => HasCity ? $"{Tours} {(Tours == 1 ? "Tour" : "Touren")} · {City}" : $"{Tours} {(Tours == 1 ? "Tour" : "Touren")}";
    public bool HasLate => Late > 0;
    public string LateText => Late == 1 ? UiText.T("1× zu spät") : UiText.F("{0}× zu spät", Late);
    public bool HasBonus => Bonus > 0;
    public string BonusText => $"+{Bonus} %";
    /// <summary>
    /// Maps the level name to a style key; any unlisted level falls back to TextDim.
    /// </summary>
    public string LevelKey => Level switch
    {
        "Partner" => "Gold",
        "Stammkunde" => "Good",
        "Bekannt" => "Cool",
        _ => "TextDim",
    };
    /// <summary>
    /// Clamps standing to 0–100 and scales it to at most 120, e.g. 50 gives 60 and 150 gives 120.
    /// </summary>
    public double BarWidth => 120 * Math.Clamp(Standing, 0, 100) / 100.0;
    /// <summary>
    /// True only with a next level and at least one remaining tour or standing point, matching when
    /// NextText is non-empty.
    /// </summary>
    public bool HasNext => Next is not null && (NextTours > 0 || NextStanding > 0);
    /// <summary>
    /// Only a Partner with no framework contract yet may take one; the flag is the record's one
    /// settable property.
    /// </summary>
    public bool KannRahmenvertrag => Level == "Partner" && !HatRahmenvertrag;
    public bool HatRahmenvertrag { get; set; }

    /// <summary>
    /// The wording depends on which remaining counts are positive; with no next level or both at
    /// zero it is empty.
    /// </summary>
    public string NextText => Next is null ? ""
        : NextTours > 0 && NextStanding > 0 ? UiText.F("Bis {0}: noch {1} {2} und {3} Punkte Ansehen", Next, NextTours, UiText.T(NextTours == 1 ? "Tour" : "Touren"), NextStanding)
        : NextTours > 0 ? UiText.F("Bis {0}: noch {1} {2}", Next, NextTours, UiText.T(NextTours == 1 ? "Tour" : "Touren"))
        : NextStanding > 0 ? UiText.F("Bis {0}: noch {1} Punkte Ansehen", Next, NextStanding)
        : "";
}

public sealed record Kundenstufe(
    string Name,
    int Ab,
    int Tours,
    int Bonus
)
{
    /// <summary>
    /// Ab is the standing threshold, shown as Ansehen; a level without bonus gets the no-surcharge
    /// wording instead.
    /// </summary>
    public string Text => Bonus > 0
        ? UiText.F("{0}: ab {1} Touren, Ansehen {2} · +{3} %", Name, Tours, Ab, Bonus)
        : UiText.F("{0}: noch ohne Zuschlag", Name);
}
