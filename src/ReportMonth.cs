using System.Collections.Generic;

namespace SyvaVex;

/// <summary>Ein Berichtsmonat; der laufende Monat wird in der Anzeige markiert.</summary>
public sealed record ReportMonth(int Month, string Name, bool IsCurrent)
{
    /// <summary>
    /// Only the current month gets the "(laufend)" suffix around the same name.
    /// </summary>
    public string Label => IsCurrent
        ? UiText.F("{0} (laufend)", ReportCalendar.MonthName(Month, Name))
        : ReportCalendar.MonthName(Month, Name);

    /// <summary>
    /// Formatting the record as text yields Label.
    /// </summary>
    public override string ToString() => Label;
}

/// <summary>Der Kontoauszug eines Monats: Anfangs- und Endstand, Zu- und Abgänge und die Buchungen.</summary>
public sealed record AccountStatement(int Month, string Name,
    long Opening, long Closing, long In, long Out, long Net,
    int Count, IReadOnlyList<BankTx> Transactions);
