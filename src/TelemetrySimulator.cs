/*
 * Fills a shared memory-mapped region with a scripted telemetry sequence so that a reader can be
 * exercised against it. The sequence runs as an idle game, an accepted job, a drive with a fuel
 * stop halfway, delivery, and idle again. The constructor opens one mapping and one view accessor,
 * and every write goes through that view at positions taken from TelemetryOffsets.
 * RunScenarioAsync calls Reset first, then writes batches of fields one step apart. After each
 * batch, Touch bumps a counter in the timestamp field, so a reader can tell that new data arrived.
 */
using System.IO.MemoryMappedFiles;
using System.Text;

namespace SyvaVex;

/// <summary>
/// Schreibt simulierte Telemetrie in eine benannte Dateizuordnung, damit sich das
/// Auslesen ohne laufendes Spiel testen lässt: Auftragsannahme, Fahrt, Tankstopp,
/// Ablieferung.
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public sealed class TelemetrySimulator : IDisposable
{
    public const string DefaultMapName = "Local\\SyvaVexTest";

    /// <summary>
    /// The mapping owns the shared memory and the view is the only accessor used for writes;
    /// Dispose releases the view before the mapping.
    /// </summary>
    private readonly MemoryMappedFile _file;
    private readonly MemoryMappedViewAccessor _view;
    private readonly Action<string> _log;
    /// <summary>
    /// Touch pre-increments this counter, so the first timestamp written is 1.
    /// </summary>
    private ulong _tick;
    /// <summary>
    /// Game clock in minutes; Reset keeps any nonzero value, so the clock carries on across
    /// repeated scenarios.
    /// </summary>
    private uint _spielminuten;

    public TelemetrySimulator(string? mapName = null, Action<string>? log = null)
    {
        _log = log ?? Console.WriteLine;
        // Name and size must match what the reader opens; the view below covers the same 32768
        // bytes, and every offset written here must lie inside them.
        // Without named maps (not Windows) the reader looks for a file of that name instead.
        _file = OperatingSystem.IsWindows()
            ? MemoryMappedFile.CreateOrOpen(mapName ?? DefaultMapName, TelemetryOffsets.MapSize, MemoryMappedFileAccess.ReadWrite)
            : MemoryMappedFile.CreateFromFile(TelemetryReader.MapFile(mapName ?? DefaultMapName),
                FileMode.OpenOrCreate, null, TelemetryOffsets.MapSize, MemoryMappedFileAccess.ReadWrite);
        // The view starts at offset 0 and spans the whole map size, which lets Reset's loop reach
        // every 8-byte slot.
        _view = _file.CreateViewAccessor(0, TelemetryOffsets.MapSize, MemoryMappedFileAccess.ReadWrite);
    }

    /// <summary>
    /// Eckdaten einer simulierten Fahrt.
    /// </summary>
    public sealed record Scenario
    {
        public string Game { get; init; } = "ETS2";
        public string CitySrc { get; init; } = "Duisburg";
        public string CityDst { get; init; } = "Kopenhagen";
        public string CompanySrc { get; init; } = "Euroacres";
        public string CompanyDst { get; init; } = "Nordsped";
        public float StartX { get; init; } = -10664.9f;
        public float StartZ { get; init; } = -5849f;
        public float ZielX { get; init; } = -3500f;
        public float ZielZ { get; init; } = -15400f;
        public string Cargo { get; init; } = "Stahlrohre";
        public string Truck { get; init; } = "Scania R 450";
        public string Market { get; init; } = "Frachtmarkt";
        public float CargoMassKg { get; init; } = 18400;
        public uint PlannedDistanceKm { get; init; } = 720;
        /// <summary>Strecke, die die gefahrene Fahrt ergibt.</summary>
        public float DrivenDistanceKm { get; init; } = 734;
        public float CargoDamage { get; init; } = 0.043f;
        public long Revenue { get; init; } = 15230;
        public float OdometerStartKm { get; init; } = 128_450;
        public float TankCapacityLiters { get; init; } = 700;
        public float SpeedLimitKmh { get; init; } = 90;
        /// <summary>Gefahrene km je echter Stunde; bei 0 dauert die Fahrt 20 Schritte.</summary>
        public float KmJeEchterStunde { get; init; } = 98;
    }

    public async Task RunScenarioAsync(Scenario scenario, double speed = 1.0, CancellationToken ct = default)
    {
        // The real-time length of one step is 200 ms divided by speed, but never under 20 ms:
        // speed 1 gives 200 ms, speed 4 gives 50 ms, and speed 20 would give 10 ms but is raised
        // to 20 ms.
        var step = TimeSpan.FromMilliseconds(Math.Max(20, 200 / speed));
        Reset(scenario);

        _log(UiText.F("[Simulator] Spiel läuft ({0}), kein Auftrag.", scenario.Game));
        await IdleAsync(10, step, ct);                              // 2 s ohne Auftrag

        // --- Auftrag angenommen ---
        WriteString(TelemetryOffsets.CitySrc, scenario.CitySrc);
        WriteString(TelemetryOffsets.CityDst, scenario.CityDst);
        WriteString(TelemetryOffsets.CompanySrc, scenario.CompanySrc);
        WriteString(TelemetryOffsets.CompanyDst, scenario.CompanyDst);
        WriteString(TelemetryOffsets.CargoName, scenario.Cargo);
        // The market name gets a 32-byte field instead of the default string size.
        WriteString(TelemetryOffsets.JobMarket, scenario.Market, 32);
        _view.Write(TelemetryOffsets.CargoMass, scenario.CargoMassKg);
        _view.Write(TelemetryOffsets.PlannedDistanceKm, scenario.PlannedDistanceKm);
        _view.Write(TelemetryOffsets.JobIncome, (ulong)scenario.Revenue);
        // OnJob is set only after all job fields are filled, and the following Touch publishes
        // everything in one update.
        WriteBool(TelemetryOffsets.OnJob, true);
        Touch();
        _log("[Simulator] Auftrag angenommen: " + scenario.CitySrc + " -> " + scenario.CityDst);
        await IdleAsync(10, step, ct);

        // --- Fahrt ---
        var kmJeStunde = scenario.KmJeEchterStunde > 0 ? (float?)scenario.KmJeEchterStunde : null;
        // Ticks = hours × 3600 / step seconds; for 734 km at 98 km/h and 200 ms steps: 734 / 98 ≈
        // 7.49 h ≈ 26963 s, / 0.2 ≈ 134,817 ticks, about 7.5 real hours.
        var driveTicks = kmJeStunde is { } tempo
            ? (int)Math.Ceiling(scenario.DrivenDistanceKm / tempo * 3600 / step.TotalSeconds)
            : 20;
        // At least 20 ticks, even for short distances or very fast tempos.
        driveTicks = Math.Max(20, driveTicks);
        // Share of the capacity added at the fuel stop; the curve goes on from the full tank.
        var nachgetankt = 0f;
        for (var i = 1; i <= driveTicks; i++)
        {
            ct.ThrowIfCancellationRequested();
            // Progress runs from 1/driveTicks up to exactly 1 on the last tick, so the final
            // odometer is start plus driven distance.
            var fortschritt = (double)i / driveTicks;
            var odometer = scenario.OdometerStartKm + scenario.DrivenDistanceKm * i / driveTicks;
            float kmh;
            // The first 10% ramps from 45 to 75 km/h. The last 10% falls from 80 at 0.9 to 10 km/h
            // at 1.0, since 80 − 0.1 × 700 = 10. In between, speed swings between 69 and 87 km/h.
            if (fortschritt < 0.1)          // Anfahrt
                kmh = 45 + (float)fortschritt * 300;
            else if (fortschritt > 0.9)     // Ausfahrt in den Hof
                kmh = Math.Max(0, 80 - (float)(fortschritt - 0.9) * 700);
            else                            // Landstraße mit Wellen
                kmh = 78 + (float)Math.Sin(i * 0.7) * 9;
            var restkm = scenario.DrivenDistanceKm * (1 - (float)fortschritt);

            _view.Write(TelemetryOffsets.TruckOdometer, odometer);
            // Position moves linearly from start to target in X and Z, stored as doubles; Y stays
            // 0.
            _view.Write(TelemetryOffsets.TruckPositionX, (double)(scenario.StartX + (scenario.ZielX - scenario.StartX) * (float)fortschritt));
            _view.Write(TelemetryOffsets.TruckPositionY, 0.0);
            _view.Write(TelemetryOffsets.TruckPositionZ, (double)(scenario.StartZ + (scenario.ZielZ - scenario.StartZ) * (float)fortschritt));
            // Damage grows linearly and reaches the full CargoDamage on the last tick.
            _view.Write(TelemetryOffsets.CargoDamage, scenario.CargoDamage * i / driveTicks);
            // Speed and speed limit are stored in m/s, which is km/h divided by 3.6.
            _view.Write(TelemetryOffsets.Speed, kmh / 3.6f);
            // Below 10 km/h the gear is 0; otherwise it is 4 + km/h / 10, capped at 12. For
            // example, 45 km/h gives gear 8 and 78 km/h gives gear 11.
            var gang = kmh < 10 ? 0 : Math.Min(12, 4 + (int)(kmh / 10));
            _view.Write(TelemetryOffsets.Gear, gang);
            _view.Write(TelemetryOffsets.GearDashboard, gang);
            _view.Write(TelemetryOffsets.SpeedLimit, scenario.SpeedLimitKmh / 3.6f);
            // Remaining route is stored in metres. Remaining time is in seconds at the current
            // speed, and is 0 below 5 km/h to avoid dividing by a near-zero speed.
            _view.Write(TelemetryOffsets.RouteDistance, restkm * 1000);
            _view.Write(TelemetryOffsets.RouteTime, kmh > 5 ? restkm / kmh * 3600 : 0);

            // Tank sinkt gleichmäßig über die Fahrt.
            _view.Write(TelemetryOffsets.Fuel, scenario.TankCapacityLiters * (0.85f - 0.4f * (float)fortschritt + nachgetankt));
            // Range is estimated as 1.8 times the remaining kilometres.
            _view.Write(TelemetryOffsets.FuelRange, restkm * 1.8f);
            _view.Write(TelemetryOffsets.JobIncome, (ulong)scenario.Revenue);
            // Each tick adds 3 game minutes, whatever the step length.
            _spielminuten += 3;
            _view.Write(TelemetryOffsets.GameTimeAbs, _spielminuten);
            Touch();
            await Task.Delay(step, ct);

            // Tankstopp zur Hälfte der Fahrt
            if (i == driveTicks / 2)
                nachgetankt = await TankenAsync(scenario, step, ct) / scenario.TankCapacityLiters;
        }

        // --- Ziel erreicht, Auftrag abgeliefert ---
        _view.Write(TelemetryOffsets.Speed, 0.0f);
        _view.Write(TelemetryOffsets.RouteDistance, 0.0f);
        _view.Write(TelemetryOffsets.RouteTime, 0.0f);
        _log("[Simulator] Ziel erreicht.");
        // The delivery values come before the JobDelivered and JobFinished flags, and OnJob is
        // cleared last, so a single Touch publishes the finished job complete.
        _view.Write(TelemetryOffsets.JobDeliveredDistanceKm, scenario.DrivenDistanceKm);
        _view.Write(TelemetryOffsets.JobDeliveredCargoDamage, scenario.CargoDamage);
        _view.Write(TelemetryOffsets.JobDeliveredRevenue, scenario.Revenue);
        _view.Write(TelemetryOffsets.JobFinishedTime, _spielminuten);
        WriteBool(TelemetryOffsets.JobDelivered, true);
        WriteBool(TelemetryOffsets.JobFinished, true);
        WriteBool(TelemetryOffsets.OnJob, false);
        Touch();
        _log($"[Simulator] Abgeliefert: {scenario.DrivenDistanceKm:0} km, {scenario.Revenue} Verdienst.");

        // These 25 idle ticks keep the timestamp moving while the delivered flags stay set; only
        // the next Reset clears them.
        await IdleAsync(15, step, ct);
        await IdleAsync(10, step, ct);
        _log("[Simulator] Szenario beendet.");
    }

    /// <summary>An der Tankstelle: Spielzeit läuft weiter, der Tank füllt sich. Gibt die getankten Liter zurück.</summary>
    private async Task<float> TankenAsync(Scenario scenario, TimeSpan step, CancellationToken ct)
    {
        // The fill starts at the level the fuel curve has reached.
        var stand = _view.ReadSingle(TelemetryOffsets.Fuel);
        // The tank fills to 98% of capacity in 8 equal steps; from 455 l in a 700 l tank, each
        // step adds 28.875 l, for 231 l in total.
        var ziel = scenario.TankCapacityLiters * 0.98f;
        var schritt = (ziel - stand) / 8;
        // Speed is zeroed for the stop; the drive loop writes a new speed on its next tick.
        _view.Write(TelemetryOffsets.Speed, 0.0f);
        WriteBool(TelemetryOffsets.Refuel, true);
        _log("[Simulator] An der Tankstelle.");
        for (var i = 0; i < 8; i++)
        {
            stand += schritt;
            _view.Write(TelemetryOffsets.Fuel, stand);
            Touch();
            await Task.Delay(step, ct);
        }
        // Clearing the Refuel flag gets its own Touch and delay, so the stop takes 9 steps in all.
        WriteBool(TelemetryOffsets.Refuel, false);
        Touch();
        await Task.Delay(step, ct);
        _log($"[Simulator] Getankt: {schritt * 8:N0} l.");
        return schritt * 8;
    }

    /// <summary>
    /// Setzt die ganze Dateizuordnung auf null und schreibt den Grundzustand:
    /// Spiel läuft, Lkw steht mit angezogener Feststellbremse.
    /// </summary>
    public void Reset(Scenario scenario)
    {
        // Zeroes the map in 8-byte writes, removing every value left by an earlier run.
        for (var offset = 0; offset < TelemetryOffsets.MapSize; offset += 8)
            _view.Write(offset, 0UL);
        WriteBool(TelemetryOffsets.SdkActive, true);
        _view.Write(TelemetryOffsets.PluginRevision, TelemetryOffsets.ExpectedRevision);
        // "ATS" maps to 2, and any other game string maps to 1.
        _view.Write(TelemetryOffsets.Game, scenario.Game == "ATS" ? 2u : 1u);
        _view.Write(TelemetryOffsets.TruckOdometer, scenario.OdometerStartKm);
        _view.Write(TelemetryOffsets.TimeScale, 19f);
        // The first Reset starts the clock at 17790 minutes; later calls keep the running value.
        _spielminuten = _spielminuten == 0 ? 17790u : _spielminuten;
        _view.Write(TelemetryOffsets.GameTimeAbs, _spielminuten);
        _view.Write(TelemetryOffsets.FuelCapacity, scenario.TankCapacityLiters);
        _view.Write(TelemetryOffsets.Fuel, scenario.TankCapacityLiters * 0.85f);
        WriteBool(TelemetryOffsets.EngineEnabled, true);
        // The brand is the first space-separated word, so "Scania R 450" gives "Scania"; without a
        // space, the whole name is used.
        WriteString(TelemetryOffsets.TruckBrand, scenario.Truck.Split(' ')[0]);
        WriteString(TelemetryOffsets.TruckName, scenario.Truck);
        Touch();
    }

    /// <summary>
    /// Each tick writes a new timestamp and then waits one step.
    /// </summary>
    private async Task IdleAsync(int ticks, TimeSpan step, CancellationToken ct)
    {
        for (var i = 0; i < ticks; i++)
        {
            Touch();
            await Task.Delay(step, ct);
        }
    }

    /// <summary>Lebenszeichen.</summary>
    private void Touch() => _view.Write(TelemetryOffsets.Timestamp, ++_tick);

    /// <summary>
    /// Booleans occupy one byte: 1 for true, 0 for false.
    /// </summary>
    private void WriteBool(int offset, bool value) => _view.Write(offset, value ? (byte)1 : (byte)0);

    /// <summary>
    /// Writes the UTF-8 bytes, cut off at size, and zero-fills the rest. "Frachtmarkt" takes 11
    /// bytes plus 21 zeros in a 32-byte field. A value of size bytes or more fills the field with
    /// no zero byte, and the cut can split a multi-byte character.
    /// </summary>
    private void WriteString(int offset, string value, int size = TelemetryOffsets.StringSize)
    {
        var bytes = Encoding.UTF8.GetBytes(value);
        for (var i = 0; i < size; i++)
            _view.Write(offset + i, i < bytes.Length ? bytes[i] : (byte)0);
    }

    public void Dispose()
    {
        // The view is released before the mapping it was created from.
        _view.Dispose();
        _file.Dispose();
    }
}
