using System;

namespace SyvaVex;

/// <summary>
/// Erkennt aus den zyklischen Telemetrie-Momentaufnahmen den Auftragsstart und das Ende und
/// baut daraus eine abgeschlossene Fahrt.
/// </summary>
public sealed class JobTracker
{
    private readonly int _minDistanceKm;
    private readonly Action<string> _log;
    private ActiveJob? _active;
    private sealed class ActiveJob
    {
        public required string ExternalId { get; init; }
        public required string Game { get; init; }
        public required string FromCity { get; init; }
        public required string ToCity { get; init; }
        public required string Cargo { get; init; }
        public int WeightKg { get; init; }
        public uint PlannedDistanceKm { get; init; }
        public string? Market { get; init; }
        public string? Truck { get; init; }
        public string? FromCompany { get; init; }
        public string? ToCompany { get; init; }
        public float OdometerStartKm { get; set; }
        // Zählerstände der Ablieferungs- und Abbruchbelege zum Start des Auftrags.
        public long DeliveredRevenueBeimStart { get; init; }
        public float DeliveredDistanceBeimStart { get; init; }
        public long CancelledPenaltyBeimStart { get; init; }
        // Ob diese Auftragsfahrt einen Abbruch bzw. eine Lieferung gemeldet hat.
        public bool AbbruchGesehen { get; set; }
        public bool LieferungGesehen { get; set; }
        // Verbrauchter Kraftstoff: Summe der Abnahmen im Tank.
        public float FuelUsedLiters { get; set; }
        // Zeitstempel von finishedTime zum Start, um einen frischen Auftragsabschluss zu erkennen.
        public uint FinishedTimeBeimStart { get; set; }
        // Ob die Fahrt als beendet gilt.
        public bool Ende { get; set; }
        public DateTimeOffset StartedAt { get; init; }
        public float LastFuelLiters { get; set; } = -1f;
        // Wie der Fahrer gefahren ist (Speed-Governor, Tempolimit, Fahrerassistenz).
        public Fahrweise Fahrweise { get; } = new Fahrweise();
        public float LastOdometerKm { get; set; } = -1f;
    }

    // Zeitpunkt der letzten Momentaufnahme während des Auftrags; der erste Takt dient nur als Bezug.
    private DateTimeOffset? _letzterBlick;
    // Wartezeit nach dem Auftragsende, bevor die Fahrt ausgewertet wird.
    private readonly TimeSpan _abschlussWarten;
    // Flanken der Abbruch- und Liefer-Belege; erst ab dem zweiten Takt auswertbar.
    private bool _flagsGesehen;
    // Nach einem Auftragsende erst auf das Verschwinden des Auftrags warten.
    private bool _awaitingJobClear;
    private bool _wasCancelled;
    private bool _wasDelivered;
    // Seit wann kein Auftrag mehr gemeldet wird.
    private DateTimeOffset? _endeSeit;
    // Filter für die vom Spiel verursachten Kilometersprünge in der Fahrerkabine.
    private const float OdometerSprungKm = 1000f;
    public JobTracker(int minDistanceKm = 1, Action<string>? log = null, TimeSpan? abschlussWarten = null)
    {
        _minDistanceKm = minDistanceKm;
        _log = log ?? (_ => { });
        _abschlussWarten = abschlussWarten ?? TimeSpan.FromSeconds(2);
    }
    public bool HasActiveJob => _active is not null;
    public string? ActiveRoute => _active is null ? null : $"{_active.FromCity} -> {_active.ToCity}";

    public ActiveJobInfo? Snapshot(TelemetrySnapshot s)
    {
        if (_active is null) return null;
        var km = (int)Math.Round(Math.Max(0, s.TruckOdometerKm - _active.OdometerStartKm));
        var dmg = Math.Round(s.CargoDamage * 100f, 1);
        return new ActiveJobInfo(_active.Game, _active.FromCity, _active.ToCity, _active.Cargo,
            _active.WeightKg, _active.PlannedDistanceKm, km, dmg, _active.Truck, _active.Market, _active.StartedAt);
    }

    /// <summary>Verarbeitet eine Momentaufnahme. Gibt die abgeschlossene Fahrt zurück, sobald sie vorliegt.</summary>
    public CompletedJob? Update(TelemetrySnapshot s)
    {
        // Snapshots taken while the SDK is inactive are dropped entirely, so flag edges, timers
        // and fuel are not touched by them.
        if (!s.SdkActive) return null;

        // Flanken vor jeder Verarbeitung sichern.
        if (_flagsGesehen && _active is not null)
        {
            // Only a false-to-true edge counts; a flag already set when the job started belongs to
            // an earlier job and is ignored.
            if (s.JobCancelled && !_wasCancelled) _active.AbbruchGesehen = true;
            if (s.JobDelivered && !_wasDelivered) _active.LieferungGesehen = true;
        }
        _wasCancelled = s.JobCancelled;
        _wasDelivered = s.JobDelivered;
        // The first snapshot only primes the previous flag values, so an edge can never be seen on
        // it.
        _flagsGesehen = true;

        // Erst wenn der alte Auftrag verschwunden ist, darf ein neuer beginnen.
        if (_awaitingJobClear && !s.OnJob)
        {
            _awaitingJobClear = false;
            // Clearing the reference time keeps the gap while no job was active out of the
            // driving-style time of the next job.
            _letzterBlick = null;
        }

        // A job starts only when none is tracked and the previous one has disappeared, so an ended
        // job is never picked up again as new.
        if (s.OnJob && _active is null && !_awaitingJobClear)
        {
            _active = new ActiveJob
            {
                ExternalId = Guid.NewGuid().ToString("N"),
                Game = s.Game,
                FromCity = Fallback(s.CitySrc, s.CompanySrc, UiText.T("Unbekannt")),
                ToCity = Fallback(s.CityDst, s.CompanyDst, UiText.T("Unbekannt")),
                Cargo = Fallback(s.Cargo, "", UiText.T("Unbekannte Fracht")),
                WeightKg = (int)Math.Round(Math.Max(0, s.CargoMassKg)),
                PlannedDistanceKm = s.PlannedDistanceKm,
                Market = string.IsNullOrWhiteSpace(s.JobMarket) ? null : s.JobMarket,
                FromCompany = string.IsNullOrWhiteSpace(s.CompanySrc) ? null : s.CompanySrc.Trim(),
                ToCompany = string.IsNullOrWhiteSpace(s.CompanyDst) ? null : s.CompanyDst.Trim(),
                Truck = string.IsNullOrWhiteSpace(s.Truck) ? null : s.Truck,
                OdometerStartKm = s.TruckOdometerKm,
                LastOdometerKm = s.TruckOdometerKm,
                FinishedTimeBeimStart = s.JobFinishedTime,
                DeliveredRevenueBeimStart = s.DeliveredRevenue,
                DeliveredDistanceBeimStart = s.DeliveredDistanceKm,
                CancelledPenaltyBeimStart = s.CancelledPenalty,
                StartedAt = DateTimeOffset.Now
            };
            _log(UiText.F("Auftrag angenommen: {0} -> {1} ({2}, ", _active.FromCity, _active.ToCity, _active.Cargo) +
                UiText.F("{0:0.#} t, geplant {1} km)", _active.WeightKg / 1000.0, _active.PlannedDistanceKm));
            // The start snapshot only sets the baseline; fuel, odometer jumps and end detection
            // begin with the next one.
            return null;
        }

        if (_active is null) return null;

        // Falls der Auftrag ohne laufenden Kilometerzähler angenommen wurde (z. B. kurz nach einem
        // Kartenwechsel), einsetzen, sobald sich der Wert normalisiert hat. ETS2 setzt den Zähler
        // beim Fahrzeugwechsel hoch; großer Sprung gilt als kein reales Straßenfahren.
        if (_active.OdometerStartKm <= 0f && s.TruckOdometerKm > 0f)
        {
            // A start reading of zero or less means no odometer was available; the first positive
            // reading becomes the start so the distance is not counted from zero.
            _active.OdometerStartKm = s.TruckOdometerKm;
            _active.LastOdometerKm = s.TruckOdometerKm;
            _letzterBlick = null;
        }
        if (_active.LastOdometerKm > 0f && s.TruckOdometerKm > 0f)
        {
            var sprung = s.TruckOdometerKm - _active.LastOdometerKm;
            if (Math.Abs(sprung) > OdometerSprungKm)
            {
                // Moving the start by the jump keeps current minus start equal to the distance
                // actually driven. Example: start 5000, last 5100, now 8100 gives a jump of 3000,
                // start 8000, and the driven distance stays 100.
                _active.OdometerStartKm += sprung;
                // A jump also breaks the time reference, so the next interval is not counted as
                // driving.
                _letzterBlick = null;
                _log(UiText.F("Kilometerzähler ist um {0:0} km gesprungen (LKW-Wechsel?) - wird nicht als Fahrt gezählt.", sprung));
            }
        }
        // Zero readings are skipped so that a missing value does not later show up as a jump.
        if (s.TruckOdometerKm > 0f) _active.LastOdometerKm = s.TruckOdometerKm;
        // Fahrzeit der Fahrweise: nur die Zeit zwischen aufeinanderfolgenden Momentaufnahmen zählen.
        var jetzt = DateTimeOffset.Now;
        if (_letzterBlick is { } letzterBlick)
            _active.Fahrweise.Sehen(s, jetzt - letzterBlick);
        _letzterBlick = jetzt;
        // A zero tank reading is treated as missing and leaves the previous level in place.
        if (s.FuelLiters > 0f)
        {
            // Nur eine Abnahme im Tank zählt als Verbrauch; Tanken zählt nicht.
            if (_active.LastFuelLiters > 0f && s.FuelLiters < _active.LastFuelLiters)
                _active.FuelUsedLiters += _active.LastFuelLiters - s.FuelLiters;
            _active.LastFuelLiters = s.FuelLiters;
        }

        if (s.OnJob)
        {
            // Any snapshot still on the job resets the end timer, so short gaps do not end the
            // job.
            _endeSeit = null;
            return null;
        }

        // Das Spiel meldet den Endzustand innerhalb weniger Sekunden; bis dahin wird gewartet.
        _endeSeit ??= DateTimeOffset.Now;
        // With the default two seconds, the job counts as ended only after no job has been
        // reported for two seconds in a row.
        if (DateTimeOffset.Now - _endeSeit < _abschlussWarten) return null;

        _active.Ende = true;

        // Eindeutige Abbruch- und Liefer-Ereignisse gelten über das Fahrtfenster hinaus.
        var abgebrochen = _active.AbbruchGesehen
                          // Strafzähler: ändert sich beim Abbruch.
                          || s.CancelledPenalty != _active.CancelledPenaltyBeimStart;
        // Ein neuer finishedTime-Wert zählt nur zusammen mit Umsatz und Liefer-Beleg.
        var neuesLieferereignis = s.JobFinishedTime != _active.FinishedTimeBeimStart;
        // Any one proof is enough: an edge seen, a changed revenue counter or a changed delivered
        // distance. A new finishedTime counts only together with positive revenue and the
        // delivered flag.
        var geliefert = _active.LieferungGesehen
                        || s.DeliveredRevenue != _active.DeliveredRevenueBeimStart
                        || Math.Abs(s.DeliveredDistanceKm - _active.DeliveredDistanceBeimStart) > 0.01f
                        || (neuesLieferereignis && s.DeliveredRevenue > 0 && s.JobDelivered);
        // A cancellation always wins, even when a delivery proof was also seen.
        var erfolgreicheLieferung = geliefert && !abgebrochen;
        _endeSeit = null;
        // Bis der Auftrag verschwunden ist, wird kein neuer begonnen.
        _awaitingJobClear = true;
        if (!erfolgreicheLieferung)
        {
            _log(UiText.F("Auftrag {0} -> {1} ohne Ablieferung beendet ", _active.FromCity, _active.ToCity)
                 + (abgebrochen ? "(abgebrochen)." : UiText.T("(kein Liefer-Beleg: Spielstand gewechselt oder Auftrag verfallen).")));
            _active = null;
            return null;
        }

        var done = Complete(_active, s);
        _active = null;

        // Jobs shorter than the minimum are dropped after the tracker is reset, so they still
        // count as finished and are never repeated.
        if (done.DistanceKm < _minDistanceKm)
        {
            _log(UiText.F("Fahrt mit {0} km unter der Mindeststrecke - nicht gemeldet.", done.DistanceKm));
            return null;
        }
        _log(UiText.F("Abgeliefert: {0} -> {1} | {2} km | ", done.FromCity, done.ToCity, done.DistanceKm)
             + UiText.F("{0} | Schaden {1:0.0} %", done.Revenue, done.DamagePercent));
        return done;
    }
    private CompletedJob Complete(ActiveJob active, TelemetrySnapshot s)
    {
        // The odometer difference is floored at zero so a reset counter cannot give a negative
        // distance.
        var measuredKm = Math.Max(0f, s.TruckOdometerKm - active.OdometerStartKm);
        // Obergrenze für die vom Spiel gemeldete Distanz: das 3-fache der geplanten oder das
        // 1,5-fache der gemessenen Strecke, plus 20 km.
        var kappe = Math.Max(active.PlannedDistanceKm * 3f, measuredKm * 1.5f) + 20f;
        var km = (s.DeliveredDistanceKm > 0.5f && s.DeliveredDistanceKm <= kappe)
                     ? s.DeliveredDistanceKm
                     : measuredKm;
        // If neither the reported nor the measured distance reaches 0.5 km, the planned distance
        // is used.
        if (km < 0.5f) km = active.PlannedDistanceKm;

        // Delivered damage and revenue are used when present; otherwise the live cargo damage and
        // the job income are used.
        var dmgFrac = s.DeliveredCargoDamage > 0f ? s.DeliveredCargoDamage : s.CargoDamage;
        var revenue = s.DeliveredRevenue > 0 ? s.DeliveredRevenue : (long)s.JobIncome;

        return new CompletedJob
        {
            ExternalId = active.ExternalId,
            Game = active.Game,
            FromCity = active.FromCity,
            ToCity = active.ToCity,
            Cargo = active.Cargo,
            WeightKg = active.WeightKg,
            DistanceKm = (int)Math.Round(km),
            DamagePercent = Math.Clamp(Math.Round(dmgFrac * 100f, 2), 0, 100),
            // Der Umsatz wird nicht unter Null gemeldet.
            Revenue = Math.Max(0L, revenue),
            Market = active.Market,
            Truck = active.Truck,
            FromCompany = active.FromCompany,
            ToCompany = active.ToCompany,
            Note = null,
            FuelLiters = active.FuelUsedLiters > 0.5f ? Math.Round(active.FuelUsedLiters, 1) : null,
            // Nur zählende Fahrnoten werden übernommen.
            Fahrweise = active.Fahrweise.Note is { Zaehlt: true } hinweis ? hinweis : null,
            StartedAt = active.StartedAt,
            FinishedAt = DateTimeOffset.Now
        };
    }
    private static string Fallback(string? first, string? second, string fallback)
    {
        // Blank values are skipped and the chosen value is trimmed; for the city the company name
        // is the second choice.
        if (!string.IsNullOrWhiteSpace(first)) return first.Trim();
        if (!string.IsNullOrWhiteSpace(second)) return second.Trim();
        return fallback;
    }
}
