namespace SyvaVex;

/// <summary>
/// Ein Knall während der Fahrt.
///
/// Enthält bewusst keine Spielernamen.
/// </summary>
public sealed record TrafficIncident
{
    /// <summary>Der Job (trimmed_job.id).</summary>
    public required string ExternalId { get; init; }

    public double SpeedKmh { get; init; }

    /// <summary>Um so viel Prozent ist der Schaden gesprungen.</summary>
    public double DamageJumpPercent { get; init; }

    /// <summary>Für den Unfall wurde ein Bußgeld verhängt.</summary>
    public bool CrashFine { get; init; }

    /// <summary>Spielzeit in Minuten.</summary>
    public uint GameMinutes { get; init; }

    /// <summary>
    /// Weltkoordinate des Knalls.
    ///
    /// <c>null</c>: kein Ort bekannt.
    /// </summary>
    public double? X { get; init; }

    /// <summary><c>null</c>: kein Ort bekannt.</summary>
    public double? Z { get; init; }
}
