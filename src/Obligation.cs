using System.Collections.Generic;

namespace SyvaVex;

/// <summary>
/// Eine <c>Fixkosten</c>-Zeile aus dem Firmenkonto
/// (Icon, Bezeichnung, Detailtext, Betrag, Fälligkeit; <c>Estimated</c> wo der Wert ein Schätzwert ist).
/// </summary>
public sealed record Obligation(string Kind,
                                string Label,
                                string Detail,
                                long Amount,
                                int DueGame,
                                string DueText,
                                int DaysLeft,
                                bool Estimated)
{
    /// <summary>Betrag mit Tausendertrennzeichen (<c>412.000 €</c>).</summary>
    public string AmountText => $"{Amount:N0} €";

    /// <summary>"morgen" / "heute" / "in 4 Tagen" / "seit 1 Tag überfällig".</summary>
    public string WhenText => DaysLeft switch
    {
        0 => UiText.T("heute"),
        1 => UiText.T("morgen"),
        < 0 => UiText.F("seit {0} {1} überfällig", -DaysLeft, UiText.T(DaysLeft == -1 ? "Tag" : "Tagen")),
        _ => UiText.F("in {0} Tagen", DaysLeft)
    };

    /// <summary>Überfällige Zahlung.</summary>
    public bool IsOverdue => DaysLeft < 0;

    /// <summary>Icon je Art — Versicherung, Kfz-Steuer, Gewerbesteuer.</summary>
    public string Glyph => Kind switch
    {
        "INSURANCE" => "\uE72E",    // Schild
        "VEHICLE_TAX" => "\uE804",  // Truck
        "BUSINESS_TAX" => "\uE8A5", // Diagramm
        _ => "\uE715"
    };
}

/// <summary>Eine Gruppe von Zahlungspflichten mit Summe.</summary>
public sealed record ObligationGroup(
    IReadOnlyList<Obligation> Items,
    long Total)
{
    /// <summary>
    /// Items must not be null, because HasItems reads Count directly.
    /// </summary>
    public IReadOnlyList<Obligation> Items { get; init; } = Items;

    public long Total { get; init; } = Total;

    public bool HasItems => Items.Count > 0;

    /// <summary>
    /// Total is taken as given and not summed from Items, so it can differ from the listed amounts.
    /// N0 uses the current culture's group separator.
    /// </summary>
    public string TotalText => $"{Total:N0} €";

    /// <summary>
    /// One shared instance for no obligations: HasItems is false and TotalText shows 0 €.
    /// </summary>
    public static readonly ObligationGroup Empty = new(System.Array.Empty<Obligation>(), 0);
}
