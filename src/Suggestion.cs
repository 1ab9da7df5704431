using System.Text.Json;

namespace SyvaVex;

/// <summary>
/// Vorschlaege fuer die Angebotspreise — eine Empfehlung, keine Sperre.
/// </summary>
public sealed record Suggestion(int DistanceKm, int Payout, int Penalty, decimal RatePerKm, string Basis, string Note,
                                int WeightKg = 0, int Hours = 0, string? CargoKind = null)
{
    /// <summary>Woher der Wert kommt, als Wort.</summary>
    public string BasisLabel => Basis switch
    {
        "strecke" => UiText.T("aus dieser Strecke"),
        "schnitt" => UiText.T("aus deinem Schnitt"),
        _ => UiText.T("Startwert"),
    };
}
