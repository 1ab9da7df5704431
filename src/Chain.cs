using System.Collections.Generic;

namespace SyvaVex;

/// <summary>
/// Eine zusammengehörende Kette von Etappen, gegebenenfalls einem Fahrer zugewiesen.
/// Route: alle Stopps der Kette hintereinander.
/// </summary>
public sealed record Chain(
    string ChainId,
    int LegCount,
    string FromCity,
    string ToCity,
    IReadOnlyList<string> Stops,
    long Payout,
    int DistanceKm,
    string? DriverName,
    int Done,
    IReadOnlyList<ContractInfo> Legs)
{
    /// <summary>
    /// An empty stop list gives an empty path.
    /// </summary>
    public string Path => string.Join("  →  ", Stops);
    /// <summary>
    /// The singular is used only for exactly one leg; zero legs reads as plural.
    /// </summary>
    public string Summary => $"{LegCount} {(LegCount == 1 ? "Etappe" : "Etappen")} · {DistanceKm} km · {Payout:N0} €";
    public string DriverLabel => DriverName ?? UiText.T("Noch niemandem zugewiesen");
}
