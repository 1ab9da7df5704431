using System.Text.Json;

namespace SyvaVex;

/// <summary>
/// Fertige Ladungsart mit Gewicht und Art.
/// </summary>
public sealed record CargoKind(string Name, int WeightKg, string Kind, string KindName)
{
    public string DisplayName => UiCargo.Display(Name);
    /// <summary><c>7,5 t · Palette</c></summary>
    public string Detail => $"{WeightKg / 1000.0:0.#} t · {UiText.T(KindName)}";
    /// <summary>
    /// Defaults to the display name, not the raw Name.
    /// </summary>
    public override string ToString() => DisplayName;
}

/// <summary>
/// Ein Ort aus dem Ortsverzeichnis.
/// </summary>
public sealed record City(string Name, string Country)
{
    /// <summary>"Aldenbach (Benelux)" — Name mit Land.</summary>
    public string Label => Name + " (" + Country + ")";
    /// <summary>
    /// Only the bare Name, without country; Label adds the country in parentheses.
    /// </summary>
    public override string ToString() => Name;
}
