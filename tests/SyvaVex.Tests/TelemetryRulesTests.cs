namespace SyvaVex.Tests;

/// <summary>Die Regeln, auf denen die Wächter des Telemetriedienstes ruhen, an gebauten Momentaufnahmen.</summary>
public class TelemetryRulesTests
{
    public TelemetryRulesTests() => UiText.Initialise("de");

    private static readonly TelemetrySnapshot Auftrag = new()
    {
        SdkActive = true, OnJob = true, CitySrc = " Duisburg ", CityDst = "", CompanyDst = "Nordsped", Cargo = "Stahlrohre",
        CargoMassKg = 18400, PlannedDistanceKm = 100, TruckOdometerKm = 5000, FuelLiters = 500, Truck = "Scania R 450",
    };

    // Wie der Dienst: jede Momentaufnahme der Reihe nach, die letzte Antwort zählt.
    private static CompletedJob? Fahren(JobTracker tracker, params TelemetrySnapshot[] schritte)
    {
        CompletedJob? fertig = null;
        foreach (var s in schritte) fertig = tracker.Update(s);
        return fertig;
    }

    [Fact]
    public void JobTracker_StartsAndFinishesADelivery()
    {
        var tracker = new JobTracker(1, abschlussWarten: TimeSpan.Zero);
        Assert.Null(tracker.Update(Auftrag));
        Assert.Equal("Duisburg -> Nordsped", tracker.ActiveRoute);
        var unterwegs = Auftrag with { TruckOdometerKm = 5060, FuelLiters = 470 };
        Assert.Equal(60, tracker.Snapshot(unterwegs)!.DrivenKm);
        // Ein Sprung des Zählers über 1000 km (Lkw-Wechsel) verschiebt den Start; Tanken zählt nicht als Verbrauch.
        var job = Fahren(tracker, unterwegs, Auftrag with { TruckOdometerKm = 8060, FuelLiters = 490 },
            Auftrag with { TruckOdometerKm = 8100, FuelLiters = 480 },
            Auftrag with { OnJob = false, JobDelivered = true, TruckOdometerKm = 8100, FuelLiters = 450, DeliveredRevenue = 9000, DeliveredCargoDamage = 0.012f });
        Assert.NotNull(job);
        Assert.Equal(("Duisburg", "Nordsped", "Stahlrohre", 18400), (job.FromCity, job.ToCity, job.Cargo, job.WeightKg));
        Assert.Equal((100, 9000L, 1.2, 40.0), (job.DistanceKm, job.Revenue, job.DamagePercent, job.FuelLiters));
        Assert.Null(job.Fahrweise);
        Assert.False(tracker.HasActiveJob);

        // Der alte Auftrag hängt noch an: erst nach seinem Verschwinden beginnt ein neuer.
        Assert.Null(tracker.Update(Auftrag with { JobDelivered = true }));
        Assert.False(tracker.HasActiveJob);
        tracker.Update(Auftrag with { OnJob = false });
        tracker.Update(Auftrag);
        Assert.True(tracker.HasActiveJob);
    }

    [Theory]
    // Liefer-Belege: Flanke, Umsatzzähler, gelieferte Strecke; ein Abbruch gewinnt immer.
    [InlineData(true, false, 0, 0f, 60)]
    [InlineData(false, false, 7000, 0f, 60)]
    [InlineData(false, false, 0, 55f, 55)]
    [InlineData(true, true, 7000, 0f, null)]
    [InlineData(false, false, 0, 0f, null)]
    // Eine gemeldete Strecke über der Kappe (3 × geplant + 20) gilt nicht, gemessen wird.
    [InlineData(true, false, 0, 500f, 60)]
    public void JobTracker_EndNeedsADeliveryProof(bool geliefert, bool abgebrochen, long umsatz, float strecke, int? km)
    {
        var tracker = new JobTracker(1, abschlussWarten: TimeSpan.Zero);
        var job = Fahren(tracker, Auftrag, Auftrag with { TruckOdometerKm = 5060 }, Auftrag with
        {
            OnJob = false, TruckOdometerKm = 5060, JobDelivered = geliefert, JobCancelled = abgebrochen,
            DeliveredRevenue = umsatz, DeliveredDistanceKm = strecke,
        });
        Assert.Equal(km, job?.DistanceKm);
    }

    [Fact]
    public void JobTracker_ShortTripsAndOldFlagsAndWaiting()
    {
        // Unter der Mindeststrecke wird nicht gemeldet.
        Assert.Null(Fahren(new JobTracker(100, abschlussWarten: TimeSpan.Zero), Auftrag,
            Auftrag with { TruckOdometerKm = 5060 }, Auftrag with { OnJob = false, JobDelivered = true, TruckOdometerKm = 5060 }));
        // Ein Liefer-Flag, das schon beim Start stand, ist kein Beleg.
        Assert.Null(Fahren(new JobTracker(1, abschlussWarten: TimeSpan.Zero), Auftrag with { JobDelivered = true },
            Auftrag with { JobDelivered = true, TruckOdometerKm = 5060 }, Auftrag with { OnJob = false, JobDelivered = true, TruckOdometerKm = 5060 }));
        // Das Ende gilt erst nach der Wartezeit ohne Auftrag; ohne Stadt und Firma heißt die Stadt "Unbekannt".
        var wartend = new JobTracker(1, abschlussWarten: TimeSpan.FromMinutes(1));
        var ende = Auftrag with { OnJob = false, JobDelivered = true, TruckOdometerKm = 5060 };
        Assert.Null(Fahren(wartend, Auftrag with { CitySrc = "", CompanySrc = "" }, ende, ende));
        Assert.Equal("Unbekannt -> Nordsped", wartend.ActiveRoute);
        // Inaktives SDK ändert nichts.
        Assert.Null(wartend.Update(new TelemetrySnapshot()));
        Assert.True(wartend.HasActiveJob);
    }

    [Fact]
    public void FineTracker_ReportsNewFinesWithAmountOnce()
    {
        var strafen = new FineTracker();
        var strafe = new TelemetrySnapshot { SdkActive = true, Timestamp = 77, Fined = true, FineOffence = " speeding ", FineAmount = 250 };
        var frei = strafe with { Fined = false };
        // Der erste Stand einer Sitzung zählt nie.
        Assert.Null(strafen.Update(strafe));
        Assert.Null(strafen.Update(strafe));
        Assert.Null(strafen.Update(frei));
        var erste = strafen.Update(strafe);
        Assert.Equal(("77-1", "speeding", 250L, "Zu schnell gefahren"), (erste!.ExternalId, erste.Offence, erste.Fine, erste.Label));
        // Ohne aktives SDK bleibt der Stand: dieselbe Strafe kommt danach nicht noch einmal.
        Assert.Null(strafen.Update(frei with { SdkActive = false }));
        Assert.Null(strafen.Update(strafe));
        // Ohne Betrag wird übergangen, auch später nicht nachgemeldet.
        Assert.Null(strafen.Update(frei));
        Assert.Null(strafen.Update(strafe with { FineAmount = 0 }));
        Assert.Null(strafen.Update(strafe));
        strafen.Update(frei);
        Assert.Equal("77-2", strafen.Update(strafe)!.ExternalId);
    }

    [Fact]
    public void CrashTracker_CollectsDamageJumpsIntoOneIncident()
    {
        var jetzt = DateTimeOffset.UnixEpoch;
        var unfaelle = new CrashTracker(uhr: () => jetzt);
        var s = new TelemetrySnapshot { SdkActive = true, Truck = "Scania", WearCabin = 0.1f, SpeedKmh = 80, GameTimeMinutes = 900, Timestamp = 5 };
        TrafficIncident? Nach(double sekunden, TelemetrySnapshot schritt)
        {
            jetzt = DateTimeOffset.UnixEpoch.AddSeconds(sekunden);
            return unfaelle.Update(schritt, -10000, 2000);
        }

        Assert.Null(Nach(0, s));
        Assert.Null(Nach(0.2, s));
        // Zwei kleine Treffer hintereinander ergeben zusammen 0,7 %; gemeldet nach drei Sekunden Ruhe,
        // mit der Tempospitze der zwei Sekunden vor dem ersten Treffer.
        Assert.Null(Nach(0.5, s with { WearCabin = 0.104f, SpeedKmh = 30 }));
        Assert.Null(Nach(1, s with { WearCabin = 0.107f, SpeedKmh = 0 }));
        Assert.Null(Nach(3.5, s with { WearCabin = 0.107f, SpeedKmh = 0 }));
        var unfall = Nach(4.1, s with { WearCabin = 0.107f, SpeedKmh = 0 });
        Assert.Equal(("unfall-5-1", 0.7, 80.0, false, 900u, -10000.0), (unfall!.ExternalId, unfall.DamageJumpPercent,
            unfall.SpeedKmh, unfall.CrashFine, unfall.GameMinutes, unfall.X));
        // In den 20 s danach geht neuer Schaden in die Basis ein, ohne Meldung.
        Assert.Null(Nach(10, s with { WearCabin = 0.2f }));
        Assert.Null(Nach(15, s with { WearCabin = 0.2f }));
        // Unter 0,5 % wird nichts gemeldet; ein Sprung über 50 % ist ein Messfehler, eine Abnahme eine Reparatur.
        Assert.Null(Nach(30, s with { WearCabin = 0.203f }));
        Assert.Null(Nach(34, s with { WearCabin = 0.203f }));
        Assert.Null(Nach(35, s with { WearCabin = 0.9f }));
        Assert.Null(Nach(40, s with { WearCabin = 0.1f }));
        Assert.Null(Nach(45, s with { WearCabin = 0.1f }));
        // Ein vom Spiel gemeldeter Unfall zählt auch ohne Schaden; das Verlassen der Sitzung schließt sofort ab.
        var crash = Nach(50, s with { WearCabin = 0.1f, Fined = true, FineOffence = "Crash " });
        Assert.Null(crash);
        crash = Nach(50.1, new TelemetrySnapshot());
        Assert.Equal((true, 0.0), (crash!.CrashFine, crash.DamageJumpPercent));
        // Ein anderer Lkw bringt seinen Schaden mit, das ist kein Unfall.
        Assert.Null(Nach(80, s));
        Assert.Null(Nach(81, s with { Truck = "Volvo", WearCabin = 0.4f }));
        Assert.Null(Nach(85, s with { Truck = "Volvo", WearCabin = 0.4f }));
    }

    [Fact]
    public void Tankwaechter_SumsOneRefuelling()
    {
        var tankwaechter = new Tankwaechter();
        var s = new TelemetrySnapshot { FuelLiters = 300, FuelCapacityLiters = 400, Truck = "Scania" };
        Assert.Null(tankwaechter.Update(s));
        // Je Schritt zählt ein Zuwachs bis 25 % des Tanks; ein Sprung darüber und die Pause nicht.
        foreach (var liter in new[] { 350f, 430f, 700f, 750f })
            Assert.Null(tankwaechter.Update(s with { Refueling = true, FuelLiters = liter }));
        Assert.Null(tankwaechter.Update(s with { Paused = true, FuelLiters = 900 }));
        var vorgang = tankwaechter.Update(s with { FuelLiters = 750 });
        Assert.Equal((180.0, "Scania"), (vorgang!.Liters, vorgang.Truck));
        Assert.Null(tankwaechter.Update(s with { FuelLiters = 740 }));
        // Unter einem Liter wird verworfen; ein leerer Messwert setzt die Basis neu.
        Assert.Null(tankwaechter.Update(s with { Refueling = true, FuelLiters = 740.5f }));
        Assert.Null(tankwaechter.Update(s with { FuelLiters = 740.5f }));
        Assert.Null(tankwaechter.Update(s with { FuelLiters = 0 }));
        Assert.Null(tankwaechter.Update(s with { Refueling = true, FuelLiters = 760 }));
        Assert.Null(tankwaechter.Update(s with { Refueling = true, FuelLiters = 770 }));
        Assert.Equal(10.0, tankwaechter.Update(s with { FuelLiters = 770 })!.Liters);
    }

    [Fact]
    public void GameModeDetector_ConvoyAfterStandingWithEngineOff()
    {
        var modes = new GameModeDetector();
        var stand = new TelemetrySnapshot { SdkActive = true };
        // Die erste Messung meldet Einzelspieler, weitere gleiche nichts.
        Assert.True(modes.Update(stand with { EngineEnabled = true }));
        Assert.Equal((GameMode.Singleplayer, "Einzelspieler"), (modes.Current, modes.Label));
        for (var i = 1; i < GameModeDetector.KonvoiTicks; i++)
            Assert.False(modes.Update(stand));
        Assert.True(modes.Update(stand));
        Assert.Equal(GameMode.Convoy, modes.Current);
        // Eine Pause setzt zurück; ein inaktives SDK ändert nichts.
        Assert.True(modes.Update(stand with { Paused = true, OnJob = true }));
        Assert.False(modes.Update(new TelemetrySnapshot()));
        Assert.Equal(GameMode.Singleplayer, modes.Current);
        Assert.Equal(["SINGLEPLAYER", "SINGLEPLAYER", "CONVOY", "MULTIPLAYER"],
            Enum.GetValues<GameMode>().Select(GameModeDetector.ToApi));
    }

    [Fact]
    public void Fahrweise_CountsSpeedingHardBrakingAndDamage()
    {
        var fahrweise = new Fahrweise();
        var takt = TimeSpan.FromSeconds(1);
        var s = new TelemetrySnapshot { SpeedKmh = 80, SpeedLimitKmh = 80 };
        fahrweise.Sehen(s, takt);
        // Über Limit + 5 zählt als zu schnell; 260 km/h gelten nicht als Höchsttempo.
        fahrweise.Sehen(s with { SpeedKmh = 90 }, takt);
        fahrweise.Sehen(s with { SpeedKmh = 260 }, takt);
        // Nach einer Messlücke über zwei Sekunden zählt der Schritt nicht.
        fahrweise.Sehen(s with { SpeedKmh = 90 }, TimeSpan.FromSeconds(3));
        // 90 → 70 → 50 in je einer Sekunde ist eine harte Bremsung, keine zweite.
        fahrweise.Sehen(s with { SpeedKmh = 90 }, takt);
        fahrweise.Sehen(s with { SpeedKmh = 70 }, takt);
        fahrweise.Sehen(s with { SpeedKmh = 50 }, takt);
        // Über 45 km/h je Sekunde ist ein Sprung der Darstellung, kein Bremsen.
        fahrweise.Sehen(s with { SpeedKmh = 50 }, takt);
        fahrweise.Sehen(s with { SpeedKmh = 2 }, takt);
        // Schaden zählt nur vorwärts, auch im Stand.
        fahrweise.Sehen(s with { SpeedKmh = 0, WearCabin = 0.02f }, takt);
        fahrweise.Sehen(s with { SpeedKmh = 0, WearCabin = 0.01f }, takt);
        fahrweise.Sehen(s with { SpeedKmh = 0, WearCabin = 0.03f }, takt);
        var note = fahrweise.Note;
        Assert.Equal((8.0, 3.0, 1, 4.0, 90.0), (note.FahrSekunden, note.SchnellSekunden, note.HarteBremsungen, note.SchadenPunkte, note.TopSpeedKmh));
        Assert.False(note.Zaehlt);
    }
}
