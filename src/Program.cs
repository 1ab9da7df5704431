/*
 * Picks one of two runs from the arguments. The first argument "simulate" runs the simulator until
 * Ctrl+C. Otherwise the telemetry service is built from defaults, with single flags overriding
 * them, and its events are printed until Ctrl+C. The single cancellation token ends either run.
 * The globalization import gives the invariant culture used to parse the number flags.
 */
using System.Globalization;

namespace SyvaVex;

/// <summary>
/// Der Start: ohne Befehl läuft der Telemetriedienst bis Strg+C; mit "simulate" schreibt der
/// Simulator eine Fahrt in das Abbild, das der Dienst liest.
/// </summary>
public static class Program
{
    public static async Task Main(string[] args)
    {
        // The interface language is set before anything else, so every UiText.T and UiText.F call
        // afterwards uses it.
        UiText.Initialise(UiText.ReadPreference());
        // Returns the argument after the named flag, or null if the flag is absent or is the last
        // argument; for ["simulate", "--kmh", "90"], Option("--kmh") is "90".
        string? Option(string name) => Array.IndexOf(args, name) is var i and >= 0 && i + 1 < args.Length ? args[i + 1] : null;
        // Invariant culture makes "1.5" mean one and a half on any system locale; text that does
        // not parse throws FormatException out of Main.
        double Zahl(string name, double standard) => Option(name) is { } text ? double.Parse(text, CultureInfo.InvariantCulture) : standard;

        using var stop = new CancellationTokenSource();
        // Setting e.Cancel keeps the process alive, so Ctrl+C only cancels the token and the
        // awaited run can return normally.
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Cancel(); };

        if (args.FirstOrDefault() == "simulate")
        {
            using var simulator = new TelemetrySimulator(Option("--map"));
            var scenario = new TelemetrySimulator.Scenario();
            // The with-expression copies the default scenario and replaces only the speed, so the
            // default stays when --kmh is missing.
            scenario = scenario with { KmJeEchterStunde = (float)Zahl("--kmh", scenario.KmJeEchterStunde) };
            // Cancellation by Ctrl+C is the expected way the simulation ends, so its exception is
            // swallowed.
            try { await simulator.RunScenarioAsync(scenario, Zahl("--speed", 1), stop.Token); }
            catch (OperationCanceledException) { }
            return;
        }

        var standard = new TelemetryOptions();
        // The queue folder is resolved once because the learned speed-limit file is also kept
        // inside it.
        var queue = Option("--queue") ?? standard.QueueDirectory;
        var service = new TelemetryService(new TelemetryOptions
        {
            BaseUrl = Option("--url") ?? standard.BaseUrl,
            ApiKey = Option("--key") ?? standard.ApiKey,
            MapName = Option("--map") ?? standard.MapName,
            QueueDirectory = queue,
            SpeedLimitLearning = new LocalSpeedLimitLearning(Path.Combine(queue, "tempolimits.json")),
            SpeedLimitLearningEnabled = () => true,
        });
        // Handlers are attached before RunAsync so that events raised during the run reach the
        // console.
        service.Log += Console.WriteLine;
        service.JobReported += job => Console.WriteLine(UiText.F("Tour gemeldet: {0} → {1}, {2} km", job.FromCity, job.ToCity, job.DistanceKm));
        service.DeliveryConfirmed += job => Console.WriteLine(UiText.F("Ablieferung bestätigt: {0} → {1}", job.FromCity, job.ToCity));
        service.AwardsEarned += awards => Console.WriteLine(UiText.F("Neue Abzeichen: {0}", string.Join(", ", awards)));
        service.PromotionEarned += rank => Console.WriteLine(UiText.F("Befördert: {0}", rank));
        service.AbrechnungErhalten += a => Console.WriteLine(UiText.F("Abrechnung: Spedition netto {0} €, Fahrer netto {1} €", a.FirmaNetto, a.FahrerNetto));
        service.IncidentFiled += i => Console.WriteLine(UiText.F("Vorfall angezeigt: {0}, {1} € Forderung", i.SeverityName, i.Claim));
        service.BrokeDown += b => Console.WriteLine(b.Ansage);
        await service.RunAsync(stop.Token);
    }
}
