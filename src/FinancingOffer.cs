namespace SyvaVex;


/// <summary>
/// Ein angebotener Fahrzeugkredit/-leasing.
/// </summary>
public sealed record FinancingOffer(
    string ModelId,
    int DownPayment,
    int Financed,
    int Total,
    int MonthlyRate,
    int Months,
    int DurationDays = 0)
{
    /// <summary>
    /// Only the down payment and the rate count times the monthly rate are shown; Financed and
    /// Total do not appear, e.g. Months 12 and MonthlyRate 800 give "12 × 800 €".
    /// </summary>
    public string Text => UiText.F("{0:N0} € Anzahlung · {1} × {2:N0} €", DownPayment, Months, MonthlyRate);

    /// <summary>Anzeige-Text der Laufzeit: "4 Wochen", "48 Tage"; leer, wenn keine Laufzeit in Tagen bekannt ist.</summary>
    public string DurationText => DurationDays > 0
        ? (DurationDays % 7 == 0 ? UiText.F("{0} Wochen", DurationDays / 7) : UiText.F("{0} Tage", DurationDays))
        : "";
}
