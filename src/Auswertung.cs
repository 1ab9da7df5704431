using System;
using System.Collections.Generic;

namespace SyvaVex;

/// <summary>
/// Ein Topf des Monatsberichts: Einnahmen, Ausgaben und der Nettobetrag einer Kategorie.
/// </summary>
public sealed record Auswertungstopf(string Id, string Name, int Income, int Cost, int Amount)
{
    /// <summary>Der Nettobetrag trägt sein eigenes Vorzeichen.</summary>
    public bool IstEinnahme => Amount >= 0;

    public string BetragText => Zahl.EurMitVorzeichen(Amount);

    /// <summary>Topf mit Einnahme UND Ausgabe.</summary>
    public bool HatBeides => Income != 0 && Cost != 0;

    public string BeidesText => UiText.F("{0} ein, {1} aus", Zahl.Eur(Income), Zahl.Eur(Cost));
}

/// <summary>Eine Zeile der Lkw oder Fahrer.</summary>
public sealed record Auswertungszeile(
    string Id,
    string Name,
    string Plate,
    int Income,
    int Cost,
    int Profit,
    int DistanceKm,
    int Jobs,
    double? ProfitPerKm)
{
    /// <summary>Nicht jede Zeile hat ein Kennzeichen.</summary>
    public bool HatKennzeichen => !string.IsNullOrWhiteSpace(Plate);

    public string IncomeText => Zahl.Eur(Income);

    public string CostText => Zahl.Eur(Cost);

    /// <summary>
    /// Profit is shown with its sign, unlike income and cost.
    /// </summary>
    public string ProfitText => Zahl.EurMitVorzeichen(Profit);

    /// <summary>
    /// A profit of exactly zero counts as in the plus.
    /// </summary>
    public bool ImPlus => Profit >= 0;

    /// <summary>
    /// Exactly one job takes the singular wording; zero jobs and more use the plural form.
    /// </summary>
    public string Detail => Jobs == 1
        ? UiText.F("1 Tour · {0}", Zahl.Km(DistanceKm))
        : UiText.F("{0} Touren · {1}", Jobs, Zahl.Km(DistanceKm));

    /// <summary>
    /// Rows without a per-kilometre figure (null) show an empty text, not a zero.
    /// </summary>
    public string JeKmText => ProfitPerKm is { } v ? Zahl.JeKm(v) : "";
}

/// <summary>Ein Monat im Zeitstrahl - Nummer und Name.</summary>
public sealed record Auswertungsmonat(int Month, string Name)
{
    public override string ToString() => ReportCalendar.MonthName(Month, Name);
}

/// <summary>
/// Das fertige Ergebnis eines Monats.
/// </summary>
public sealed record Auswertung(
    int Month,
    string MonthName,
    int Income,
    int Cost,
    int Profit,
    int Entries,
    IReadOnlyList<Auswertungstopf> Buckets,
    IReadOnlyList<Auswertungszeile> Trucks,
    IReadOnlyList<Auswertungszeile> Drivers,
    IReadOnlyList<Auswertungsmonat> Months)
{
    /// <summary>Leere Auswertung, noch kein Monat geladen.</summary>
    public static Auswertung Leer { get; } =
        new(0, "", 0, 0, 0, 0, Array.Empty<Auswertungstopf>(),
            Array.Empty<Auswertungszeile>(), Array.Empty<Auswertungszeile>(), Array.Empty<Auswertungsmonat>());

    /// <summary>
    /// The empty report has zero entries, so it never counts as having bookings.
    /// </summary>
    public bool HatBuchungen => Entries > 0;

    /// <summary>
    /// Break-even (profit 0) counts as in the plus.
    /// </summary>
    public bool ImPlus => Profit >= 0;
}
