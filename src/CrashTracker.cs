namespace SyvaVex;

/// <summary>
/// Erkennt Unfaelle an springendem Fahrzeugschaden waehrend der Fahrt
/// und an Strafzettel-Meldungen mit dem Verstoss "crash". Schadens-
/// spruenge werden einige Sekunden lang gesammelt; ohne gemeldeten
/// Unfall bleibt alles unter 0,5 % unter der Schwelle. Den
/// Strafzettel selbst zaehlt <see cref="FineTracker"/>.
/// </summary>
public sealed class CrashTracker
{
    private const float TrefferSchwelle = 0.0005f;       // 0,05 % je Messung
    private const float MeldeSchwelle = 0.005f;          // 0,5 % je Sammlung
    private const float MuellGrenze = 0.5f;              // darueber: Messfehler
    private static readonly TimeSpan Sammeln = TimeSpan.FromSeconds(3);
    private static readonly TimeSpan Ruhe = TimeSpan.FromSeconds(20);
    private static readonly TimeSpan TempoFenster = TimeSpan.FromSeconds(2);

    private readonly Action<string> _log;
    private readonly Func<DateTimeOffset> _uhr;

    private bool _bereit;
    private bool _wasFined;
    private float? _basis;
    private ulong _counter;
    private Offen? _offen;
    private string _truck = "";
    private DateTimeOffset _ruheBis = DateTimeOffset.MinValue;
    private readonly Queue<(DateTimeOffset Zeit, float Tempo)> _tempo = new();

    public CrashTracker(Action<string>? log = null, Func<DateTimeOffset>? uhr = null)
    {
        _log = log ?? (_ => { });
        _uhr = uhr ?? (() => DateTimeOffset.Now);
    }

    public TrafficIncident? Update(
        TelemetrySnapshot s,
        double? x = null,
        double? z = null)
    {
        var now = _uhr();
        if (!s.SdkActive)
        {
            // Leaving the session drops the reference damage and closes any open event at once,
            // without waiting out the collection time.
            _basis = null;
            return Abschliessen(now, erzwingen: true);
        }
        if (s.Paused) return null;

        // Anderes Fahrzeug: Basissschaden neu einlesen.
        if (!string.Equals(_truck, s.Truck, StringComparison.Ordinal))
        {
            _truck = s.Truck;
            _basis = null;
        }

        if (!_bereit)
        {
            // Erster Messpunkt: Lage einlesen, Strafzettel-Stand
            // merken, nichts melden.
            _bereit = true;
            _wasFined = s.Fined;
            _basis = s.BodyDamage;
            return null;
        }

        var neuerStrafzettel = s.Fined && !_wasFined;
        _wasFined = s.Fined;
        // Als Unfall zaehlt nur, was das Spiel ausdruecklich so
        // nennt.
        var gemeldeterUnfall = neuerStrafzettel
            && string.Equals(s.FineOffence.Trim(), "crash", StringComparison.OrdinalIgnoreCase);

        // Tempo-Spitze der letzten zwei Sekunden - die Meldung soll
        // beschreiben, wie das Anprallen aussah, nicht was der Truck
        // in dem Augenblick tat, als der Schaden endlich gemeldet wird.
        _tempo.Enqueue((now, s.SpeedKmh));
        while (_tempo.Count > 0 && now - _tempo.Peek().Zeit > TempoFenster) _tempo.Dequeue();
        var tempo = 0f;
        foreach (var (_, t) in _tempo) tempo = Math.Max(tempo, t);

        var schaden = s.BodyDamage;
        if (_basis is not { } basis)
        {
            // Keine Basis (Fahrzeugwechsel): jetzigen Schaden als
            // Referenz nehmen, ohne Schaden zu melden.
            _basis = schaden;
            return null;
        }
        // Example: base 0.120, now 0.123 gives delta 0.003, above the hit threshold of 0.0005 but
        // below the report threshold of 0.005 unless more hits add to it.
        var delta = schaden - basis;
        // The base moves on every reading, so each delta is the step since the previous reading,
        // not since the event began.
        _basis = schaden;
        // A falling or implausibly large jump also closes any open event, so a repair never adds
        // to a running sum.
        if (delta < 0 || delta > MuellGrenze)
        {
            // Schaden geht zurueck, oder springt um mehr als die
            // Haelfte - Reparatur, Messfehler oder andere Sitzung.
            return Abschliessen(now);
        }

        var treffer = delta >= TrefferSchwelle;
        // This test comes after the base update, so damage during the quiet time is absorbed into
        // the base and never reported later.
        if (now < _ruheBis)
        {
            // Gerade noch ein Ereignis abgeschlossen: weitere
            // Messungen nicht sofort als neues Ereignis zaehlen.
            return null;
        }

        // A reported crash with zero damage still opens an event; Max(0, delta) keeps its sum from
        // going negative.
        if (treffer || gemeldeterUnfall)
        {
            // Ein Aufprall ist nicht ein Augenblick: Schaden und
            // Unfallmeldung kommen oft nacheinander an und werden
            // im selben Sammeln zusammengefasst.
            if (_offen is null)
                _offen = new Offen { Tempo = tempo, GameMinutes = s.GameTimeMinutes, X = x, Z = z, Timestamp = s.Timestamp };
            // Every new hit restarts the three-second collection time, so a chain of hits stays
            // one event.
            _offen.Letzter = now;
            _offen.Summe += Math.Max(0f, delta);
            _offen.Tempo = Math.Max(_offen.Tempo, tempo);
            _offen.Crash |= gemeldeterUnfall;
            return null;
        }

        // Kleinere Aenderung: ein offenes Ereignis nach der
        // Sammelzeit abschliessen.
        return Abschliessen(now);
    }

    private TrafficIncident? Abschliessen(DateTimeOffset jetzt, bool erzwingen = false)
    {
        var offen = _offen;
        if (offen is null) return null;
        // Noch in der Sammelzeit: weiter sammeln.
        if (!erzwingen && jetzt - offen.Letzter < Sammeln) return null;
        _offen = null;
        // The event is cleared even when it is too small, so a small sum never carries into the
        // next event.
        if (!offen.Crash && offen.Summe < MeldeSchwelle) return null;

        // Quiet time starts only when something is actually reported.
        _ruheBis = jetzt + Ruhe;
        _counter++;
        var zwischenfall = new TrafficIncident
        {
            ExternalId = $"unfall-{offen.Timestamp}-{_counter}",
            SpeedKmh = Math.Round(offen.Tempo, 1),
            DamageJumpPercent = Math.Round(offen.Summe * 100f, 2),
            CrashFine = offen.Crash,
            GameMinutes = offen.GameMinutes,
            X = offen.X,
            Z = offen.Z,
        };
        _log(offen.Crash
            ? UiText.F("  Unfall mit Beteiligten: {0:0.0} % Schaden bei {1:0} km/h",
                zwischenfall.DamageJumpPercent, zwischenfall.SpeedKmh)
            : UiText.F("  Aufprall: {0:0.0} % Schaden bei {1:0} km/h",
                zwischenfall.DamageJumpPercent, zwischenfall.SpeedKmh));
        return zwischenfall;
    }

    private sealed class Offen
    {
        public DateTimeOffset Letzter;
        public float Summe;
        public float Tempo;
        public bool Crash;
        public uint GameMinutes;
        public double? X;
        public double? Z;
        public ulong Timestamp;
    }
}
