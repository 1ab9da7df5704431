/*
 * Immutable record holding one reading of game telemetry: session state, job details, motion and
 * position, fuel, wear, and delivery, cancellation and fine events. Properties are init-only, so a
 * snapshot is built with an object initializer or copied with a with-expression, and three values
 * are computed from the stored ones on each read.
 */
namespace SyvaVex;

public sealed record TelemetrySnapshot
{
    public bool SdkActive { get; init; }
    public bool Paused { get; init; }
    public ulong Timestamp { get; init; }
    public uint PluginRevision { get; init; }
    public string Game { get; init; } = "ETS2";

    public uint GameTimeMinutes { get; init; }
    public float TimeScale { get; init; }

    public bool OnJob { get; init; }
    public bool JobFinished { get; init; }
    public bool JobCancelled { get; init; }
    public bool JobDelivered { get; init; }
    /// <summary>
    /// Text fields start as empty strings rather than null, so callers can read them without null
    /// checks when a source leaves them unset.
    /// </summary>
    public string Cargo { get; init; } = "";
    public string CitySrc { get; init; } = "";
    public string CityDst { get; init; } = "";
    public string CompanySrc { get; init; } = "";
    public string CompanyDst { get; init; } = "";
    public string JobMarket { get; init; } = "";
    public string Truck { get; init; } = "";

    public float SpeedKmh { get; init; }
    public float SpeedLimitKmh { get; init; }
    /// <summary>
    /// Null here means no cruise-control speed is present, which is distinct from a speed of zero.
    /// </summary>
    public float? CruiseControlSpeedKmh { get; init; }
    /// <summary>
    /// Coordinates default to NaN rather than 0, so a missing position can be told from the origin;
    /// test with double.IsNaN, since NaN never equals itself.
    /// </summary>
    public double WorldX { get; init; } = double.NaN;
    public double WorldY { get; init; } = double.NaN;
    public double WorldZ { get; init; } = double.NaN;
    public int Gear { get; init; }

    public float RouteDistanceKm { get; init; }
    public TimeSpan RouteTime { get; init; }

    public float FuelLiters { get; init; }
    public float FuelCapacityLiters { get; init; }
    public float FuelRangeKm { get; init; }
    public bool EngineEnabled { get; init; }
    public float CargoMassKg { get; init; }
    public uint PlannedDistanceKm { get; init; }

    public float TruckOdometerKm { get; init; }
    public float CargoDamage { get; init; }
    public ulong JobIncome { get; init; }

    public float WearEngine { get; init; }
    public float WearTransmission { get; init; }
    public float WearCabin { get; init; }
    public float WearChassis { get; init; }
    public float WearWheels { get; init; }
    /// <summary>
    /// Sums cabin, chassis and engine wear but not transmission or wheels; wear of 0.1, 0.2 and
    /// 0.05 gives 0.35, with no clamping.
    /// </summary>
    public float BodyDamage => WearCabin + WearChassis + WearEngine;

    public float DeliveredDistanceKm { get; init; }
    public float DeliveredCargoDamage { get; init; }
    public long DeliveredRevenue { get; init; }
    public long CancelledPenalty { get; init; }
    public uint JobFinishedTime { get; init; }

    public bool Fined { get; init; }
    public string FineOffence { get; init; } = "";
    public long FineAmount { get; init; }

    public bool Refueling { get; init; }

    /// <summary>
    /// Parked needs both speed under 1 km/h and the engine off, so every parked snapshot is also
    /// Standing; a truck at 0.5 km/h with the engine running is Standing only.
    /// </summary>
    public bool Parked => SpeedKmh < 1f && !EngineEnabled;
    public bool Standing => SpeedKmh < 1f;
}
