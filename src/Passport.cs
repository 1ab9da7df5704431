/*
 * Immutable records that carry a driver's passport data: single finished trips, and a summary of
 * totals, stamps and selected trips built from them.
 */
namespace SyvaVex;

/// <summary>
/// One finished trip, with its route, cargo, distance in kilometres, damage and finish time.
/// </summary>
public sealed record PassportTrip(
    string Id,
    string Game,
    string FromCity,
    string ToCity,
    string Cargo,
    int DistanceKm,
    double DamagePercent,
    DateTimeOffset FinishedAt);

/// <summary>
/// FirstTrip and LongestTrip are nullable, so readers must handle their absence.
/// </summary>
public sealed record PassportInfo(
    string DriverName,
    string Game,
    DateTimeOffset GeneratedAt,
    int TotalTrips,
    long TotalKm,
    int TotalCities,
    int KnownCountries,
    int UnassignedCities,
    IReadOnlyList<PassportStamp> Stamps,
    PassportTrip? FirstTrip,
    PassportTrip? LongestTrip,
    IReadOnlyList<PassportTrip> RecentTrips);
