/*
 * Reads game telemetry in up to three concurrent loops and reports it to a backend. A fast live
 * loop publishes each snapshot into shared state. An optional learning loop computes an upcoming
 * speed limit that the live loop merges into its output. A reporting loop tracks jobs, refuelling,
 * fines, crashes and game clock, queues finished jobs and uploads them. Every state change goes
 * through Update, which swaps an immutable ServiceState under a lock. RunAsync stops all loops as
 * soon as any one of them ends.
 */
using System.Runtime.Versioning;
using System.Net.Http;

namespace SyvaVex;

/// <summary>
/// Der eigentliche Dienst als getrennte Komponente: liest das Spiel, verfolgt Touren und
/// meldet sie ans Backend. Er kennt weder Fenster noch Benutzeroberfläche und lässt sich
/// daher in jedem Hintergrunddienst wieder verwenden.
///
/// Benachrichtigungen laufen grundsätzlich aus dem Hintergrund. Die Oberfläche soll
/// Ereignisse nur anzeigen, nicht erneut verarbeiten.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class TelemetryService
{
    private readonly TelemetryOptions _options;
    /// <summary>
    /// Handed unchanged to the BackendClient created in RunReportingAsync; null is passed through
    /// as is.
    /// </summary>
    private readonly HttpMessageHandler? _backendHandler;
    /// <summary>
    /// Written by the learning loop with Volatile.Write and read by the live loop with
    /// Volatile.Read. It stays null when no learner is configured and is reset to null on shutdown.
    /// </summary>
    private UpcomingSpeedLimit? _speedPreview;
    /// <summary>
    /// Volatile so the State property sees the latest reference without taking the lock; it is only
    /// ever assigned inside Update while holding _stateGate.
    /// </summary>
    private volatile ServiceState _state = new ServiceState();
    /// <summary>
    /// Serialises the read-modify-write of _state, because all three loops call Update
    /// concurrently.
    /// </summary>
    private readonly object _stateGate = new object();

    /// <summary>
    /// Only stores its arguments; no reader, timer or backend connection exists until RunAsync is
    /// called.
    /// </summary>
    public TelemetryService(
        TelemetryOptions options,
        HttpMessageHandler? backendHandler = null)
    {
        _options = options;
        _backendHandler = backendHandler;
    }

    /// <summary>Meldungen für die Anzeige (Protokoll, Dienstüberwachung).</summary>
    public event Action<string>? Log;

    /// <summary>Laufzustand; wird an jedem Lese- und Sendezyklus aktualisiert.</summary>
    public event Action<ServiceState>? StateChanged;

    /// <summary>
    /// Eine fertige Tour wurde direkt nach der Ablieferung erfolgreich eingereicht.
    /// </summary>
    public event Action<CompletedJob>? JobReported;

    /// <summary>
    /// Das Backend hat den Eingang der Tour bestätigt.
    /// </summary>
    public event Action<CompletedJob>? DeliveryConfirmed;

    /// <summary>Abzeichen, die bei der letzten Tour neu freigeschaltet wurden.</summary>
    public event Action<IReadOnlyList<string>>? AwardsEarned;

    /// <summary>
    /// These four events and AwardsEarned are relayed from the BackendClient in RunReportingAsync.
    /// They fire on whatever thread the client raises them.
    /// </summary>
    public event Action<string>? PromotionEarned;
    public event Action<TourAbrechnung>? AbrechnungErhalten;
    public event Action<IncidentNotice>? IncidentFiled;
    public event Action<BreakdownNotice>? BrokeDown;

    /// <summary>
    /// Abfrage des Bildes zur Ablieferung. Vollbild-Aufnahmen gehören in den
    /// plattformspezifischen Prozess; der Kern kennt keine Desktop-Schnittstelle.
    /// </summary>
    public Func<byte[]?>? BildVonDerAblieferung { get; set; }

    /// <summary>Letzter bekannter Zustand, damit auch spät angehängte Oberflächen ihn erhalten.</summary>
    public ServiceState State => _state;

    /// <summary>
    /// Läuft bis das Token ausgelöst wird. Wichtig: der Aufräumteil darf selbst nicht durch
    /// das abgebrochene Token am Warten scheitern, sonst geht die letzte Strecke verloren.
    /// </summary>
    public async Task RunAsync(CancellationToken ct)
    {
        // A linked source lets the service cancel its own workers when one of them ends, while
        // still honouring the caller's token.
        using var lifetime = CancellationTokenSource.CreateLinkedTokenSource(ct);
        // The memory reads are synchronous, so they run on a pool thread. If the token is already
        // cancelled, Task.Run cancels the task without starting it.
        var reader = Task.Run(() => ReadLiveAsync(lifetime.Token), lifetime.Token);
        // Started directly, so its code up to the first await runs on the calling thread.
        var reporter = RunReportingAsync(lifetime.Token);
        var learner = _options.SpeedLimitLearning is not null
            ? Task.Run(() => ReadSpeedLearningAsync(lifetime.Token), lifetime.Token)
            : null;

        Task[] workers = learner is null
            ? [reader, reporter]
            : [reader, reporter, learner];

        try
        {
            // Der parallele Lernpfad darf den Meldelauf nicht anhalten. Fällt einer der
            // gleichzeitigen Leser aus, beendet dies alle anderen kontrolliert.
            await Task.WhenAny(workers);
            // WhenAny does not throw. Once any worker has completed, faulted or been cancelled,
            // the others are cancelled here.
            await lifetime.CancelAsync();
            // WhenAll rethrows a worker's exception. A cancellation exception is swallowed by the
            // filter below, because lifetime is cancelled by then; any other exception propagates
            // after the finally block.
            await Task.WhenAll(workers);
        }
        catch (OperationCanceledException) when (lifetime.IsCancellationRequested)
        {
            // Normales Ende außen angestoßen; wird unten sauber beendet.
        }
        finally
        {
            // Repeated so that the workers are cancelled on every path, including one where an
            // exception skipped the call above.
            await lifetime.CancelAsync();
            if (_options.SpeedLimitLearning is { } learning)
                await learning.FlushAsync();
            // Cleared so that no stale upcoming limit survives into a later run.
            Volatile.Write(ref _speedPreview, null);
            // Clears the connection and live fields, so State and any late subscriber see a
            // stopped service.
            Update(s => s with
            {
                Running = false, GameConnected = false, ActiveRoute = null, Live = null
            });
        }
    }

    /// <summary>
    /// Kurzer, synchroner Lesevorgang des Spielspeichers. Diese Leseseite darf deshalb
    /// niemals auf Sendung, Benutzeraktionen, Meldungen oder langsamen Speicher warten.
    /// </summary>
    private async Task ReadLiveAsync(CancellationToken ct)
    {
        // Each loop opens its own TelemetryReader on the same map name, so the loops never share
        // reader state.
        using var reader = new TelemetryReader(_options.MapName);
        // An 8 ms tick is about 125 reads per second while the game is connected.
        using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(8));
        while (true)
        {
            ct.ThrowIfCancellationRequested();
            var snapshot = reader.Read();
            var next = Volatile.Read(ref _speedPreview);
            // While disconnected and already cleared, the lambda returns the same instance, so
            // Update raises nothing. Any non-null snapshot builds a new state, so StateChanged
            // fires on every tick. The preview read above is merged into Live.
            Update(s => snapshot is null
                ? (s.GameConnected || s.Live is not null
                    ? s with { GameConnected = false, GameName = "", PluginRevision = 0, Live = null }
                    : s)
                : s with
                {
                    GameConnected = true,
                    GameName = snapshot.Game,
                    PluginRevision = snapshot.PluginRevision,
                    Live = LiveTelemetry.From(snapshot) with { UpcomingSpeedLimit = next },
                });
            // Adds 500 ms to the tick while the game is absent, so polling drops to roughly twice
            // a second.
            if (snapshot is null)
                await Task.Delay(500, ct);
            // Cancellation makes WaitForNextTickAsync throw rather than return false, so the loop
            // ends through the exception.
            if (!await timer.WaitForNextTickAsync(ct))
                break;
        }
    }

    /// <summary>
    /// Samples every 100 ms and feeds each read, including a null one, to the learner.
    /// </summary>
    private async Task ReadSpeedLearningAsync(CancellationToken ct)
    {
        using var reader = new TelemetryReader(_options.MapName);
        using var timer = new PeriodicTimer(TimeSpan.FromMilliseconds(100));
        do
        {
            ct.ThrowIfCancellationRequested();
            // The null-forgiving operator relies on RunAsync starting this loop only when
            // SpeedLimitLearning is set. Without an enabled callback, learning counts as disabled.
            var next = _options.SpeedLimitLearning!.Update(
                reader.Read(),
                _options.SpeedLimitLearningEnabled?.Invoke() ?? false,
                DateTimeOffset.UtcNow);
            // Publishes the result, possibly null, for the live loop to pick up on its next tick.
            Volatile.Write(ref _speedPreview, next);
        }
        while (await timer.WaitForNextTickAsync(ct));
    }

    private async Task RunReportingAsync(CancellationToken ct)
    {
        // Disposed when the method returns, which happens once the loop ends or the key is
        // rejected.
        using var client = new BackendClient(
            _options.BaseUrl,
            _options.ApiKey,
            Report,
            _backendHandler);
        // Each lambda reads this service's event at raise time, so subscribers added after start
        // still receive the events.
        client.AwardsEarned += namen => AwardsEarned?.Invoke(namen);
        client.PromotionEarned += rang => PromotionEarned?.Invoke(rang);
        client.AbrechnungErhalten += a => AbrechnungErhalten?.Invoke(a);
        client.IncidentFiled += notiz => IncidentFiled?.Invoke(notiz);
        client.BrokeDown += panne => BrokeDown?.Invoke(panne);
        var queue = new JobQueue(_options.QueueDirectory, Report);
        // Refuel events are queued separately in a subdirectory of the job queue directory.
        var tanken = new TankQueue(Path.Combine(_options.QueueDirectory, "tanken"), Report);
        var tracker = new JobTracker(_options.MinDistanceKm, Report);
        var tankwaechter = new Tankwaechter(Report);
        var strafen = new FineTracker(Report);
        var unfaelle = new CrashTracker(Report);
        var modes = new GameModeDetector(Report);
        var recorder = new RouteRecorder(Report);
        using var reader = new TelemetryReader(_options.MapName);

        // Beim Start prüfen, ob das Backend erreichbar ist, und vor einem Fehler warnen.
        Update(s => s with { Running = true, PendingCount = queue.PendingCount, RejectedCount = queue.RejectedCount });
        // Runs once before the loop; its outcome decides whether reporting continues.
        var check = await client.CheckAsync(ct);
        switch (check.Status)
        {
            // Returning here completes the reporting task. RunAsync's WhenAny then cancels the
            // live and learning loops too, so a rejected key stops the whole service.
            case ConnectivityStatus.InvalidKey:
                Report(UiText.F("Der API-Key wurde abgelehnt: {0}", check.Message));
                Update(s => s with { Running = false, BackendOk = false, BackendMessage = check.Message });
                return;
            // Unlike a rejected key, reporting continues and jobs are kept in the queue for later
            // retries.
            case ConnectivityStatus.Unreachable:
                Report(UiText.F("Backend nicht erreichbar ({0}). Touren werden zwischengespeichert.", check.Message));
                Update(s => s with { BackendOk = false, BackendMessage = check.Message });
                break;
            default:
                // Any status other than the two above is treated as a successful login with a
                // non-null Identity.
                var id = check.Identity!;
                Report(UiText.F("Angemeldet als {0} bei {1} ({2}).", id.Driver, id.Company, id.RoleName));
                Update(s => s with
                {
                    BackendOk = true,
                    BackendMessage = UiText.T("Verbunden"),
                    Identity = $"{id.Driver} - {id.Company}",
                });
                break;
        }

        // Falls noch unzugestellte Fahrten vom letzten Mal liegen, zuerst diese senden.
        if (queue.PendingCount > 0)
        {
            Report(UiText.F("{0} Fahrt(en) werden nachgereicht ...", queue.PendingCount));
            // Confirmed jobs raise DeliveryConfirmed but not JobReported, which is reserved for
            // jobs uploaded right after delivery.
            await queue.FlushAsync(client, ct, job => DeliveryConfirmed?.Invoke(job));
            Update(s => s with { PendingCount = queue.PendingCount, RejectedCount = queue.RejectedCount });
        }
        if (tanken.PendingCount > 0)
        {
            Report(UiText.F("{0} Tankvorgang/-vorgänge werden nachgereicht ...", tanken.PendingCount));
            await tanken.FlushAsync(client, ct);
        }

        // MinValue makes the elapsed-time checks true at once, so the first flush and the first
        // clock sync are not delayed.
        var zuletztNachgereicht = DateTimeOffset.MinValue;
        var zuletztZeitUebertragen = DateTimeOffset.MinValue;
        var zuletztStand = (Ruhe: false, Park: false, Tanken: false);
        // Meldungen laufen nebenher, damit eine hängende Verbindung Touraufzeichnung und
        // Tankerkennung nicht aufhält.
        var nebenbei = new List<Task>();
        // Allows only one clock sync at a time; a new one starts only after the previous task has
        // completed.
        Task? lastClockSync = null;
        var verbunden = false;

        // Drops tasks that finished without faulting. Faulted and still-running tasks stay in the
        // list until the shutdown wait.
        void Nebenher(Task task)
        {
            nebenbei.Add(task);
            nebenbei.RemoveAll(t => t.IsCompleted && !t.IsFaulted);
        }

        try
        {
            while (!ct.IsCancellationRequested)
            {
                var snapshot = reader.Read();
                if (snapshot is null)
                {
                    // Reports only on the change from connected to disconnected, not on every
                    // empty read.
                    if (verbunden)
                    {
                        Report(UiText.T("Verbindung zum Spiel verloren."));
                        Update(s => s with { ActiveRoute = null, ActiveJob = null });
                    }
                    verbunden = false;
                    // Throws on cancellation; the catch below ends the loop.
                    await Task.Delay(1000, ct);
                    continue;
                }

                if (!verbunden)
                {
                    Report(UiText.F("Mit dem Spiel verbunden ({0}, Plugin-Revision {1}).",
                        snapshot.Game, snapshot.PluginRevision));
                    // Checked once per connection, when the game is first seen after a gap.
                    if (snapshot.PluginRevision != TelemetryOffsets.ExpectedRevision)
                        Report(UiText.F("Achtung: Der Client ist auf Revision {0} ", TelemetryOffsets.ExpectedRevision) +
                               UiText.T("ausgelegt - bei abweichender Version können Werte falsch sein."));
                    verbunden = true;
                }

                // Update returns true only when the detected mode changes.
                if (modes.Update(snapshot))
                    // Wechsel wird gemeldet, damit der Menüzustand sichtbar bleibt.
                    Update(s => s with { GameMode = modes.Label });

                // Strecke mitschreiben, damit sie später im Verlauf eingezeichnet werden kann.
                reader.Record(recorder, snapshot);

                // Returns the finished job, or null. It runs before Snapshot, so the active job
                // shown below already reflects this snapshot.
                var finished = tracker.Update(snapshot);

                // Tankvorgänge verfolgen und melden.
                var beendet = tankwaechter.Update(snapshot);
                if (beendet is not null)
                {
                    tanken.Enqueue(beendet);
                    // Awaited inside the loop, unlike fines and incidents, so a slow backend
                    // delays this iteration.
                    await tanken.FlushAsync(client, ct);
                }

                var active = tracker.Snapshot(snapshot);
                Update(s => s with { ActiveRoute = tracker.ActiveRoute, ActiveJob = active });

                if (finished is not null)
                {
                    // A route is attached only with at least two points. The recorder is reset
                    // either way, so the next job starts empty.
                    if (recorder.Count > 1)
                        finished = finished with { Route = recorder.Points.ToList() };
                    recorder.Reset();

                    // Enqueued before any upload, so the job stays in the queue if an upload
                    // fails.
                    queue.Enqueue(finished);
                    // The photo callback runs synchronously on this loop, and the photo is sent
                    // before the job itself.
                    var bild = BildVonDerAblieferung?.Invoke();
                    if (bild is not null)
                        await client.UploadJobPhotoAsync(finished.ExternalId, bild, ct);
                    Update(s => s with { PendingCount = queue.PendingCount });

                    var ergebnis = await client.UploadJobAsync(finished, ct);
                    // Records the outcome of the attempt on the queued entry before the result is
                    // acted on.
                    queue.RecordAttempt(finished.ExternalId, client.LastJobUpload);
                    if (ergebnis == UploadResult.Accepted)
                    {
                        queue.Remove(finished.ExternalId);
                        DeliveryConfirmed?.Invoke(finished);
                        JobReported?.Invoke(finished);
                        Update(s => s with
                        {
                            BackendOk = true,
                            BackendMessage = UiText.T("Verbunden"),
                            PendingCount = queue.PendingCount,
                        });
                    }
                    else if (ergebnis == UploadResult.Rejected)
                    {
                        // Moved out of the pending count into the rejected count.
                        queue.Reject(finished.ExternalId);
                        Update(s => s with { PendingCount = queue.PendingCount, RejectedCount = queue.RejectedCount });
                    }
                    else
                    {
                        // Any other result leaves the job pending for the 60-second flush below.
                        Update(s => s with
                        {
                            BackendOk = false,
                            BackendMessage = UiText.T("Nicht erreichbar"),
                            PendingCount = queue.PendingCount,
                        });
                    }
                }

                // Neue Strafe melden.
                var neueStrafe = strafen.Update(snapshot);
                // Sent in the background through Nebenher, so a hanging request does not stall
                // tracking.
                if (neueStrafe is not null)
                    Nebenher(client.ReportOffenceAsync(neueStrafe, ct));

                // Unfall/Schaden feststellen und melden.
                var schaden = unfaelle.Update(snapshot, recorder.AktuelleX, recorder.AktuelleZ);
                if (schaden is not null)
                    Nebenher(client.ReportIncidentAsync(schaden, ct));

                var stand = (snapshot.Standing, snapshot.Parked, snapshot.Refueling);
                // Resend thresholds are 15 s while standing and 3 s while moving. For example, a
                // truck driving with its last sync 4 s ago triggers a sync. A truck standing for
                // 10 s does not, unless its standing, parked or refuelling flags changed.
                var altersSchwelle = snapshot.Standing ? TimeSpan.FromSeconds(15) : TimeSpan.FromSeconds(3);
                // A zero game time skips syncing entirely.
                if (snapshot.GameTimeMinutes > 0 && (lastClockSync is null || lastClockSync.IsCompleted) &&
                    (stand != zuletztStand || DateTimeOffset.Now - zuletztZeitUebertragen > altersSchwelle))
                {
                    // Stamped when the sync starts, not when it completes.
                    zuletztZeitUebertragen = DateTimeOffset.Now;
                    zuletztStand = stand;
                    lastClockSync = client.SyncClockAsync(snapshot.GameTimeMinutes, snapshot.TimeScale,
                        snapshot.Truck, modes.Current, snapshot.Parked, snapshot.Refueling,
                        snapshot.Standing,
                        recorder.AktuelleX, recorder.AktuelleZ, snapshot.SpeedKmh, ct,
                        onJob: snapshot.OnJob, cityStart: snapshot.CitySrc,
                        cityTarget: snapshot.CityDst, cargoGeladen: snapshot.Cargo,
                        routeKm: snapshot.RouteDistanceKm,
                        routeMinuten: snapshot.RouteTime.TotalMinutes,
                        snapshot: snapshot);
                    Nebenher(lastClockSync);
                }

                // Sendewarteschlange regelmäßig leeren.
                if (queue.PendingCount > 0 &&
                    DateTimeOffset.Now - zuletztNachgereicht > TimeSpan.FromSeconds(60))
                {
                    // Stamped before flushing, so a failed flush is retried after another 60
                    // seconds rather than on every iteration.
                    zuletztNachgereicht = DateTimeOffset.Now;
                    var flushed = await queue.FlushAsync(
                        client,
                        ct,
                        job => DeliveryConfirmed?.Invoke(job));
                    // At least one delivered job counts as proof that the backend is reachable.
                    if (flushed > 0)
                        Update(s => s with { BackendOk = true, BackendMessage = UiText.T("Verbunden") });
                    Update(s => s with { PendingCount = queue.PendingCount, RejectedCount = queue.RejectedCount });
                }

                // Throws on cancellation, which ends the loop through the catch below.
                await Task.Delay(_options.PollIntervalMs, ct);
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            // Offene Meldungen kurz abwarten, aber höchstens fünf Sekunden.
            if (nebenbei.Count > 0)
            {
                try
                {
                    // Uses CancellationToken.None because ct is already cancelled here. Whichever
                    // finishes first, all pending reports or five seconds, ends the wait, and any
                    // exception is swallowed.
                    await Task.WhenAny(
                        Task.WhenAll(nebenbei),
                        Task.Delay(TimeSpan.FromSeconds(5), CancellationToken.None));
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Every component gets this as its logging callback, so all messages end up in Log.
    /// </summary>
    private void Report(string message) => Log?.Invoke(message);

    /// <summary>
    /// The change function receives the current state and returns either a new state or the same
    /// instance to signal no change.
    /// </summary>
    private void Update(Func<ServiceState, ServiceState> change)
    {
        lock (_stateGate)
        {
            var next = change(_state);
            if (ReferenceEquals(next, _state))
                return;
            _state = next;
            // Raised while the lock is held, on the calling loop's thread, so handlers run
            // serialised with other updates and delay them until they return.
            StateChanged?.Invoke(next);
        }
    }
}
