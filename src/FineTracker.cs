namespace SyvaVex;

/// <summary>
/// Erkennt neue Strafzettel: wechselt Fined zwischen zwei
/// Beobachtungen auf wahr, ist genau dieser Spielstand das Ereignis -
/// ExternalId = Zeitstempel + fortlaufender Zaehler. Der erste Stand
/// einer Sitzung wird nie gemeldet: ohne Stand davor laesst sich
/// nicht sagen, ob der Strafzettel neu ist.
/// </summary>
public sealed class FineTracker
{
    private readonly Action<string> _log;
    private bool _wasFined;
    private bool _bereit;
    private ulong _counter;

    public FineTracker(Action<string>? log = null)
    {
        _log = log ?? (_ => { });
    }

    public TrafficOffence? Update(TelemetrySnapshot s)
    {
        // Without an active SDK the last state is kept, so a fine given before the pause is not
        // reported again.
        if (!s.SdkActive) return null;
        var fined = s.Fined;
        if (!_bereit) { _bereit = true; _wasFined = fined; return null; }
        // Only a change from false to true counts; a fine that stays set reports nothing.
        var neuerStrafzettel = fined && !_wasFined;
        _wasFined = fined;
        if (!neuerStrafzettel) return null;
        // The state is already taken over, so a skipped fine is not reported again on the next
        // reading.
        if (s.FineAmount <= 0)
        {
            // Kein belegbarer Betrag: nicht melden.
            _log(UiText.F("  Verstoss ohne Betrag gemeldet ({0}) - übergangen", s.FineOffence));
            return null;
        }
        _counter++;
        var zwischenfall = new TrafficOffence
        {
            ExternalId = $"{s.Timestamp}-{_counter}",
            Offence = s.FineOffence.Trim(),
            Fine = s.FineAmount,
        };
        _log(UiText.F("  {0}: {1} EUR Bussgeld", zwischenfall.Label, zwischenfall.Fine));
        return zwischenfall;
    }
}
