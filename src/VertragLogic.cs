/*
 * Three immutable records hold display data for a framework contract, a used-vehicle market
 * listing and a holiday entry. Each adds computed properties that turn its fields into UI strings
 * through UiText.F and UiText.T. They share no state, and every property is recomputed on each
 * read.
 */
using System;

namespace SyvaVex;

/// <summary>Status des Rahmenvertrags.</summary>
public sealed record Rahmenvertrag(string Name, int ToursRequired, int BonusPercent,
    int Penalty, int ToursThisMonth, string MonthName, string CountsFrom,
    bool FirstMonthPending)
{
    public string KonditionenText =>
        UiText.F("+{0} % je Tour · {1:N0} € Strafe je verfehltem Monat", BonusPercent, Penalty);

    /// <summary>
    /// While FirstMonthPending is set, only the counting start is shown; otherwise the month and
    /// progress, e.g. 3 of 5 tours.
    /// </summary>
    public string StandText => FirstMonthPending
        ? UiText.F("Zählt ab {0} - der laufende Monat ist noch frei.", CountsFrom)
        : UiText.F("{0}: {1} von {2} Touren", MonthName, ToursThisMonth, ToursRequired);

    /// <summary>
    /// Meeting the requirement exactly counts as fulfilled: 5 tours against 5 required gives true.
    /// </summary>
    public bool Erfuellt => ToursThisMonth >= ToursRequired;

    /// <summary>Stil des Kopfstands: vor dem ersten vollen Monat neutral, danach grün oder rot.</summary>
    public string StandKey => FirstMonthPending ? "TextDim" : (Erfuellt ? "Good" : "Warn");
}

/// <summary>Eintrag am Gebrauchtwagenmarkt.</summary>
public sealed record MarktAnzeige(string Id, string Kind, string SellerName, bool Own,
    int Price, string Note, string Brand, string Model, string Plate,
    int OdometerKm, int Condition, int ListPrice)
{
    public bool IstLkw => Kind == "TRUCK";

    /// <summary>Marke und Modellname zusammen, wenn eine Marke angegeben ist.</summary>
    public string Name => string.IsNullOrEmpty(Brand) ? Model : Brand + " " + Model;
    public string PreisText => $"{Price:N0} €";

    /// <summary>
    /// Mileage appears only when Kind is exactly "TRUCK"; every other kind shows condition and new
    /// price alone.
    /// </summary>
    public string DetailText => IstLkw
        ? UiText.F("{0:N0} km · Zustand {1} % · Neu {2:N0} €", OdometerKm, Condition, ListPrice)
        : UiText.F("Zustand {0} % · Neu {1:N0} €", Condition, ListPrice);
    public string VerkaeuferText => Own ? UiText.T("eigene Anzeige") : UiText.F("von {0}", SellerName);
    public bool HatNotiz => !string.IsNullOrWhiteSpace(Note);
}

/// <summary>Urlaubseintrag.</summary>
public sealed record UrlaubEintrag(string Id, string UserId, string DisplayName,
    DateTimeOffset FromAt, DateTimeOffset ToAt, string Note)
{
    /// <summary>
    /// The start date omits the year, so a range across New Year shows only the end year.
    /// </summary>
    public string ZeitraumText => UiText.F("{0:dd.MM.} bis {1:dd.MM.yyyy}",
        FromAt.ToLocalTime(), ToAt.ToLocalTime());
    /// <summary>
    /// Both bounds are inclusive, and Now is read twice, so the two comparisons can see slightly
    /// different instants.
    /// </summary>
    public bool LaeuftGerade => FromAt <= DateTimeOffset.Now && ToAt >= DateTimeOffset.Now;
    public string StatusText => LaeuftGerade ? UiText.T("gerade weg") : UiText.T("geplant");
    public bool HatNotiz => !string.IsNullOrWhiteSpace(Note);
}
