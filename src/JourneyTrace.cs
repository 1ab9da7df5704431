using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvaVex;

/// <summary>
/// Bereitet eine Streckenspur zum Senden vor. Nicht-Zahlen, Unendlichkeiten und Werte außerhalb
/// des Weltbereichs verwerfen die ganze Spur; der Auftrag hat dann keine Strecke statt einer falschen Linie.
/// </summary>
public static class JourneyTrace
{
    /// <summary>Prüft und bereinigt die Punkte und dünnt sie auf höchstens <see cref="MaxPointsPerJourney"/> aus.</summary>
    public static IReadOnlyList<double[]> Prepare(IReadOnlyList<double[]>? source)
    {
        // A trace needs at least two points to draw a line; anything less gives an empty list.
        if (source is null || source.Count < 2) return Array.Empty<double[]>();

        // Jeder Punkt wird geprüft; Werte jenseits von ±200.000 gelten als Lesefehler.
        var points = new List<double[]>();
        foreach (var point in source)
        {
            if (point == null
                || point.Length < 2
                || !double.IsFinite(point[0]) || !double.IsFinite(point[1])
                || Math.Abs(point[0]) > MaxWorldCoordinate || Math.Abs(point[1]) > MaxWorldCoordinate)
            {
                // One bad point rejects the whole trace rather than just that point.
                return Array.Empty<double[]>();
            }
            // Aufeinanderfolgende identische Stützpunkte werden übersprungen.
            if (points.Count > 0
                && point[0] == points[^1][0]
                && point[1] == points[^1][1])
                continue;

            // The points are copied, so extra elements beyond x/z are dropped and the caller's
            // arrays stay unchanged.
            points.Add(new[] { point[0], point[1] });
        }
        if (points.Count < 2) return Array.Empty<double[]>();
        // Past this point there are more than 2000 points, so the divisor 1999 is never zero.
        // Example: 4000 points, i = 1999 gives index 3999, the last point.
        if (points.Count <= MaxPointsPerJourney) return points;

        // Gleichmäßig ausdünnen; erster und letzter Punkt bleiben erhalten.
        return Enumerable.Range(0, MaxPointsPerJourney)
            .Select(i => points[checked((int)((long)i * (points.Count - 1) / (MaxPointsPerJourney - 1)))])
            .ToArray();
    }

    const int MaxPointsPerJourney = 2000;
    const double MaxWorldCoordinate = 200000;

    public static TimeSpan? Duration(CompletedJob job)
    {
        // A missing start time or an end before the start gives no duration instead of a negative
        // one.
        if (job.StartedAt == default || job.FinishedAt < job.StartedAt) return null;
        return job.FinishedAt - job.StartedAt;
    }

}
