namespace SyvaVex;

/// <summary>
/// Die Fahrnote einer Etappe: nicht wie schnell, sondern wie ruhig
/// gefahren wurde. Gezaehlt wird im Takt der Beobachtung.
/// </summary>
public sealed class Fahrweise
{
    // Wie viel der Vorsprung sein darf, bevor gerechnet wird.
    private const float ToleranzKmh = 5f;

    private static readonly TimeSpan MaxTakt = TimeSpan.FromSeconds(2);
    private double _fahrSekunden;
    private double _schnellSekunden;
    private int _harteBremsungen;
    private double _schadenPunkte;
    private double _topSpeed;
    private bool _bremstNoch;
    // Harte Bremsung erst ab deutlichem Starkbremsen, nicht schon
    // bei jeder Verzoegerung.
    private const double HartKmhJeSekunde = 12;
    // Darueber ist es kein Bremsen, sondern ein Sprung der
    // Darstellung (Nachladen, Teleport) - sonst zaehlt jede kurze
    // Ruhe nach einer Messluecke als harte Bremsung.
    private const double UnmoeglichKmhJeSekunde = 45;

    private float _letztesTempo = -1f;
    private float _letzterSchaden = -1f;

    public Fahrnote Note => new()
    {
        FahrSekunden = Math.Round(_fahrSekunden, 1),
        SchnellSekunden = Math.Round(_schnellSekunden, 1),
        HarteBremsungen = _harteBremsungen,
        SchadenPunkte = Math.Round(_schadenPunkte, 2),
        TopSpeedKmh = Math.Round(_topSpeed, 1),
    };

    public void Sehen(TelemetrySnapshot s, TimeSpan takt)
    {
        // A gap over two seconds, a zero or negative tick, or a pause clears the previous speed,
        // so the next reading cannot count as braking across the gap.
        if (s.Paused || takt <= TimeSpan.Zero || takt > MaxTakt)
        {
            _letztesTempo = -1f;
            return;
        }
        var taktSekunden = takt.TotalSeconds;

        // Schaden: nur vorwaerts zaehlen - Reparatur zieht nicht ab.
        if (_letzterSchaden >= 0 && s.BodyDamage > _letzterSchaden)
            _schadenPunkte += (s.BodyDamage - _letzterSchaden) * 100f;
        _letzterSchaden = s.BodyDamage;

        // Damage is tracked before this check, so it also counts while standing.
        if (s.SpeedKmh < 1f)
        {
            // A standstill speed below 1 keeps the braking check off for the next reading, since
            // the check needs a previous speed above 0.
            _letztesTempo = s.SpeedKmh;
            return; // Stand: keine Fahrweise
        }

        _fahrSekunden += taktSekunden;
        // Speeds of 250 and above are ignored as implausible for top speed.
        if (s.SpeedKmh > _topSpeed && s.SpeedKmh < 250f) _topSpeed = s.SpeedKmh;
        // A limit of 0 or less means no limit is known and never counts as speeding.
        if (s.SpeedLimitKmh > 0 && s.SpeedKmh > s.SpeedLimitKmh + ToleranzKmh)
            _schnellSekunden += taktSekunden;

        // Harte Bremsung: Verzoegerung je Sekunde; je Vorgang
        // einmal gezaehlt.
        if (_letztesTempo > 0)
        {
            // Example: 80 to 72 km/h over 0.5 s is 16 km/h per second, counted as hard.
            var verzoegerung = (_letztesTempo - s.SpeedKmh) / taktSekunden;
            if (verzoegerung >= HartKmhJeSekunde && verzoegerung < UnmoeglichKmhJeSekunde)
            {
                if (!_bremstNoch) _harteBremsungen++;
                _bremstNoch = true;
            }
            else if (verzoegerung < 6)
            {
                _bremstNoch = false;
            }
        }

        _letztesTempo = s.SpeedKmh;
    }
}
