namespace SyvaVex;

/// <summary>Eine abgeschlossene Tour im Fahrtenbuch der Firma.</summary>
public sealed record JobInfo(string Id, string Game, string Source, string FromCity, string ToCity, string Cargo,
    int WeightKg, int DistanceKm, double DamagePercent, long Revenue, string? Truck, string DriverName,
    DateTimeOffset FinishedAt, string? FleetTruckPlate, string? FleetTrailerPlate, int? FuelCost, int? StyleScore,
    DateTimeOffset? StartedAt, string? Photo, long? CompanyIncome, long? GameRevenue);

/// <summary>Die Buchungen einer Tour, für Firma und Fahrer.</summary>
public sealed record JobBreakdown(IReadOnlyList<AbrechnungsZeile> CompanyLines, long CompanyIncome, long CompanyCost,
    long CompanyNet, IReadOnlyList<AbrechnungsZeile> DriverLines, long DriverNet)
{
    public static readonly JobBreakdown Empty = new([], 0, 0, 0, [], 0);
}

/// <summary>Die tatsächlich gefahrene Strecke einer Tour (Kartenpunkte x/z) mit ihren Grenzen.</summary>
public sealed record DrivenRoute(IReadOnlyList<double[]> Points, double MinX, double MaxX, double MinZ, double MaxZ,
    int TracedMeters);

/// <summary>Der Schichtbericht der Firma.</summary>
public sealed record Schichtbericht(int Jobs, int DistanceKm, long Revenue, long Wage, double AvgDamage);

/// <summary>Eine Woche im Verlauf der Firma.</summary>
public sealed record VerlaufsWoche(string Label, int Jobs, int DistanceKm, long Revenue);

/// <summary>Live-Karte der Firma: Fahrer und Hallen.</summary>
public sealed record LiveStand(IReadOnlyList<LiveFahrer> Fahrer, int FreshMinutes, IReadOnlyList<LiveHalle> Hallen);

/// <summary>Ein Fahrer auf der Live-Karte.</summary>
public sealed record LiveFahrer(string UserId, string Name, string Accent, string? Truck, string? Trailer,
    int SpeedKmh, bool Parked, bool Refueling, string? City, bool OnJob, string? JobFrom, string? JobTo,
    string? Cargo, double? RouteKm, double? RouteMinutes, DateTimeOffset SeenAt, double? Lat, double? Lon,
    bool Exact, bool HasAvatar, DateTime? AvatarUpdatedAt);

/// <summary>Eine Halle (Niederlassung) auf der Live-Karte.</summary>
public sealed record LiveHalle(string Id, string City, string Country, double Lat, double Lon);

/// <summary>Eine Versicherungspolice.</summary>
public sealed record VersicherungInfo(string Kind, string Name, int Premium, int Cover, string Text, bool Active,
    DateTimeOffset? Since, DateTimeOffset? NextDueAt);

/// <summary>Antwort auf Abschluss oder Kündigung einer Police, mit den Policen danach.</summary>
public sealed record VersicherungAntwort(bool Success, string Message, IReadOnlyList<VersicherungInfo> Policies);
