using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;

namespace SyvaVex;

/// <summary>
/// Zeichnet die gefahrene Strecke aus der SDK-Position auf.
///
/// Die Punkte werden in Weltkoordinaten (x/z) abgelegt.
/// </summary>
public sealed class RouteRecorder
{
    // Mindestabstand zwischen zwei abgelegten Punkten.
    private const double PunktAbstandM = 150d;
    // Höchstens so viele Punkte je Auftrag.
    private const int MaxPunkte = 2000;
    // Größter plausibler Betrag einer Weltkoordinate.
    private const double WeltGrenze = 200000d;
    // Größter plausibler Betrag der Höhe.
    private const double HoeheGrenze = 10000d;

    private readonly System.Collections.Generic.List<double[]> _punkte = new();
    private readonly Action<string> _log;
    // Nur einmal melden, dass die Position gelesen wird.
    private bool _gemeldet;
    // Letzte tatsächlich abgelegte Position, als Grundlage des Mindestabstands.
    private double _letzteX;
    private double _letzteZ;

    public RouteRecorder(Action<string>? log = null) => _log = log ?? (_ => { });
    /// <summary>Ob die zuletzt gelesene Position plausibel war.</summary>
    public bool IsCalibrated { get; private set; }
    /// <summary>Zuletzt gelesene Position.</summary>
    public double? AktuelleX { get; private set; }
    public double? AktuelleZ { get; private set; }
    public int Count => _punkte.Count;
    /// <summary>Beginnt eine neue Aufzeichnung.</summary>
    public void Reset()
    {
        _punkte.Clear();
        _letzteX = 0;
        _letzteZ = 0;
    }

    /// <summary>Die bisher aufgezeichneten Punkte.</summary>
    public IReadOnlyList<double[]> Points => _punkte;

    /// <summary>
    /// Liest die Position aus dem <see cref="MemoryMappedViewAccessor"/> und legt einen Punkt ab,
    /// sobald seit dem letzten Punkt <see cref="PunktAbstandM"/> erreicht sind.
    ///
    /// Unplausible Positionen werden nicht aufgezeichnet.
    /// </summary>
    public void Update(MemoryMappedViewAccessor view, TelemetrySnapshot s)
    {
        if (!s.SdkActive) return;
        // x, y and z are three consecutive doubles at fixed offsets in the shared memory; y is the
        // height and is used only in the plausibility check.
        var x = view.ReadDouble(TelemetryOffsets.TruckPositionX);
        var y = view.ReadDouble(TelemetryOffsets.TruckPositionY);
        var z = view.ReadDouble(TelemetryOffsets.TruckPositionZ);
        if (!Plausibel(x, y, z))
        {
            // An implausible reading clears the current position but keeps the recorded points.
            IsCalibrated = false;
            AktuelleX = null;
            AktuelleZ = null;
            return;
        }

        // Beim ersten plausiblen Wert einmal melden.
        if (!IsCalibrated)
        {
            IsCalibrated = true;
            // The log message appears only once per instance, even if the position is lost and
            // found again; Reset does not clear this.
            if (!_gemeldet)
            {
                _gemeldet = true;
                _log(UiText.F("Position gefunden: {0:0} / {1:0}. Die Strecke wird aufgezeichnet.", x, z));
            }
        }
        AktuelleX = x;
        AktuelleZ = z;

        // Once 2000 points are stored, later positions are still exposed as the current position
        // but are no longer recorded.
        if (_punkte.Count >= MaxPunkte) return;
        if (_punkte.Count > 0)
        {
            var dx = x - _letzteX;
            var dz = z - _letzteZ;
            // The distance is measured from the last stored point, not the last reading, so slow
            // driving still adds a point every 150 m.
            if (Math.Sqrt(dx * dx + dz * dz) < PunktAbstandM) return;
        }

        // Stored values are rounded to 0.1, while the unrounded position stays the base for the
        // distance check.
        _punkte.Add(new[] { Math.Round(x, 1), Math.Round(z, 1) });
        _letzteX = x;
        _letzteZ = z;
    }

    /// <summary>
    /// Prüft, ob die gelesene Position plausibel ist.
    /// </summary>
    private static bool Plausibel(double x, double y, double z)
    {
        if (!double.IsFinite(x) || !double.IsFinite(y) || !double.IsFinite(z)) return false;
        if (Math.Abs(x) > WeltGrenze || Math.Abs(z) > WeltGrenze) return false;
        if (Math.Abs(y) > HoeheGrenze) return false;
        // Positionen nahe 0/0 gelten als nicht gelesen.
        return Math.Abs(x) >= 1000 || Math.Abs(z) >= 1000;
    }
}
