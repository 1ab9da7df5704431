/*
 * Three immutable records describe owned branches, cities where a branch could be opened, and the
 * whole network with balance, costs and limits; their computed properties turn the raw numbers
 * into display strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace SyvaVex;

/// <summary>Eine Niederlassung der eigenen Spedition.</summary>
public sealed record Niederlassung(
    string  Id,
    string  City,
    string  Country,
    long    Price,
    long    Monthly,
    long    Resale)
{
    public string Titel      => City + " (" + Country + ")";
    /// <summary>
    /// N0 formats with the current culture's thousands separators and no decimals.
    /// </summary>
    public string PreisText  => $"{Price:N0} €";
    public string MieteText  => UiText.F("{0:N0} € im Monat", Monthly);
    public string ErloesText => UiText.F("{0:N0} € zurück", Resale);
}

/// <summary>Eine Stadt, in der sich eine Niederlassung eröffnen lässt.</summary>
public sealed record Standort(string City, string Country, int Pop, long Price)
{
    public string Titel       => City + " (" + Country + ")";
    public string PreisText   => $"{Price:N0} €";
    /// <summary>
    /// True only for a positive population; zero or below counts as none.
    /// </summary>
    public bool   HatEinwohner => Pop > 0;

    /// <summary>
    /// A million or more is shown in millions with at most one decimal: 1,500,000 gives 1.5.
    /// </summary>
    public string EinwohnerText => Pop >= 1_000_000
        ? UiText.F("{0:0.#} Mio. Einwohner", Pop / 1e6)
        : UiText.F("{0:N0} Einwohner", Pop);
}

/// <summary>Das Niederlassungs-Netz.</summary>
public sealed record Niederlassungsstand(
    IReadOnlyList<Niederlassung> Eigene,
    IReadOnlyList<Standort>      Moegliche,
    long                         Balance,
    int                          RadiusKm,
    int                          Bonus,
    int                          Max,
    long                         Monthly)
{
    /// <summary>
    /// Empty start state: no branches or candidates, zero balance and costs, 100 km radius, bonus 6
    /// and Max 6.
    /// </summary>
    public static readonly Niederlassungsstand Leer =
        new(Array.Empty<Niederlassung>(), Array.Empty<Standort>(), 0, 100, 6, 6, 0);

    public bool   HatEigene    => Eigene.Count > 0;
    public string BalanceText  => $"{Balance:N0} €";
    public string MonthlyText  => UiText.F("{0:N0} € im Monat", Monthly);

    public string RegelText =>
        UiText.F("{0} % mehr für Fracht, die im Umkreis von {1} km beginnt oder endet.",
                 Bonus, RadiusKm);

    /// <summary>
    /// With branches, count and Max appear together, e.g. 2 of 6, followed by the monthly cost
    /// text.
    /// </summary>
    public string StandText => Eigene.Count == 0
        ? UiText.T("Noch keine Niederlassung")
        : UiText.F("{0} von {1} · {2}", Eigene.Count, Max, MonthlyText);
}
