namespace SyvaVex;

/// <summary>Ein abgeschlossener Tankvorgang: getankte Liter, Lkw und Zeitpunkt.</summary>
public sealed record Tankvorgang(string ExternalId, double Liters, string Truck, DateTimeOffset At);
