/*
 * Converts a drag on an edge, named by compass letters, into a width change or a size factor.
 */
namespace SyvaVex;

/// <summary>
/// Berechnet aus der Zugbewegung am Rand die neue Breite bzw. Größe.
/// </summary>
public static class Zugkante
{
    public static readonly Zug Nichts = new(0, 1);

    public static Zug Rechnen(string? seite, double dx, double dy, bool istKarte,
        double stufe, double fensterBreite, double fensterHoehe)
    {
        if (string.IsNullOrEmpty(seite)) return Nichts;
        var w = seite.Contains('E') ? dx : seite.Contains('W') ? -dx : 0d;
        var h = seite.Contains('S') ? dy : seite.Contains('N') ? -dy : 0d;
        // Only a pure E or W edge yields a width, which is w divided by stufe with stufe floored
        // at 0.1; dx 20 and stufe 2 give 10.
        if (seite == "E" || seite == "W") return new Zug(w / Math.Max(.1, stufe), 1);
        var anDerBreite = Math.Abs(h) >= Math.Abs(w);
        var tiefe = anDerBreite ? h : w;
        // Otherwise the larger movement axis drives the size, against a window axis of at least
        // 60; an S drag of dy 30 with height 300 gives 1.1.
        var achse = Math.Max(anDerBreite ? fensterHoehe : fensterBreite, 60d);
        return new Zug(0, 1 + tiefe / achse);
    }

    public readonly record struct Zug(double Breite, double Groesse);
}
