namespace SyvaVex;

/// <summary>La classe metier 'Tankvorgang'.</summary>
public sealed record Tankvorgang(string ExternalId, double Liters, string Truck, DateTimeOffset At);
