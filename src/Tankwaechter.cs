using System;

namespace SyvaVex;

/// <summary>
/// Erkennt Tankvorgänge aus dem Telemetriestrom.
/// </summary>
public sealed class Tankwaechter
{
    /// <summary>Vorgänge unter 1 Liter werden verworfen.</summary>
    private const double MindestLiter = 1.0;

    private readonly Action<string> _log;
    private double _summe;
    private bool _zapftGerade;
    private float _letzterStand = -1f;

    public Tankwaechter(Action<string>? log = null) => _log = log ?? (_ => { });

    /// <summary>
    /// Wird mit jedem gültigen Messschritt aufgerufen.
    /// Liefert einen abgeschlossenen Vorgang oder null.
    /// </summary>
    public Tankvorgang? Update(TelemetrySnapshot s)
    {
        if (s.Paused) return null;

        var jetzt = s.FuelLiters;
        // A non-positive level counts as no reading, so the next valid step only sets a new
        // baseline and no delta is formed across the gap.
        if (jetzt <= 0f) { _letzterStand = -1; return null; }

        // The first reading after start or a reset has no predecessor, so it only stores the level
        // and the current refuelling flag.
        if (_letzterStand < 0f)
        {
            _letzterStand = jetzt;
            _zapftGerade = s.Refueling;
            return null;
        }

        var delta = jetzt - _letzterStand;
        _letzterStand = jetzt;

        if (s.Refueling)
        {
            // Gegen Sprünge (z. B. beim Wechsel des Lkw) zählt pro Schritt nur
            // ein Zuwachs bis 25 % des Tanks, mindestens 20 Liter.
            var raster = Math.Max(20.0, s.FuelCapacityLiters * 0.25);
            // Falls and larger rises are ignored, but the baseline still moves on. With a 400 l
            // tank the cap is 100 l; with a 60 l tank it is 20 l.
            if (delta > 0f && delta <= raster) _summe += delta;
            _zapftGerade = true;
            return null;
        }

        // An event ends on the first unpaused step without refuelling after a refuelling step.
        if (!_zapftGerade) return null;

        // Vorgang abgeschlossen: Summe auf Zehntel runden.
        _zapftGerade = false;
        var liter = Math.Round(_summe, 1);
        // The sum is cleared even when the event is dropped for being under 1 l, so small remnants
        // never carry over.
        _summe = 0;
        if (liter < MindestLiter) return null;

        _log(UiText.F("Getankt: {0:N1} l.", liter));
        return new Tankvorgang(Guid.NewGuid().ToString("n"), liter, s.Truck, DateTimeOffset.Now);
    }
}
