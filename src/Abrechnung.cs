/*
 * Immutable records describe a tour settlement: signed line items, completed daily tasks with
 * rewards, and a per-tour result with separate company and driver line lists and net totals.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SyvaVex;

/// <summary>Eine Zeile der Abrechnung. Type ist standardmaessig leer.</summary>
public sealed record AbrechnungsZeile(string Label, long Amount, string Type = "", string? Note = null)
{
    /// <summary>
    /// Zero counts as positive, so an Amount of 0 yields true.
    /// </summary>
    public bool Positiv => Amount >= 0;
}

public sealed record ErledigteAufgabe(string Key, string Text, int Reward);

/// <summary>
/// FirmaNetto and FahrerNetto are passed in alongside their lines, not summed from them here.
/// </summary>
public sealed record TourAbrechnung(string ExternalId, string? JobId, long Revenue, long GameRevenue,
    string? Note, string? Photo,
    IReadOnlyList<AbrechnungsZeile> FirmaZeilen, long FirmaNetto,
    IReadOnlyList<AbrechnungsZeile> FahrerZeilen, long FahrerNetto,
    IReadOnlyList<string> Awards, string? Promotion,
    IReadOnlyList<ErledigteAufgabe> Tagesaufgaben, bool WochenzielErreicht, long Fine);
