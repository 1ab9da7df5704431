/*
 * Holds a tour as the admin list shows it, with read-only properties that turn its stored fields
 * into display text, plus a record that reports the outcome of a re-valuation with the before and
 * after amounts.
 */
namespace SyvaVex;

/// <summary>
/// Eine Fahrt, so wie die EDV-Abteilung sie in der Liste sieht und korrigieren kann.
/// </summary>
public sealed record AdminTour(
    string Id, string CompanyId, string CompanyName, string CompanyTag,
    string DriverId, string DriverName, string Source, string Game,
    string FromCity, string ToCity, string Cargo, int WeightKg, int DistanceKm,
    double DamagePercent, long Revenue, long? GameRevenue, int PerKm,
    long TariffRevenue, string TariffClass, DateTimeOffset? FinishedAt,
    string Note, bool Suspicious)
{
    public string Route => FromCity + " → " + ToCity;

    /// <summary>
    /// The bracketed tag is prefixed only when CompanyTag is non-empty, so tag "SV" and name "Vex"
    /// give "[SV] Vex".
    /// </summary>
    public string CompanyLabel
        => !string.IsNullOrEmpty(CompanyTag) ? "[" + CompanyTag + "] " + CompanyName : CompanyName;

    public string RevenueText => $"{Revenue:N0} €";

    public string PerKmText => $"{PerKm} €/km";

    public string TariffText
        => UiText.F("Tarif {0}: {1:N0} €", TariffClass, TariffRevenue);

    public string GameText
        => GameRevenue.HasValue ? UiText.F("Spiel meldete {0:N0} €", GameRevenue) : "";

    /// <summary>
    /// Shown in local time; a missing FinishedAt yields an empty string.
    /// </summary>
    public string When => FinishedAt?.ToLocalTime().ToString("dd.MM. HH:mm") ?? "";

    /// <summary>
    /// Any Source other than exactly "TELEMETRY" is labelled as entered by hand.
    /// </summary>
    public string SourceText
        => Source == "TELEMETRY" ? UiText.T("Telemetrie") : UiText.T("von Hand");

    /// <summary>
    /// True whenever the stored revenue differs from the tariff result, e.g. Revenue 1200 against
    /// TariffRevenue 1250.
    /// </summary>
    public bool NeedsReprice => Revenue != TariffRevenue;
}

/// <summary>Was der Button "Seit letztem Update neu bewerten" festgestellt hat.</summary>
public sealed record AdminNeubewertung(
    bool Success, string Message, long Before, long After, bool Changed);
