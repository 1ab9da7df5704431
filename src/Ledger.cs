/*
 * Defines the ledger records that turn stored entries into display text, with a signed
 * whole-number amount per line, and a monthly statement that bundles opening and closing balances,
 * totals, per-type sums and its entries.
 */
using System.Text.Json;

namespace SyvaVex;

/// <summary>One ledger line.</summary>
public sealed record LedgerLine(string Id, long Amount, string Type, string Note, DateTimeOffset CreatedAt)
{
    /// <summary>
    /// Maps the stored type code to a display label. Any unrecognised code falls back to the
    /// "Korrektur" label. FUEL_COST, TRAILER_RENT and VEHICLE_TAX return literal strings without
    /// passing through UiText.T.
    /// </summary>
    public string TypeName => Type switch
    {
        "CONTRACT_INCOME" => UiText.T("Auftrag"),
        "FREIGHT_INCOME" => UiText.T("Fracht"),
        "SALARY_COST" => UiText.T("Lohn"),
        "MANUAL_PAYOUT" => UiText.T("Auszahlung"),
        "PENALTY" => UiText.T("Strafe"),
        "DAMAGE_COST" => UiText.T("Schaden"),
        "FUEL_COST" => "Diesel",
        "TRUCK_RENT" => UiText.T("LKW-Miete"),
        "TRAILER_RENT" => "Auflieger-Miete",
        "TRUCK_REPAIR" => UiText.T("Werkstatt LKW"),
        "TRAILER_REPAIR" => UiText.T("Werkstatt Auflieger"),
        "TRUCK_PURCHASE" => UiText.T("LKW gekauft"),
        "TRUCK_SALE" => UiText.T("LKW verkauft"),
        "TRAILER_PURCHASE" => UiText.T("Auflieger gekauft"),
        "TRAILER_SALE" => UiText.T("Auflieger verkauft"),
        "INSURANCE" => UiText.T("Versicherung"),
        "VEHICLE_TAX" => "Kfz-Steuer",
        "BUSINESS_TAX" => UiText.T("Gewerbesteuer"),
        "FINE" => UiText.T("Bußgeld"),
        "BRANCH_PURCHASE" => UiText.T("Niederlassung gekauft"),
        "BRANCH_SALE" => UiText.T("Niederlassung verkauft"),
        "BRANCH_RENT" => UiText.T("Miete Niederlassung"),
        "LOAN_PAYOUT" => UiText.T("Kreditauszahlung"),
        "LOAN_PAYMENT" => UiText.T("Kreditrate"),
        _ => UiText.T("Korrektur")
    };
    /// <summary>
    /// Zero counts as a credit, so an Amount of 0 gives true and -500 gives false.
    /// </summary>
    public bool IsCredit => Amount >= 0;
    /// <summary>
    /// The N0 format shows no decimals and groups digits by UiText.Culture. For example, 1234567
    /// becomes "1.234.567 €" in a culture that groups with periods.
    /// </summary>
    public string AmountText => Amount.ToString("N0", UiText.Culture) + " €";
}

/// <summary>Monthly statement with totals and ledger entries.</summary>
public sealed record CompanyStatement(int Month, string Name, long Opening, long Closing, long In, long Out, long Net,
    int Count, IReadOnlyDictionary<string, long> ByType, IReadOnlyList<LedgerLine> Entries);
