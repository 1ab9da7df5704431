using System.Collections.Generic;

namespace SyvaVex;

/// <summary>Der Stand des Fahrers: Spieldatum, Konto, Kreditrahmen, Angebote,
/// Ruhe- und Lenkzeit sowie der Diesel-Preis des Monats.</summary>
/// <param name="Clock">Spieldatum.</param>
/// <param name="Life">Daten zum Leben des Fahrers.</param>
/// <param name="CreditLimit">Kreditrahmen.</param>
/// <param name="Available">Verfügbarer Betrag.</param>
public sealed record LifeInfo(GameClock Clock, DriverLife Life,
                              long Balance, long CreditLimit, long Available,
                              IReadOnlyList<ShopItem> Shop, RestState Rest,
                              DrivingTime Driving, double DieselPrice = 0.0,
                              bool NeedsOff = false, bool LenkzeitOff = false)
{
    /// <summary>Ob ein Diesel-Preis vorliegt.</summary>
    public bool HasDieselPrice => DieselPrice > 0;

    /// <summary>Der Diesel-Preis des Monats als Anzeigetext.</summary>
    public string DieselText => UiText.F("Diesel diesen Monat: {0:0.00} €/l", DieselPrice);
}
