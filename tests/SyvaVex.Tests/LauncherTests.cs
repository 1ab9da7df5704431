/*
 * Exercises the launcher's window-free logic through fixed inputs and exact expected outputs: the
 * start guide's headline priority, per-account design storage, trailer preferences and campaign
 * video choice, interface language switching, number parsing, resize-drag maths, route
 * preparation, report months and deadlines, and the gear display. Shared helpers build a signed-in
 * profile, a detected game and a live service state, so each test varies only the field under
 * check. Tests that touch disk use a fresh temporary directory and delete it. Tests that switch
 * the static interface language restore German afterwards so later assertions see German texts.
 */
namespace SyvaVex.Tests;

/// <summary>Die Launcher-Logik ohne Fenster (L1–L9).</summary>
public class LauncherTests
{
    private static LauncherProfile Angemeldet(bool fracht = false) => new()
    {
        BaseUrl = "https://miralio.test/", UserId = "u1", ProtectedAccessToken = "geschützt", DriverName = "Mira",
        CompanyId = "c1", CompanyName = "Nordlicht", SchrittFracht = fracht,
    };

    private static readonly GameSetupReport Gefunden = new(true, false, [new GameInstallation("ETS2", true)]);

    /// <summary>
    /// Defaults describe a healthy, connected session with plugin revision 12 and nothing queued;
    /// each test overrides only the one field that should change the guide's choice.
    /// </summary>
    private static ServiceState Live(bool backend = true, uint revision = 12, int pending = 0, int rejected = 0, ActiveJobInfo? job = null) => new()
    {
        Running = true, BackendOk = backend, GameConnected = true, GameName = "ETS2", PluginRevision = revision,
        PendingCount = pending, RejectedCount = rejected, ActiveJob = job,
    };

    /// <summary>
    /// Uses a GUID suffix so parallel runs never share a directory; callers must delete it
    /// themselves.
    /// </summary>
    private static string TempDir()
    {
        var dir = Path.Combine(Path.GetTempPath(), "syvavex-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void L1_StartGuide_ReadyDriverIsSentToTheCurrentTrip()
    {
        var state = StartGuide.Evaluate(Angemeldet(), Live(), Gefunden, running: true);

        Assert.Equal("Bereit für deine erste Tour", state.Title);
        Assert.Equal(StartGuideAction.CurrentTrip, state.Action);
        Assert.True(state.Ready);
        Assert.False(state.DeliveryRecorded);
        Assert.Equal("Angemeldet als Mira", state.Steps[0].Detail);
        // An empty profile gets the guide on first visit, while a profile with the cargo step done
        // does not.
        Assert.True(StartGuide.ShowOnFirstVisit(new LauncherProfile()));
        Assert.False(StartGuide.ShowOnFirstVisit(Angemeldet(fracht: true)));
    }

    [Fact]
    public void StartGuide_HeadlineFollowsThePriorityOfItsChecks()
    {
        // An empty profile yields no action, even though the game and service look ready.
        Assert.Equal(StartGuideAction.None, StartGuide.Evaluate(new LauncherProfile(), Live(), Gefunden, true).Action);
        // A user and token without a company yields the company action.
        Assert.Equal(StartGuideAction.Company, StartGuide.Evaluate(new LauncherProfile { UserId = "u1", ProtectedAccessToken = "t" }, Live(), Gefunden, true).Action);
        // Ein abgelehnter Auftrag geht vor einem wartenden; ein wartender ohne Erfassung will die Erfassung.
        Assert.Equal(StartGuideAction.Transfers, StartGuide.Evaluate(Angemeldet(), Live(pending: 1, rejected: 1), Gefunden, true).Action);
        // The final false is the running argument: with no tracking running, a pending transfer
        // asks to start tracking instead.
        Assert.Equal(StartGuideAction.StartTracking, StartGuide.Evaluate(Angemeldet(), Live(pending: 1), Gefunden, false).Action);
        // Eine andere Plugin-Revision im laufenden Spiel: neu prüfen, mit dem Hinweis auf die Version.
        var alt = StartGuide.Evaluate(Angemeldet(), Live(revision: 11), Gefunden, true);
        // Live reports revision 11 here against the default 12, which is what triggers the rescan.
        Assert.Equal(StartGuideAction.Rescan, alt.Action);
        Assert.StartsWith("Im Spiel läuft eine andere Telemetrie-Version", alt.Detail);
        Assert.Equal(StartGuideAction.Settings, StartGuide.Evaluate(Angemeldet(), Live(backend: false), Gefunden, true).Action);
        var job = new ActiveJobInfo("ets2", "Berlin", "Hamburg", "Stahlrohre", 20000, 290, 12, 0, null, null, DateTimeOffset.Now);
        var fahrt = StartGuide.Evaluate(Angemeldet(), Live(job: job), Gefunden, true);
        Assert.Equal("Deine erste Tour läuft", fahrt.Title);
        // Index 5 is the trip step; the expected detail is built from the job's origin and
        // destination.
        Assert.Equal("Berlin → Hamburg · wird erfasst", fahrt.Steps[5].Detail);
        // Once the cargo step is done, a pending transfer leads to the logbook rather than to
        // tracking.
        Assert.Equal(StartGuideAction.Logbook, StartGuide.Evaluate(Angemeldet(fracht: true), Live(pending: 1), Gefunden, true).Action);
    }

    [Fact]
    public void L2_LauncherDesign_IsSavedPerAccountAndRestoredClean()
    {
        var root = TempDir();
        var profile = Angemeldet();
        // The decorations include a path-like id and an empty id; only the plain id is expected to
        // survive the restore.
        profile.LauncherDesign = new AppearanceDesign("rot", "#0a0b0c", [new("stern-1"), new("../geheim"), new("")]);
        profile.LauncherBackgroundFile = "hinter.jpg";
        LauncherDesignStore.Save(profile, root);

        // Dasselbe Konto, die Basisadresse ohne Schrägstrich: dieselbe Ablage.
        var wieder = Angemeldet();
        // A trailing slash must not change the storage key, or the saved design would be lost.
        wieder.BaseUrl = "https://miralio.test";
        LauncherDesignStore.Restore(wieder, root);
        // The restored colours come back in upper-case hex, and the named accent is stored as a
        // hex value.
        Assert.Equal("#FF6B1A", wieder.AkzentHex);
        Assert.Equal("#0A0B0C", wieder.GrundtonHex);
        Assert.Equal("hinter.jpg", wieder.LauncherBackgroundFile);
        Assert.Equal(["stern-1"], wieder.LauncherDesign!.Decorations!.Select(d => d.AssetId));
        // Restoring applies Sanitize, so sanitizing the restored design again must change nothing
        // apart from the decorations being compared.
        Assert.Equal(wieder.LauncherDesign, wieder.LauncherDesign.Sanitize() with { Decorations = wieder.LauncherDesign.Decorations });

        // Ein anderes Konto findet nichts; ohne Benutzer wird nichts gespeichert.
        var fremd = Angemeldet();
        fremd.UserId = "u2";
        LauncherDesignStore.Restore(fremd, root);
        Assert.Null(fremd.LauncherDesign);
        // This profile has no user id, so Save writes nothing and the root still holds only the
        // first account's directory.
        LauncherDesignStore.Save(new LauncherProfile { LauncherDesign = new AppearanceDesign() }, root);
        Assert.Single(Directory.GetDirectories(root));
        Directory.Delete(root, true);
    }

    [Fact]
    public void L3_StartupTrailer_PreferencesAndCampaignVideo()
    {
        var dir = TempDir();
        var file = Path.Combine(dir, "trailer", "startup-trailer.json");
        // A missing file yields the default preferences.
        Assert.Equal(new StartupTrailerPreferences(), StartupTrailerPreferences.Load(file));
        // Save returns true even though the trailer subdirectory does not exist yet, so it must
        // create it.
        Assert.True(new StartupTrailerPreferences(Enabled: false, Muted: true).Save(file));
        Assert.Equal(new StartupTrailerPreferences(false, true), StartupTrailerPreferences.Load(file));
        // Malformed JSON falls back to defaults instead of throwing.
        File.WriteAllText(file, "{kaputt");
        Assert.Equal(new StartupTrailerPreferences(), StartupTrailerPreferences.Load(file));

        var intro = Path.Combine(dir, "Assets", "Intro");
        var imFenster = new DateTimeOffset(2026, 10, 31, 20, 0, 0, TimeSpan.FromHours(1));
        // Inside the campaign window the campaign video is chosen only if its file exists; without
        // it the standard startup video is returned.
        Assert.Equal(Path.Combine(intro, "convoycore-startup.mp4"), HalloweenCampaign.TrailerPath(dir, imFenster));
        Directory.CreateDirectory(intro);
        File.WriteAllText(Path.Combine(intro, "convoycore-halloween-2026.mp4"), "");
        Assert.Equal(Path.Combine(intro, "convoycore-halloween-2026.mp4"), HalloweenCampaign.TrailerPath(dir, imFenster));
        // EndsAt itself is already outside the window, while StartsAt on the next line is inside,
        // so the window includes its start and excludes its end.
        Assert.Equal(Path.Combine(intro, "convoycore-startup.mp4"), HalloweenCampaign.TrailerPath(dir, HalloweenCampaign.EndsAt));
        Assert.True(HalloweenCampaign.IsActive(HalloweenCampaign.StartsAt));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void L4_InterfaceLanguage_SavedPreferenceSwitchesTheTexts()
    {
        var dir = TempDir();
        var file = Path.Combine(dir, "language.txt");
        try
        {
            Assert.Equal("de", UiText.Resolve(null, new System.Globalization.CultureInfo("de-AT")));
            // An unsupported preference with an unsupported culture resolves to English.
            Assert.Equal("en", UiText.Resolve("fr", new System.Globalization.CultureInfo("fr-FR")));
            UiText.SavePreference("en", file);
            Assert.Equal("en", UiText.ReadPreference(file));
            Assert.Throws<ArgumentOutOfRangeException>(() => UiText.SavePreference("fr", file));

            // Initialise changes static state shared by every text helper; the finally block
            // resets it to German.
            UiText.Initialise(UiText.ReadPreference(file));
            Assert.True(UiText.English);
            Assert.Equal("today", UiText.T("heute"));
            Assert.Equal("Steel pipes", UiCargo.Display("Stahlrohre"));
            // Canonical trims the input and maps the English display name back to the German key
            // regardless of case.
            Assert.Equal("Stahlrohre", UiCargo.Canonical(" steel pipes "));
            // Unknown cargo names pass through unchanged.
            Assert.Equal("Unbekannte Fracht", UiCargo.Display("Unbekannte Fracht"));
            Assert.Equal("Köln Local Court", UiSystemText.Court("Amtsgericht Köln"));
            Assert.Equal("Ready", new StartGuideStep("01", "", "", true).Status);
            Assert.Equal("Drive 300 km this week", UiSystemText.Goal("Fahre diese Woche 300 km"));
            Assert.Equal("Connected to the game (ATS, plugin revision 12).", UiText.F("Mit dem Spiel verbunden ({0}, Plugin-Revision {1}).", "ATS", 12));
            // Only the fixed sentence frame is translated; the breakdown name and detail stay as
            // given.
            Assert.Equal("Attention, Reifenpanne. Links vorne. The towing service costs 250 euros.", new BreakdownNotice("TYRE", "Reifenpanne", "Links vorne.", 250, "DO-CC 1").Ansage);
        }
        finally
        {
            UiText.Initialise("de");
            Directory.Delete(dir, true);
        }
        // After the reset, the same lookups return German again.
        Assert.Equal("heute", UiText.T("heute"));
        Assert.Equal("Amtsgericht Köln", UiSystemText.Court("Amtsgericht Köln"));
    }

    [Fact]
    public void L5_NumberInput_AcceptsGroupedThousandsOnly()
    {
        Assert.True(UiNumber.TryWhole("12.500", out var grouped));
        Assert.Equal(12500, grouped);
        // Leading and trailing spaces, a minus sign and a narrow no-break space as the group
        // separator are all accepted.
        Assert.True(UiNumber.TryWhole(" -12\u202F500 ", out var spaced));
        Assert.Equal(-12500, spaced);
        // Groups that are not three digits long, and a decimal comma, are both rejected.
        Assert.False(UiNumber.TryWhole("1.2.3", out _));
        Assert.False(UiNumber.TryWhole("12,5", out _));
        Assert.True(UiNumber.TryInt("2.147.483.647", out var max));
        Assert.Equal(int.MaxValue, max);
        // One above int.MaxValue fails, and the out value is reset to 0.
        Assert.False(UiNumber.TryInt("2147483648", out var over));
        Assert.Equal(0, over);
    }

    [Fact]
    public void L6_Zugkante_DragGrowsWidthOrSize()
    {
        Assert.Equal(new Zugkante.Zug(10, 1), Zugkante.Rechnen("E", 20, 5, false, 2, 800, 600));
        Assert.Equal(new Zugkante.Zug(-200, 1), Zugkante.Rechnen("W", 20, 0, false, 0, 800, 600));
        Assert.Equal(new Zugkante.Zug(0, 1.1), Zugkante.Rechnen("SE", 10, 30, true, 1, 800, 300));
        Assert.Equal(new Zugkante.Zug(0, 1.5), Zugkante.Rechnen("NW", -30, 0, true, 1, 60, 20));
        // A null edge means no drag, so the no-change result is returned.
        Assert.Equal(Zugkante.Nichts, Zugkante.Rechnen(null, 20, 20, false, 1, 800, 600));
    }

    [Fact]
    public void L7_JourneyTrace_PreparesTheRouteAndTheDuration()
    {
        var route = JourneyTrace.Prepare([[1, 2, 9], [1, 2], [3, 4]]);
        // A third coordinate is dropped, so [1,2,9] becomes [1,2]; the identical point that
        // follows is then removed as a repeat.
        Assert.Equal([[1d, 2d], [3d, 4d]], route);

        // A NaN or a coordinate beyond the accepted range discards the whole route, not just that
        // point.
        Assert.Empty(JourneyTrace.Prepare([[1, 2], [double.NaN, 4]]));
        Assert.Empty(JourneyTrace.Prepare([[1, 2], [200001, 4]]));
        // Two identical points collapse to one, which is not enough for a route, so the result is
        // empty.
        Assert.Empty(JourneyTrace.Prepare([[1, 2], [1, 2]]));

        var lang = Enumerable.Range(0, 4000).Select(i => new double[] { i, 0 }).ToList();
        var duenn = JourneyTrace.Prepare(lang);
        // 4000 points are thinned to 2000, keeping the first (x = 0) and the last (x = 3999).
        Assert.Equal(2000, duenn.Count);
        Assert.Equal(0, duenn[0][0]);
        Assert.Equal(3999, duenn[^1][0]);

        var start = new DateTimeOffset(2026, 12, 1, 10, 0, 0, TimeSpan.Zero);
        CompletedJob Job(DateTimeOffset begonnen) => new()
        {
            ExternalId = "j", Game = "ets2", FromCity = "Berlin", ToCity = "Hamburg", Cargo = "Stahlrohre",
            StartedAt = begonnen, FinishedAt = start.AddHours(3),
        };
        Assert.Equal(TimeSpan.FromHours(3), JourneyTrace.Duration(Job(start)));
        // A default start time, or a start after the finish, yields no duration.
        Assert.Null(JourneyTrace.Duration(Job(default)));
        Assert.Null(JourneyTrace.Duration(Job(start.AddHours(4))));
    }

    [Fact]
    public void L8_ReportMonthsAndDeadlines()
    {
        Assert.Equal("März (laufend)", new ReportMonth(3, "März", true).Label);
        Assert.Equal("Mai 2026", new ReportMonth(5, "Mai 2026", false).ToString());
        // An empty label falls back to the month name taken from the number.
        Assert.Equal("Dezember", ReportCalendar.MonthName(12, ""));
        // 5000 - 680 = 4330 minutes, 3.007 days, is shown as 3 days, so days are rounded down.
        Assert.Equal("noch 3 Tage im Spiel", Frist.InWorten(5000, 5000 - 3 * 1440 - 10));
        // 2000 minutes is 1.39 days, shown as 1 day.
        Assert.Equal("noch 1 Tag im Spiel", Frist.InWorten(3000, 1000));
        // Under a day, 100 minutes is shown as 2 hours, not rounded down to 1.
        Assert.Equal("noch 2 Std. im Spiel", Frist.InWorten(100, 0));
        // A current time past the deadline reads as overdue; a null deadline gives an empty text.
        Assert.Equal("überfällig", Frist.InWorten(100, 101));
        Assert.Equal("", Frist.InWorten(null, 0));
        try
        {
            UiText.Initialise("en");
            Assert.Equal("March (current)", new ReportMonth(3, "März", true).Label);
            Assert.Equal("May 2026", ReportCalendar.MonthName(5, "Mai 2026"));
            Assert.Equal("3 days left in game", Frist.InWorten(5000, 5000 - 3 * 1440));
        }
        finally { UiText.Initialise("de"); }

        var berlin = TimeZoneInfo.FindSystemTimeZoneById("Europe/Berlin");
        // Day start is local midnight, so the offset follows daylight saving: +2 in July, +1 in
        // December.
        Assert.Equal(new DateTimeOffset(2026, 7, 1, 0, 0, 0, TimeSpan.FromHours(2)), CalendarTime.DayStart(new DateOnly(2026, 7, 1), berlin));
        Assert.Equal(TimeSpan.FromHours(1), CalendarTime.DayStart(new DateOnly(2026, 12, 1), berlin).Offset);
    }

    [Fact]
    public void L9_Ganganzeige_HoldsAGearThroughBriefNeutral()
    {
        var anzeige = new Ganganzeige();
        var t = DateTimeOffset.UnixEpoch;
        anzeige.Sehen(3, t);
        // A neutral reading 300 ms after gear 3 keeps showing 3 with three bars lit.
        anzeige.Sehen(0, t.AddMilliseconds(300));
        Assert.Equal("3", anzeige.Text);
        Assert.Equal(3, anzeige.Striche.Count(s => s));
        // A second neutral reading, 600 ms after gear 3, switches the display to N.
        anzeige.Sehen(0, t.AddMilliseconds(600));
        Assert.Equal("N", anzeige.Text);
        Assert.True(anzeige.Leerlauf);

        // Gear 14 grows the bar list to 14 entries.
        anzeige.Sehen(14, t);
        Assert.Equal(14, anzeige.Striche.Count);
        // Reverse clears every bar but keeps the grown length.
        anzeige.Sehen(-1, t);
        Assert.Equal("R", anzeige.Text);
        Assert.DoesNotContain(true, anzeige.Striche);
        Assert.Equal(14, anzeige.Striche.Count);
        // Resetting shrinks the bar list back to the usual count.
        anzeige.Zuruecksetzen();
        Assert.Equal(Ganganzeige.Ueblich, anzeige.Striche.Count);
    }
}
