namespace SyvaVex;

/// <summary>
/// The UI's view of the live telemetry: the native snapshot reduced to scalars, plus a timestamp and a
/// computed arrival time and fuel fraction. Records, so value-equal.
/// </summary>
public sealed record LiveTelemetry
{
    public float SpeedKmh { get; init; }
    public float SpeedLimitKmh { get; init; }
    public float? CruiseControlSpeedKmh { get; init; }

    public bool SdkActive { get; init; }

    public bool Paused { get; init; }
    public ulong Timestamp { get; init; }

    public UpcomingSpeedLimit UpcomingSpeedLimit { get; init; }

    public int Gear { get; init; }
    public float RouteDistanceKm { get; init; }
    public TimeSpan RouteTime { get; init; }
    public float FuelLiters { get; init; }
    public float FuelCapacityLiters { get; init; }
    public float FuelRangeKm { get; init; }
    /// <summary>
    /// Percentage with one decimal place, made from the snapshot's fraction: 0.1234 becomes 12.3.
    /// </summary>
    public float CargoDamagePercent { get; init; }
    public long JobIncome { get; init; }
    public bool EngineEnabled { get; init; }
    public bool Refueling { get; init; }
    public bool OnJob { get; init; }

    public string CompanySrc { get; init; } = "";
    public string CompanyDst { get; init; } = "";

    public float CargoMassKg { get; init; }
    public float OdometerKm { get; init; }
    public uint GameTimeMinutes { get; init; }
    public float TimeScale { get; init; }

    /// <summary>
    /// Worst component wear x100, a percentage. The worst of FIVE: engine, transmission, cabin, chassis and
    /// the wheels. Cargo has its own field, above.
    /// </summary>
    public float TruckDamagePercent { get; init; }

    public string Truck { get; init; } = "";

    /// <summary>
    /// Arrival time: right now plus the route time. Null when the route time is not positive. Derived at
    /// the point of use rather than stored, so equality does not depend on the wall clock.
    /// </summary>
    public DateTimeOffset? Eta => RouteTime > TimeSpan.Zero ? DateTimeOffset.Now + RouteTime : null;

    /// <summary>
    /// Share of the tank that is full, from 0 to 1: 30 L of 60 L gives 0.5. A capacity of zero or
    /// less yields 0 instead of dividing, and a reading above capacity is held at 1.
    /// </summary>
    public double FuelFraction => FuelCapacityLiters > 0 ? Math.Clamp(FuelLiters / FuelCapacityLiters, 0, 1) : 0;

    /// <summary>
    /// Copies the snapshot field by field, except the two damage values. Those are multiplied by
    /// 100 and rounded to one decimal, so the snapshot's fractions become percentages here.
    /// Math.Round with default settings sends midpoints to the even digit.
    /// </summary>
    public static LiveTelemetry From(TelemetrySnapshot s) => new()
    {
        SpeedKmh = s.SpeedKmh,
        SpeedLimitKmh = s.SpeedLimitKmh,
        CruiseControlSpeedKmh = s.CruiseControlSpeedKmh,
        SdkActive = s.SdkActive,
        Paused = s.Paused,
        Timestamp = s.Timestamp,
        Gear = s.Gear,
        RouteDistanceKm = s.RouteDistanceKm,
        RouteTime = s.RouteTime,
        FuelLiters = s.FuelLiters,
        FuelCapacityLiters = s.FuelCapacityLiters,
        FuelRangeKm = s.FuelRangeKm,
        CargoDamagePercent = (float)Math.Round(s.CargoDamage * 100, 1),
        JobIncome = (long)s.JobIncome,
        EngineEnabled = s.EngineEnabled,
        Refueling = s.Refueling,
        Truck = s.Truck,
        OnJob = s.OnJob,
        CompanySrc = s.CompanySrc,
        CompanyDst = s.CompanyDst,
        CargoMassKg = s.CargoMassKg,
        OdometerKm = s.TruckOdometerKm,
        TimeScale = s.TimeScale,
        GameTimeMinutes = s.GameTimeMinutes,
        TruckDamagePercent = (float)Math.Round(
            Math.Max(Math.Max(s.WearEngine, s.WearTransmission), Math.Max(s.WearCabin, Math.Max(s.WearChassis, s.WearWheels))) * 100,
            1),
    };
}

/// <summary>
/// The service's state as the UI sees it: what it reports about itself, the game, the connection and the
/// backend, and the telemetry. Records, so value-equal.
/// </summary>
public sealed record ServiceState
{
    public bool Running { get; init; }
    public bool BackendOk { get; init; }
    public string BackendMessage { get; init; } = "";
    public string Identity { get; init; } = "";
    public bool GameConnected { get; init; }
    public string GameName { get; init; } = "";
    public string GameMode { get; init; } = "";

    public uint PluginRevision { get; init; }

    public string ActiveRoute { get; init; } = "";
    public ActiveJobInfo? ActiveJob { get; init; }
    public LiveTelemetry? Live { get; init; }
    public int PendingCount { get; init; }
    public int RejectedCount { get; init; }
}
