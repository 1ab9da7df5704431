using System;

namespace SyvaVex;

/// <summary>
/// A speed limit found ahead on the driver's road, a fixed number of
/// meters away along that road.
/// </summary>
public sealed record UpcomingSpeedLimit(int LimitKmh, double DistanceMeters);

/// <summary>
/// One sample of road geometry: a point in in-game coordinates and its
/// distance in meters along the recorded road shape.
/// </summary>
public sealed record SpeedRoadPoint(
    double X, double Y, double Z, double Meters);

/// <summary>
/// A speed limit change the driver witnessed themselves -- one step, from
/// <see cref="FromKmh"/> to <see cref="ToKmh"/> -- together with the game,
/// when it was seen and the road points leading up to it.
/// </summary>
public sealed record LearnedSpeedChange(
    string Game,
    int FromKmh,
    int ToKmh,
    DateTimeOffset ObservedAt,
    SpeedRoadPoint[] Approach);
