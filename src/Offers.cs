using System.Collections.Generic;
using System.Linq;

namespace SyvaVex;

/// <summary>
/// Ein Marktangebot: Strecke, Fracht, Lohn, Strafe, verbleibende Stunden.
/// Optional mit Nettozahlen: Netto, Kostenposten, Dauer, Euro pro Stunde, Anfahrt.
/// </summary>
public sealed record Offer(
    string Id,
    string FromCity,
    string ToCity,
    string Cargo,
    int WeightKg,
    int DistanceKm,
    long Payout,
    long Penalty,
    int HoursLeft,
    int RatePerKm,
    bool Urgent = false,

    long? Net = null,
    IReadOnlyList<AbrechnungsZeile>? Costs = null,
    int? Minutes = null,
    long? NetPerHour = null,
    int? AnfahrtKm = null)
{
    public string Route => $"{FromCity} → {ToCity}";
    /// <summary>
    /// Weight in tonnes with at most one decimal: 12500 kg gives 12.5 t, and 12000 kg gives 12 t.
    /// </summary>
    public string Load => $"{WeightKg / 1000.0:0.#} t · {UiCargo.Display(Cargo)}";
    public string Rate => $"{RatePerKm} €/km";
    /// <summary>
    /// Under 24 hours the time left is shown in hours. From 24 on it is shown in whole days,
    /// truncated, so 47 hours reads as 1 day.
    /// </summary>
    public string Left => HoursLeft < 24
        ? UiText.F("noch {0} h", HoursLeft)
        : UiText.F("noch {0} Tage", HoursLeft / 24);

    /// <summary>Ist ein positiver Nettobetrag vorhanden?</summary>
    public bool HasNet => Net is > 0;

    /// <summary>Nettozahl "bleibt X €" für die Auftragsliste.</summary>
    public string NetText => Net is not { } n ? ""
        : UiText.F("bleibt {0:N0} €", n);

    /// <summary>
    /// Both the hourly figure and the duration must be positive; otherwise RateText stays empty.
    /// </summary>
    public bool HasRate => NetPerHour is > 0 && Minutes is > 0;

    public string RateText => !HasRate ? "" : $"{NetPerHour:N0} €/h · {Dauer}";

    // 75 Minuten als „1 h 15 min" im Euro-pro-Stunden-Text.
    private string Dauer => Minutes is not { } n ? "" :
        n < 60 ? $"{n} min" : $"{n / 60} h {n % 60} min";

    /// <summary>Ist ein Anfahrtweg bekannt?</summary>
    public bool HasAnfahrt => AnfahrtKm is > 0;

    /// <summary>Anfahrt zum Startpunkt der Fracht.</summary>
    public string AnfahrtText => AnfahrtKm is not { } n ? ""
        : UiText.F("{0} km leer bis {1}", n, FromCity);

    /// <summary>Aufstellung der Buchungsposten.</summary>
    public string CostText => Costs is not { Count: > 0 } cs ? ""
        : UiText.F("Von {0:N0} € gehen ab:{1}", Payout, System.Environment.NewLine)
          + string.Join(System.Environment.NewLine,
              cs.Select(c => $"  {c.Label}: {c.Amount:N0} €"))
          + UiText.F("{0}{1}bleibt {2:N0} €",
              System.Environment.NewLine, System.Environment.NewLine, Net);
}

/// <summary>
/// Wirtschaftslage: Dieselpreis, Frachtfaktor und Frachtlage.
/// </summary>
public sealed record MarketEconomy(
    double DieselPrice,
    double FreightFactor,
    string FreightMood)
{
    /// <summary>
    /// The diesel price is rounded to two decimals, so 1.789 shows as 1.79. The freight factor does
    /// not appear in this text.
    /// </summary>
    public string Text => UiText.F("Diesel {0:0.00} €/l · Frachtlage {1}",
        DieselPrice, FreightMood);
}
