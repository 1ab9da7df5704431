using System;

namespace SyvaVex;

/// <summary>Ein erarbeitetes Ehrenzeichen, eine Urkunde oder eine Leistung zwischendrin (Anbote aus
/// awards.py). Ein erarbeitetes Zeichen ist voll da, die Urkunde derselben Reihe blass dahinter.</summary>
public sealed record Auszeichnung(
    string Kind,
    string Name,
    string Hint,
    string Icon,
    bool Earned,
    long Wert = 0,
    long Ziel = 0)
{
    /// <summary>Erarbeitet ganz da, die blasse Urkunde derselben Reihe dahinter.</summary>
    public double Deckkraft => Earned ? 1.0 : 0.35;

    /// <summary>Nur die Leistung auf dem Weg trägt einen Balken, wie im Programm.</summary>
    public bool HasFortschritt => !Earned && Ziel > 0;

    public double Fortschritt => Ziel > 0 ? Math.Clamp((double)Wert / Ziel, 0.0, 1.0) : 0.0;

    public double BarWidth => 120 * Fortschritt;

    public string FortschrittText =>
        Ziel > 0 ? UiText.F("{0:N0} von {1:N0}", Wert, Ziel) : "";
}
