using System.Collections.Generic;

namespace SyvaVex;

/// <summary>Alles, was aus dem Spiel kommt: Flotte, Katalog, Fahrzeuge unterwegs und Finanzen als Snapshot.</summary>
public sealed record Fleet(
    IReadOnlyList<TruckInfo> Trucks,
    IReadOnlyList<TrailerInfo> Trailers,
    IReadOnlyList<TruckModel> Catalog,
    IReadOnlyList<TrailerModel> TrailerCatalog,
    IReadOnlyList<RigOnTheRoad> OnTheRoad,
    long Balance,
    int MonthlyFixed,
    IReadOnlyList<LoanInfo> Loans,
    IReadOnlyList<FinancingOffer> FinancingOffers,
    string PlatePrefix = "");

/// <summary>Eine Förder-/Spendenstufe mit festem Betrag in Cent.</summary>
public sealed record FoerderStufe(int Tier, string Name, string Text, string ColorKey, int Cent, string Price);

/// <summary>Was es gerade an Förderung gibt.</summary>
public sealed record FoerderAngebot(bool Open, IReadOnlyList<FoerderStufe> Tiers, string Provider = "stripe")
{
    /// <summary>
    /// One shared instance for the closed state: Open is false, Tiers is an empty array rather than
    /// null, and Provider keeps its default "stripe".
    /// </summary>
    public static readonly FoerderAngebot Zu = new(false, System.Array.Empty<FoerderStufe>());
}

/// <summary>Ergebnis eines Teilens.</summary>
public sealed record TeilenErgebnis(bool Success, bool Posted, string Message);
