/*
 * Two immutable records describe freight jobs: a finished job whose text fields must be set when
 * it is created, and a positional snapshot of a job still in progress. Optional details stay null
 * when unknown.
 */
using System.Text.Json.Serialization;

namespace SyvaVex;

// Ein abgeschlossener Auftrag.
public sealed record CompletedJob
{
    /// <summary>
    /// These five required properties must be set in every object initializer, or creating a
    /// CompletedJob fails to compile.
    /// </summary>
    public required string ExternalId { get; init; }
    public required string Game { get; init; }
    public required string FromCity { get; init; }
    public required string ToCity { get; init; }
    public required string Cargo { get; init; }        // Ladungsart
    public string? FromCompany { get; init; }
    public string? ToCompany { get; init; }
    public int WeightKg { get; init; }
    public int DistanceKm { get; init; }
    public double DamagePercent { get; init; }
    public long Revenue { get; init; }
    public string? Market { get; init; }
    public string? Truck { get; init; }
    public string? Note { get; init; }
    public double? FuelLiters { get; init; }           // verbrauchter Sprit
    public Fahrnote Fahrweise { get; init; }
    public DateTimeOffset StartedAt { get; init; }
    public DateTimeOffset FinishedAt { get; init; }

    /// <summary>
    /// Each entry is a double array whose length the record does not constrain. The whole list may
    /// be null.
    /// </summary>
    public IReadOnlyList<double[]>? Route { get; init; }
}

// Snapshot eines LAUFENDEN Auftrags.
public sealed record ActiveJobInfo(
    string Game,
    string FromCity,
    string ToCity,
    string Cargo,
    int WeightKg,
    uint PlannedDistanceKm,
    int DrivenKm,                                      // bisher gefahren
    double DamagePercent,
    string? Truck,
    string? Market,
    DateTimeOffset StartedAt
);
