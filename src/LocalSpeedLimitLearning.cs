using System.Text.Json;

namespace SyvaVex;

/// <summary>
/// Lernt auf diesem Rechner, wo sich das Tempolimit entlang einer Straße ändert: die zuletzt
/// gefahrene Spur vor einem Wechsel wird als <see cref="LearnedSpeedChange"/> gespeichert. Fährt
/// man dieselbe Straße erneut in derselben Richtung, liefert <see cref="Update"/> das kommende
/// Limit samt Entfernung. Die Datei wird beim Erstellen geladen und in <see cref="FlushAsync"/>
/// geschrieben.
/// </summary>
public sealed class LocalSpeedLimitLearning
{
    // Abstand zwischen zwei Punkten der Spur.
    private const double PunktAbstandM = 20;
    // So viel Strecke vor einem Wechsel wird behalten, und so weit reicht die Vorschau.
    private const double SpurLaengeM = 1000;
    // So nah muss man der gelernten Spur sein, um auf derselben Straße zu gelten.
    private const double TrefferRadiusM = 12;
    // Ein größerer Sprung zwischen zwei Messungen (Fähre, Zug, geladener Spielstand) beginnt eine neue Spur.
    private const double SprungM = 200;

    private readonly string _path;
    private readonly object _gate = new();
    private readonly List<LearnedSpeedChange> _changes = new();
    private readonly List<SpeedRoadPoint> _spur = new();
    // Zuletzt gesehenes Limit über 0; 0 heißt noch keins.
    private int _limit;
    private bool _geaendert;

    public LocalSpeedLimitLearning(string path)
    {
        _path = path;
        // A damaged file starts empty and is overwritten by the next flush that has something new.
        try
        {
            if (File.Exists(path))
                _changes = JsonSerializer.Deserialize<List<LearnedSpeedChange>>(File.ReadAllText(path)) ?? new();
        }
        catch (JsonException) { }
    }

    /// <summary>
    /// Ein Messwert, etwa alle 100 ms. Ohne Spiel, in der Pause oder mit abgeschaltetem Lernen wird
    /// weder gelernt noch etwas vorausgesagt, und die Spur beginnt von vorn. Gelernt werden nur
    /// Wechsel zwischen zwei bekannten Limits (ein Limit von 0 zählt nicht).
    /// </summary>
    public UpcomingSpeedLimit? Update(TelemetrySnapshot? snapshot, bool enabled, DateTimeOffset now)
    {
        lock (_gate)
        {
            if (snapshot is not { SdkActive: true, Paused: false } s || !enabled
                || !double.IsFinite(s.WorldX) || !double.IsFinite(s.WorldY) || !double.IsFinite(s.WorldZ))
            {
                _spur.Clear();
                _limit = 0;
                return null;
            }

            var hier = new SpeedRoadPoint(s.WorldX, s.WorldY, s.WorldZ, 0);
            if (_spur.Count > 0 && Abstand(_spur[^1], hier) > SprungM)
            {
                _spur.Clear();
                _limit = 0;
            }
            if (_spur.Count == 0 || Abstand(_spur[^1], hier) >= PunktAbstandM)
            {
                _spur.Add(hier with { Meters = _spur.Count == 0 ? 0 : _spur[^1].Meters + Abstand(_spur[^1], hier) });
                // The oldest point goes once the rest still covers the whole length.
                while (_spur.Count > 2 && _spur[^1].Meters - _spur[1].Meters >= SpurLaengeM)
                    _spur.RemoveAt(0);
            }

            var limit = (int)Math.Round(s.SpeedLimitKmh);
            if (limit <= 0)
                return null;
            if (_limit > 0 && limit != _limit)
                Lernen(s.Game, _limit, limit, hier, now);
            _limit = limit;
            return Voraus(s.Game, limit, hier);
        }
    }

    /// <summary>Schreibt die gelernten Wechsel, wenn seit dem Laden oder letzten Schreiben etwas dazukam.</summary>
    public async Task FlushAsync()
    {
        string json;
        lock (_gate)
        {
            if (!_geaendert)
                return;
            json = JsonSerializer.Serialize(_changes);
            _geaendert = false;
        }
        if (Path.GetDirectoryName(Path.GetFullPath(_path)) is { } ordner)
            Directory.CreateDirectory(ordner);
        await File.WriteAllTextAsync(_path, json);
    }

    /// <summary>
    /// Die Spur bis zum Wechselpunkt, mit Metern ab ihrem ersten Punkt. Ein früher gelernter
    /// gleicher Wechsel an derselben Stelle wird durch den neuen ersetzt.
    /// </summary>
    private void Lernen(string game, int von, int nach, SpeedRoadPoint hier, DateTimeOffset now)
    {
        var punkte = _spur.ToList();
        if (Abstand(punkte[^1], hier) > 0.5)
            punkte.Add(hier with { Meters = punkte[^1].Meters + Abstand(punkte[^1], hier) });
        if (punkte.Count < 2)
            return;
        var anfang = punkte[0].Meters;
        var approach = punkte.Select(p => p with { Meters = p.Meters - anfang }).ToArray();
        _changes.RemoveAll(c => c.Game == game && c.FromKmh == von && c.ToKmh == nach
                                && Abstand(c.Approach[^1], hier) <= 2 * TrefferRadiusM);
        _changes.Add(new LearnedSpeedChange(game, von, nach, now, approach));
        _geaendert = true;
    }

    /// <summary>
    /// Der nächste gelernte Wechsel vom jetzigen Limit, dessen Spur man gerade in ihrer Richtung
    /// befährt; die Entfernung gilt entlang der Spur bis zum Wechselpunkt.
    /// </summary>
    private UpcomingSpeedLimit? Voraus(string game, int limit, SpeedRoadPoint hier)
    {
        if (_spur.Count < 2)
            return null;
        // The heading is taken over at least one point spacing.
        var von = _spur[^2];
        var (hx, hy, hz) = (hier.X - von.X, hier.Y - von.Y, hier.Z - von.Z);
        UpcomingSpeedLimit? naechster = null;
        foreach (var c in _changes)
        {
            var ende = c.Approach[^1];
            if (c.Game != game || c.FromKmh != limit || Abstand(hier, ende) > ende.Meters + TrefferRadiusM)
                continue;
            for (var i = 0; i + 1 < c.Approach.Length; i++)
            {
                var (a, b) = (c.Approach[i], c.Approach[i + 1]);
                var (dx, dy, dz) = (b.X - a.X, b.Y - a.Y, b.Z - a.Z);
                var laenge2 = dx * dx + dy * dy + dz * dz;
                // Only driving the way the trail was learned counts.
                if (laenge2 <= 0 || dx * hx + dy * hy + dz * hz <= 0)
                    continue;
                var t = Math.Clamp(((hier.X - a.X) * dx + (hier.Y - a.Y) * dy + (hier.Z - a.Z) * dz) / laenge2, 0, 1);
                var lot = new SpeedRoadPoint(a.X + t * dx, a.Y + t * dy, a.Z + t * dz, a.Meters + t * (b.Meters - a.Meters));
                var voraus = ende.Meters - lot.Meters;
                if (voraus > 0 && Abstand(lot, hier) <= TrefferRadiusM && (naechster is null || voraus < naechster.DistanceMeters))
                    naechster = new UpcomingSpeedLimit(c.ToKmh, voraus);
            }
        }
        return naechster;
    }

    private static double Abstand(SpeedRoadPoint a, SpeedRoadPoint b) =>
        Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y) + (a.Z - b.Z) * (a.Z - b.Z));
}
