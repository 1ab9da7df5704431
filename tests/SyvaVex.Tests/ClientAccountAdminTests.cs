/*
 * Tests ConvoyApiClient against a local HTTP server started fresh for each test. Each test
 * registers answers per method and path with s.Answer, optionally with an HTTP status. It then
 * calls the client and checks both the parsed result and the request the client sent, read back
 * from the server's request log. Together the tests pin down how missing JSON fields become
 * defaults, how error statuses become failure results with the server's or a fixed message, how
 * unreadable bodies become null or empty, and when a rejected token fires TokenRejected.
 */
namespace SyvaVex.Tests;

/// <summary>ConvoyApiClient gegen den Stand-in: Konto, 2FA, Launcher-Daten, Admin, Moderation, Support (C1–C12).</summary>
public class ClientAccountAdminTests
{
    /// <summary>
    /// Many assertions compare German interface texts, so the language is fixed to German; xUnit
    /// builds a new instance for every test, so this runs before each one.
    /// </summary>
    public ClientAccountAdminTests() => UiText.Initialise("de");

    // Der Body der letzten Anfrage mit dieser Methode auf diesen Pfad (Pfad mit führendem "/", wie geloggt).
    private static string? Body(StandIn s, string method, string path) => s.Requests().Last(r => r.Method == method && r.Path == path).Body;

    /// <summary>
    /// Counting requests proves that a call went out exactly once, or that a follow-up request was
    /// not made.
    /// </summary>
    private static int Anzahl(StandIn s, string method, string path) => s.Requests().Count(r => r.Method == method && r.Path == path);

    [Fact]
    public async Task C1_AccountSessionAndEmail()
    {
        // A separate server per test keeps registered answers and the request log from leaking
        // between tests; await using shuts it down at the end.
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        s.Answer("GET", "api/auth/me", """
            {"user":{"id":"u1","displayName":"Mira","username":"mira","email":"m@x.de","isAdmin":true,"isModerator":true,
             "emailVerified":false,"supporter":{"tier":2,"name":"Gold"}},
             "memberships":[{"role":"OWNER","company":{"id":"c1","name":"Nordlicht","tag":"NL"}},{"company":{"id":"c2","name":"Sued"}},{"role":"DRIVER"}]}
            """);
        var konto = await api.GetAccountAsync();
        // The nested supporter object is flattened into the tier 2 and the name "Gold" inside
        // DriverInfo.
        Assert.Equal(new DriverInfo("u1", "Mira", "mira", "m@x.de", true, 2, "Gold", true, EmailVerified: false), konto!.Driver);
        // The membership without a company is dropped, the missing role becomes "DRIVER", and the
        // missing tag stays null.
        Assert.Equal(new[] { new MembershipInfo("c1", "Nordlicht", "NL", "OWNER"), new MembershipInfo("c2", "Sued", null!, "DRIVER") }, konto.Memberships);
        // The admin flag comes from the same /api/auth/me answer as the account.
        Assert.True(await api.BinIchAdminAsync());

        // Unbestätigte E-Mail zählt als bestätigt, wenn der Server die Bestätigung ausdrücklich nicht verlangt.
        s.Answer("GET", "api/auth/me", """{"user":{"id":"u1","emailVerified":false},"verificationRequired":false}""");
        konto = await api.GetAccountAsync();
        Assert.True(konto!.Driver.EmailVerified);
        // This answer has no memberships array, so the list is empty rather than null.
        Assert.Empty(konto.Memberships);
        // A user object without isAdmin yields false.
        Assert.False(await api.BinIchAdminAsync());
        s.Answer("GET", "api/auth/me", "{}");
        // An answer without a user object yields null for the account and null, not false, for the
        // admin check.
        Assert.Null(await api.GetAccountAsync());
        Assert.Null(await api.BinIchAdminAsync());

        s.Answer("PATCH", "api/auth/me", "{}");
        // The display name is trimmed before sending; the body below carries "Mira K" without the
        // outer spaces.
        Assert.True((await api.SetDisplayNameAsync("  Mira K  ")).Success);
        Assert.Equal("""{"displayName":"Mira K"}""", Body(s, "PATCH", "/api/auth/me"));
        s.Answer("POST", "api/auth/email/bestaetigen", "{}");
        // The confirmation code is trimmed the same way.
        Assert.True((await api.EmailBestaetigenAsync(" 123456 ")).Success);
        Assert.Equal("""{"code":"123456"}""", Body(s, "POST", "/api/auth/email/bestaetigen"));
        s.Answer("POST", "api/auth/email/erneut", "{}");
        Assert.True((await api.EmailCodeErneutAsync()).Success);
        // Even a request without fields sends an empty JSON object as its body.
        Assert.Equal("{}", Body(s, "POST", "/api/auth/email/erneut"));

        // Der Widerruf schluckt den Fehlschlag (hier 404), die Anfrage geht trotzdem raus.
        await api.RevokeTokenAsync("t9");
        // No answer is registered for this DELETE, so the server returns 404; the count shows the
        // request was still sent, once.
        Assert.Equal(1, Anzahl(s, "DELETE", "/api/auth/tokens/t9"));

        s.Answer("GET", "api/auth/konto/loeschbar", """{"canDelete":false,"reason":"Du besitzt noch eine Firma."}""");
        // The reason text is passed through unchanged next to the flag.
        Assert.Equal((false, "Du besitzt noch eine Firma."), await api.KontoLoeschbarAsync());
        s.Answer("GET", "api/auth/konto/loeschbar", "kaputt");
        // An unreadable body yields CanDelete false instead of an exception.
        Assert.False((await api.KontoLoeschbarAsync()).CanDelete);
        s.Answer("POST", "api/auth/konto/loeschen", """{"error":{"code":"bad_password","message":"Falsches Passwort."}}""", 403);
        // A 403 that carries its own message reports that message, not the fixed permission text
        // used when the body has none.
        Assert.Equal(ApiResult.Fail("Falsches Passwort."), await api.KontoLoeschenAsync("geheim"));
        // The password is sent as given.
        Assert.Equal("""{"password":"geheim"}""", Body(s, "POST", "/api/auth/konto/loeschen"));
    }

    [Fact]
    public async Task C2_TwoFactorLogin()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        var abgelehnt = 0;
        api.TokenRejected += () => abgelehnt++;
        s.Answer("GET", "api/auth/2fa", """{"enabled":true,"enabledAt":"2024-05-01T08:00:00Z","recoveryLeft":7}""");
        // enabledAt is parsed into a DateTimeOffset, and recoveryLeft is parsed as the count 7.
        Assert.Equal(new ZweiFaktorStand(true, DateTimeOffset.Parse("2024-05-01T08:00:00Z"), 7), await api.GetZweiFaktorAsync());

        s.Answer("POST", "api/auth/2fa/einrichten", """{"secret":"JBSWY3DP","otpauth":"otpauth://totp/x?secret=JBSWY3DP"}""");
        var (antwort, start) = await api.ZweiFaktorEinrichtenAsync(" pw ");
        Assert.True(antwort.Success);
        Assert.Equal(new ZweiFaktorStart("JBSWY3DP", "otpauth://totp/x?secret=JBSWY3DP"), start);
        Assert.Equal("""{"password":" pw "}""", Body(s, "POST", "/api/auth/2fa/einrichten"));

        s.Answer("POST", "api/auth/2fa/aktivieren", """{"ok":true,"recoveryCodes":["a1","b2"]}""");
        var (aktiv, codes) = await api.ZweiFaktorAktivierenAsync(" 123456 ");
        Assert.True(aktiv.Success);
        // The recovery codes come back as a plain string list.
        Assert.Equal(new[] { "a1", "b2" }, codes);
        Assert.Equal("""{"code":"123456"}""", Body(s, "POST", "/api/auth/2fa/aktivieren"));

        s.Answer("POST", "api/auth/2fa/abschalten", "{}");
        Assert.True((await api.ZweiFaktorAbschaltenAsync("pw", " 654321 ")).Success);
        // Disabling sends both the password and the trimmed code in one body.
        Assert.Equal("""{"password":"pw","code":"654321"}""", Body(s, "POST", "/api/auth/2fa/abschalten"));

        // Ein 401 der Einrichtung ist ein falsches Passwort, keine abgelaufene Anmeldung.
        s.Answer("POST", "api/auth/2fa/einrichten", """{"error":{"code":"bad_password","message":"Passwort stimmt nicht."}}""", 401);
        (antwort, start) = await api.ZweiFaktorEinrichtenAsync("falsch");
        // Even though the status is 401, the server's message is reported and no setup data is
        // returned.
        Assert.Equal((false, "Passwort stimmt nicht.", (ZweiFaktorStart?)null), (antwort.Success, antwort.Message, start));
        Assert.Equal(0, abgelehnt);
        // Ein abgelehnter Code ergibt keine Sicherungscodes.
        s.Answer("POST", "api/auth/2fa/aktivieren", """{"error":{"code":"bad_code","message":"Code falsch."}}""", 400);
        (aktiv, codes) = await api.ZweiFaktorAktivierenAsync("000000");
        Assert.Equal("Code falsch.", aktiv.Message);
        // A rejected activation gives an empty code list, never null.
        Assert.Empty(codes);
        s.Answer("GET", "api/auth/2fa", "{}", 404);
        // A 404 on the status query yields null.
        Assert.Null(await api.GetZweiFaktorAsync());
    }

    [Fact]
    public async Task C3_LauncherMetadata()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        s.Answer("GET", "api/meta/launcher", """{"version":"2.4.1","discordAppId":"  ","maintenance":{"at":"2024-06-01T22:00:00+02:00","text":"Umbau","active":true}}""");
        s.Answer("GET", "api/meta/spotify", """{"clientId":"sp1"}""");
        Assert.Equal("2.4.1", await api.GetLauncherVersionAsync());
        Assert.Null(await api.GetDiscordAppIdAsync());
        // The +02:00 offset from the answer is kept in the parsed time.
        Assert.Equal(new WartungInfo(new DateTimeOffset(2024, 6, 1, 22, 0, 0, TimeSpan.FromHours(2)), "Umbau", true), await api.GetWartungAsync());
        Assert.Equal("sp1", await api.GetSpotifyClientIdAsync());

        // Eine unlesbare Zeit bleibt leer, Text und Schalter kommen trotzdem an; ohne Wartung kein Eintrag.
        s.Answer("GET", "api/meta/launcher", """{"discordAppId":"123","maintenance":{"at":"bald","text":"Umbau"}}""");
        // The time "bald" is unreadable and becomes null, and the missing active flag becomes
        // false.
        Assert.Equal(new WartungInfo(null, "Umbau", false), await api.GetWartungAsync());
        Assert.Equal("123", await api.GetDiscordAppIdAsync());
        s.Answer("GET", "api/meta/launcher", """{"version":"2.4.1"}""");
        // Without a maintenance object there is no WartungInfo at all.
        Assert.Null(await api.GetWartungAsync());
        // Eine kaputte Antwort wirft nicht, sondern ergibt null.
        s.Answer("GET", "api/meta/launcher", "kaputt");
        Assert.Null(await api.GetLauncherVersionAsync());
        // Every getter of the launcher data reads the same endpoint, so one broken body makes each
        // of them return null.
        Assert.Null(await api.GetWartungAsync());
    }

    [Fact]
    public async Task C4_AdminDashboardLiveAndSwitches()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        s.Answer("GET", "api/admin/overview", """
            {"players":10,"banned":1,"companies":3,"jobs":40,"jobsToday":4,"ticketsOpen":2,"ticketsTotal":9,"online":5,
             "days":[{"day":"Mo","registrations":2,"jobs":5},{"registrations":1,"jobs":3}]}
            """);
        var u = await api.GetAdminUeberblickAsync();
        // The eight counters are read one to one from the answer.
        Assert.Equal((10, 1, 3, 40, 4, 2, 9, 5), (u!.Players, u.Banned, u.Companies, u.Jobs, u.JobsToday, u.TicketsOpen, u.TicketsTotal, u.Online));
        // A day entry without its day label gets an empty string.
        Assert.Equal(new[] { new TagWert("Mo", 2, 5), new TagWert("", 1, 3) }, u.Days);

        s.Answer("GET", "api/admin/live", """
            {"drivers":[{"userId":"u1","name":"Mira","username":"mira","company":"Nordlicht","truck":"FH16","onJob":true,"from":"Berlin","to":"Paris",
              "cargo":"Holz","speedKmh":82.5,"routeKm":410,"seenAt":"2024-05-01T08:00:00Z"},{"userId":"u2"}]}
            """);
        var live = await api.GetAdminLiveAsync();
        Assert.Equal(new AdminLiveFahrer("u1", "Mira", "mira", "Nordlicht", "FH16", false, true, "Berlin", "Paris", "Holz", 82.5, 410,
            DateTimeOffset.Parse("2024-05-01T08:00:00Z")), live[0]);
        // The second driver has only an id: a missing name shows as "?", while username and
        // company become empty strings.
        Assert.Equal(("?", "", ""), (live[1].Name, live[1].Username, live[1].Company));
        // A missing seenAt falls back to roughly the current time, so the test checks a window of
        // one minute either side instead of an exact value.
        Assert.InRange(live[1].SeenAt, DateTimeOffset.Now.AddMinutes(-1), DateTimeOffset.Now.AddMinutes(1));

        s.Answer("GET", "api/admin/schalter", """{"settings":{"registrationOpen":true,"maintenance":true,"maintenanceText":null}}""");
        s.Answer("PUT", "api/admin/schalter", "{}");
        var (antwort, schalter) = await api.SchalterSetzenAsync(new ServerSchalter(false, true, false, null!, null!));
        Assert.True(antwort.Success);
        // The reloaded answer has no foundingOpen, which becomes false, and its null
        // maintenanceText becomes "".
        Assert.Equal(new ServerSchalter(true, false, true, "", ""), schalter);
        Assert.Equal("""{"registrationOpen":false,"foundingOpen":true,"maintenance":false,"maintenanceText":"","maintenanceAt":""}""",
            Body(s, "PUT", "/api/admin/schalter"));

        // Scheitert das Speichern, wird nicht neu geladen.
        s.Answer("PUT", "api/admin/schalter", "{}", 403);
        (antwort, schalter) = await api.SchalterSetzenAsync(new ServerSchalter(true, true, true, "x", "y"));
        // A 403 without a body message gives the fixed permission text, and no switches are
        // returned.
        Assert.Equal((false, "Dafür fehlt dir die Berechtigung.", (ServerSchalter?)null), (antwort.Success, antwort.Message, schalter));
        // The GET was made only once, so a failed save does not reload the switches.
        Assert.Equal(1, Anzahl(s, "GET", "/api/admin/schalter"));
        s.Answer("GET", "api/admin/schalter", "{}");
        // An answer without a settings object yields null.
        Assert.Null(await api.GetSchalterAsync());
    }

    [Fact]
    public async Task C5_AdminManagesPlayers()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // The search text is URL-encoded (the space becomes %20), and banned=true is added only
        // when only banned players are asked for.
        s.Answer("GET", "api/admin/users?limit=200&q=Mira%20K&banned=true", """
            {"users":[{"id":"u2","displayName":"bert","username":"b","jobs":3,"banReason":"Cheat","bannedAt":"2024-05-01T08:00:00Z"},
                      {"id":"u1","displayName":"Anna","username":"z","isModerator":true,"companies":[{"id":"c1","tag":"NL"}]},
                      {"id":"u3","displayName":"anna","username":"a"}]}
            """);
        var liste = await api.GetAdminSpielerAsync("Mira K", nurGesperrt: true);
        // Nach Anzeigename ohne Groß/Klein sortiert, gleiche Namen nach Benutzername.
        Assert.Equal(new[] { "u3", "u1", "u2" }, liste.Select(p => p.Id));
        // A company entry with only an id and a tag gets "?" as its name, "DRIVER" as its role,
        // and zeros for its numbers.
        Assert.Equal(new[] { new Membership("c1", "?", "NL", "DRIVER", 0, 0) }, liste[1].Companies);
        Assert.True(liste[1].IsModerator);
        // A missing email becomes an empty string, while the ban reason and the job count are read
        // as sent.
        Assert.Equal(("", "Cheat", 3), (liste[2].Email, liste[2].BanReason, liste[2].Jobs));
        Assert.Empty(liste[0].Companies);
        // A null search sends an empty q and no banned parameter; no answer is registered, so the
        // 404 yields an empty list.
        Assert.Empty(await api.GetAdminSpielerAsync(null));
        Assert.Equal(1, Anzahl(s, "GET", "/api/admin/users?limit=200&q="));

        // Registers one answer for each of five player actions; the points deletion at the end
        // deliberately gets none.
        foreach (var weg in new[] { "ban", "unban", "moderator", "entfernen", "name" })
            s.Answer("POST", "api/admin/users/u1/" + weg, "{}");
        Assert.True((await api.SperrenAsync("u1", "Cheat")).Success);
        Assert.Equal("""{"reason":"Cheat"}""", Body(s, "POST", "/api/admin/users/u1/ban"));
        Assert.True((await api.SperrenAsync("u1", null!, 7)).Success);
        Assert.Equal("""{"reason":"","days":7}""", Body(s, "POST", "/api/admin/users/u1/ban"));
        Assert.True((await api.EntsperrenAsync("u1")).Success);
        Assert.Equal("{}", Body(s, "POST", "/api/admin/users/u1/unban"));
        Assert.True((await api.ModeratorSetzenAsync("u1", true)).Success);
        // The moderator flag is sent as a JSON boolean.
        Assert.Equal("""{"isModerator":true}""", Body(s, "POST", "/api/admin/users/u1/moderator"));
        Assert.True((await api.SpielerUmbenennenAsync("u1", "Anna B")).Success);
        Assert.Equal("""{"displayName":"Anna B"}""", Body(s, "POST", "/api/admin/users/u1/name"));
        Assert.True((await api.AusSpeditionEntfernenAsync("u1", "c1")).Success);
        // Removing a player from a company sends the company id in the body and the player id in
        // the path.
        Assert.Equal("""{"companyId":"c1"}""", Body(s, "POST", "/api/admin/users/u1/entfernen"));
        // Ohne Antwortdatei (404) meldet der Schreibzugriff einen Fehlschlag statt zu werfen.
        Assert.False((await api.PunkteLoeschenAsync("u1")).Success);
    }

    [Fact]
    public async Task AdminSpielerliste_FolgtDemCursorUndBrichtBeiWiederholungAb()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // The cursor "n/2" contains a slash, so the next query carries it escaped as n%2F2.
        s.Answer("GET", "api/admin/users?limit=200&q=", """{"users":[{"id":"u1","displayName":"Bert"}],"nextCursor":"n/2"}""");
        s.Answer("GET", "api/admin/users?limit=200&q=&cursor=n%2F2", """{"users":[{"id":"u1","displayName":"Bert"},{"id":"u2","displayName":"Anna"}],"nextCursor":"n3"}""");
        s.Answer("GET", "api/admin/users?limit=200&q=&cursor=n3", """{"users":[{"id":"u3","displayName":"Cleo"}]}""");
        // Seiten überlappen: doppelte Einträge fallen weg.
        Assert.Equal(new[] { "u2", "u1", "u3" }, (await api.GetAdminSpielerAsync("")).Select(p => p.Id));
        // One request per page: three pages, three requests. The result is sorted by display name
        // (Anna, Bert, Cleo), and the second copy of u1 is gone.
        Assert.Equal(3, s.Requests().Count);

        // Derselbe Cursor noch einmal: Abbruch statt Endlosschleife oder stiller Teil-Liste.
        s.Answer("GET", "api/admin/users?limit=200&q=&cursor=n3", """{"users":[],"nextCursor":"n/2"}""");
        // This time the third page points back to "n/2", a cursor already followed, so the client
        // throws instead of looping forever.
        var fehler = await Assert.ThrowsAsync<InvalidOperationException>(() => api.GetAdminSpielerAsync(null));
        Assert.Equal("Die Spielerliste konnte nicht vollständig geladen werden.", fehler.Message);
        // Three more requests bring the total to six, so the repeated cursor was never requested
        // again.
        Assert.Equal(6, s.Requests().Count);
    }

    [Fact]
    public async Task C6_AdminCompaniesAndMoneyCorrections()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        s.Answer("GET", "api/admin/companies?limit=200&q=", """
            {"companies":[{"id":"c2","name":"zeta","balance":5000000000,"ownerName":"Mira","ownerId":"u1"},
                          {"id":"c1","name":"Alpha","tag":"AL","homeCity":"Kiel","members":3,"humans":2,"jobs":7,"npc":true}],"nextCursor":"k2"}
            """);
        // The second page repeats c1 and adds c3 without a name, giving three companies in all.
        s.Answer("GET", "api/admin/companies?limit=200&q=&cursor=k2", """{"companies":[{"id":"c1","name":"Alpha"},{"id":"c3"}]}""");
        var firmen = await api.GetAdminFirmenAsync(null);
        // Sortiert wird auf den Rohwerten (fehlender Name zuerst), das "?" kommt erst danach.
        Assert.Equal(new[] { "?", "Alpha", "zeta" }, firmen.Select(f => f.Name));
        // Fields missing from the answer become null or zero, and npc is read as true.
        Assert.Equal(new AdminFirma("c1", "Alpha", "AL", "Kiel", null, 3, 2, 7, 0, null, null, true), firmen[1]);
        // 5,000,000,000 exceeds int.MaxValue (2,147,483,647), so the balance must be held in a
        // 64-bit value.
        Assert.Equal(5_000_000_000, firmen[2].Balance);

        s.Answer("POST", "api/admin/companies/c1/kasse", """{"ok":true,"balance":7500}""");
        // A negative amount books money out; the null note is sent as "", and the new balance of
        // 7500 comes back in the result.
        var kasse = await api.KasseKorrigierenAsync("c1", -2500, null!);
        Assert.Equal(new AdminAntwort(true, "", 0, 0, 0, 7500), kasse);
        Assert.Equal("""{"amount":-2500,"note":""}""", Body(s, "POST", "/api/admin/companies/c1/kasse"));
        s.Answer("POST", "api/admin/users/u1/forderungen-erlassen", """{"ok":true,"count":2,"sum":1234,"archivedCount":1}""");
        // count 2 and sum 1234 produce the sentence about two claims, with the sum formatted with
        // German thousands grouping as "1.234".
        Assert.Equal("Mira: 2 Forderungen über 1.234 € erlassen.", (await api.ForderungenErlassenAsync("u1")).ForderungenText("Mira"));
        Assert.Equal("{}", Body(s, "POST", "/api/admin/users/u1/forderungen-erlassen"));
        s.Answer("POST", "api/admin/companies/c1/forderungen-erlassen", """{"ok":true,"archivedCount":3}""");
        // With no count but archivedCount 3, the text reports no open payment and three closed
        // reminders.
        Assert.Equal("Alpha: Keine offene Zahlung. 3 alte Mahnungen abgeschlossen.", (await api.FirmenForderungenErlassenAsync("c1")).ForderungenText("Alpha"));
        s.Answer("POST", "api/admin/companies/c1/forderungen-erlassen", """{"ok":true}""");
        // An answer with neither count gives the text that there are no open claims.
        Assert.Equal("Alpha: Keine offenen Forderungen vorhanden.", (await api.FirmenForderungenErlassenAsync("c1")).ForderungenText("Alpha"));

        // Ein 2xx ohne ok:true gilt nicht als bestätigt.
        s.Answer("POST", "api/admin/users/u1/konto", """{"ok":false,"balance":100}""");
        var konto = await api.KontoKorrigierenAsync("u1", 100, "Bonus");
        // A 2xx status alone is not enough: ok false turns the result into a failure with a fixed
        // unconfirmed message.
        Assert.Equal((false, "Der Server hat die Änderung nicht bestätigt."), (konto.Success, konto.ForderungenText("Mira")));
        Assert.Equal("""{"amount":100,"note":"Bonus"}""", Body(s, "POST", "/api/admin/users/u1/konto"));
    }

    [Fact]
    public async Task C7_AdminReviewsTours()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // The tour list asks for at most 150 entries, and the flagged-only filter appears as
        // auffaellig=true.
        s.Answer("GET", "api/admin/jobs?limit=150&q=Holz&auffaellig=true", """
            {"jobs":[{"id":"j1","companyName":"Nordlicht","companyTag":"NL","driverName":"Mira","source":"TELEMETRY","game":"ETS2","fromCity":"Berlin",
                      "toCity":"Paris","cargo":"Holz","weightKg":20000,"distanceKm":1050,"revenue":12000,"perKm":12,"tariffRevenue":9000,"tariffClass":"B",
                      "gameRevenue":11800,"suspicious":true,"finishedAt":"2024-05-01T08:00:00Z"},
                     {"id":"j2","companyName":"Sued","revenue":500,"tariffRevenue":500}]}
            """);
        var touren = await api.GetAdminTourenAsync("Holz", true);
        var (a, b) = (touren[0], touren[1]);
        // Route, company label, source name, and the amounts are formatted for display, with
        // German thousands grouping.
        Assert.Equal(("Berlin → Paris", "[NL] Nordlicht", "Telemetrie", "12.000 €", "12 €/km"), (a.Route, a.CompanyLabel, a.SourceText, a.RevenueText, a.PerKmText));
        // In this data the tariff revenue of 9000 differs from the revenue of 12000 and
        // NeedsReprice is true; for j2, where both are 500, it is false.
        Assert.Equal(("Tarif B: 9.000 €", "Spiel meldete 11.800 €", true, true), (a.TariffText, a.GameText, a.NeedsReprice, a.Suspicious));
        // The finish time is converted to local time, so the expected string is built the same way
        // rather than written out.
        Assert.Equal(DateTimeOffset.Parse("2024-05-01T08:00:00Z").ToLocalTime().ToString("dd.MM. HH:mm"), a.When);
        // Without a source the tour counts as entered by hand; without cities the route is just
        // the arrow, and without a finish time When is empty.
        Assert.Equal(("Sued", "von Hand", "", "", false, " → "), (b.CompanyLabel, b.SourceText, b.GameText, b.When, b.NeedsReprice, b.Route));
        Assert.Equal(("", ""), (b.Game, b.TariffClass));

        s.Answer("POST", "api/admin/jobs/j1/neu-bewerten", """{"before":12000,"after":9000,"changed":true}""");
        Assert.Equal(new AdminNeubewertung(true, "", 12000, 9000, true), await api.TourNeuBewertenAsync("j1"));
        Assert.Equal("{}", Body(s, "POST", "/api/admin/jobs/j1/neu-bewerten"));
        // Erfolg ohne Inhalt: Nullen, unverändert. Fehlerstatus: der Text des Servers.
        s.Answer("POST", "api/admin/jobs/j2/neu-bewerten", "null");
        // A success body of literal null gives a successful result with zeros and changed false.
        Assert.Equal(new AdminNeubewertung(true, "", 0, 0, false), await api.TourNeuBewertenAsync("j2"));
        s.Answer("POST", "api/admin/jobs/j2/neu-bewerten", """{"error":{"code":"locked","message":"Tour ist gesperrt."}}""", 409);
        // On a 409 the server's message is kept and the amounts stay zero.
        Assert.Equal(new AdminNeubewertung(false, "Tour ist gesperrt.", 0, 0, false), await api.TourNeuBewertenAsync("j2"));

        s.Answer("DELETE", "api/admin/jobs/j2", "{}");
        Assert.True((await api.TourLoeschenAsync("j2")).Success);
        Assert.False((await api.TourLoeschenAsync("j9")).Success);
        Assert.Equal(1, Anzahl(s, "DELETE", "/api/admin/jobs/j9"));
    }

    [Fact]
    public async Task C8_AdminSupportDesk()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        var lang = new string('x', 120);
        s.Answer("GET", "api/admin/tickets?all=true", $$"""
            {"tickets":[{"id":"t1","userId":"u1","userName":"Mira","category":"BUG","subject":"Absturz","status":"ANSWERED","unread":true,
              "createdAt":"2024-05-01T08:00:00Z","updatedAt":"2024-05-02T09:30:00Z",
              "messages":[{"id":"m1","authorName":"Mira","body":"kurz"},{"id":"m2","fromAdmin":true,"body":"{{lang}}","createdAt":"2024-05-02T09:30:00Z"}]},
             {"id":"t2"}]}
            """);
        var tickets = await api.GetAdminTicketsAsync(true);
        var (t1, t2) = (tickets[0], tickets[1]);
        // The category code BUG and the status ANSWERED are mapped to German display names.
        Assert.Equal(("Fehler", "Beantwortet", true, false), (t1.CategoryName, t1.StatusName, t1.Unread, t1.IsClosed));
        Assert.Equal(new string('x', 90) + "…", t1.Preview);
        // The message without an authorName gets an empty author.
        Assert.Equal(new TicketNachricht("m2", true, "", lang, DateTimeOffset.Parse("2024-05-02T09:30:00Z")), t1.Messages[1]);
        // When is taken from updatedAt, in local time.
        Assert.Equal(DateTimeOffset.Parse("2024-05-02T09:30:00Z").ToLocalTime().ToString("dd.MM.yyyy HH:mm"), t1.When);
        // A ticket with only an id defaults to category SONSTIGES and status OPEN, and has an
        // empty preview.
        Assert.Equal(("SONSTIGES", "Sonstiges", "OPEN", "Offen", ""), (t2.Category, t2.CategoryName, t2.Status, t2.StatusName, t2.Preview));
        Assert.Empty(await api.GetAdminTicketsAsync(false));
        Assert.Equal(1, Anzahl(s, "GET", "/api/admin/tickets"));

        s.Answer("GET", "api/admin/tickets/t1", """{"ticket":{"id":"t1","status":"WAITING","hasLogs":true,"bundleId":"b1"}}""");
        var t = await api.GetAdminTicketAsync("t1");
        // WAITING has no mapping in this run, so its display name is the raw code.
        Assert.Equal(("WAITING", true, "b1"), (t!.StatusName, t.HasLogs, t.BundleId));
        s.Answer("GET", "api/admin/tickets/t9", "{}");
        // An answer without a ticket object yields null.
        Assert.Null(await api.GetAdminTicketAsync("t9"));

        s.Answer("POST", "api/admin/tickets/t1/messages", "{}");
        s.Answer("POST", "api/admin/tickets/t1/status", "{}");
        Assert.True((await api.AdminTicketAntwortenAsync("t1", "Danke")).Success);
        Assert.True((await api.AdminTicketStatusAsync("t1", "CLOSED")).Success);
        Assert.Equal("""{"text":"Danke"}""", Body(s, "POST", "/api/admin/tickets/t1/messages"));
        Assert.Equal("""{"status":"CLOSED"}""", Body(s, "POST", "/api/admin/tickets/t1/status"));

        s.Answer("GET", "api/admin/support-bundles/b1", """
            {"userName":"Mira","version":"1.2","machine":"PC-7","logs":{"launcher.log":"a","service.log":"b"},"createdAt":"2024-05-01T08:00:00Z"}
            """);
        var paket = await api.GetSupportPaketAsync("b1");
        Assert.Equal(("b1", ""), (paket!.Id, paket.Note));
        // Each log is put under a header line with its name, and the logs are separated by blank
        // lines.
        Assert.Equal("===== launcher.log =====\na\n\n===== service.log =====\nb", paket.Text);
        // The header joins name, launcher version, machine, and local creation time with " · ".
        Assert.Equal("Mira · Launcher 1.2 · PC-7 · " + DateTimeOffset.Parse("2024-05-01T08:00:00Z").ToLocalTime().ToString("dd.MM.yyyy HH:mm"), paket.Kopf);
        // An unknown bundle id leads to a 404 and null.
        Assert.Null(await api.GetSupportPaketAsync("b9"));
    }

    [Fact]
    public async Task C9_AnnouncementsAndCirculars()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // The since value is URL-encoded: ":" becomes %3A and "+" becomes %2B, which keeps the
        // plus from being read as a space.
        s.Answer("GET", "api/me/durchsagen?seit=2024-05-01T08%3A00%3A00%2B02%3A00", """
            {"durchsagen":[{"id":"d1","title":"Wartung","text":"Heute 22 Uhr","author":"Mira","createdAt":"2024-05-01T08:00:00Z"},{"id":"d2","text":"Nur Text"}]}
            """);
        var liste = await api.GetDurchsagenAsync("2024-05-01T08:00:00+02:00");
        // An announcement with an author gets a spoken prefix that names the author.
        Assert.Equal(("Wartung", "Durchsage von Mira. Heute 22 Uhr"), (liste[0].Titel, liste[0].Ansage));
        // Without a title the generic title "Durchsage" is used, and without an author only the
        // text is spoken.
        Assert.Equal(("Durchsage", "Nur Text", "d2"), (liste[1].Titel, liste[1].Ansage, liste[1].Id));
        // Ein leeres "seit" lässt den Filter weg; ohne Antwort bleibt die Liste leer.
        Assert.Empty(await api.GetDurchsagenAsync("  "));
        // A blank since value sends the path with no query, and the unanswered request gives an
        // empty list.
        Assert.Equal(1, Anzahl(s, "GET", "/api/me/durchsagen"));

        s.Answer("GET", "api/admin/durchsagen", """{"durchsagen":[{"id":"d3","title":"Hallo","text":"Willkommen"}]}""");
        Assert.Equal(new[] { "Hallo" }, (await api.GetLetzteDurchsagenAsync()).Select(d => d.Titel));
        s.Answer("POST", "api/admin/durchsagen", "{}");
        // The title is trimmed, and a success message is returned.
        Assert.Equal(ApiResult.Ok("Durchgesagt."), await api.DurchsageAbsetzenAsync("Heute frei", "  Info  "));
        Assert.Equal("""{"text":"Heute frei","title":"Info"}""", Body(s, "POST", "/api/admin/durchsagen"));
        await api.DurchsageAbsetzenAsync("Ohne Titel", " ");
        // A blank title is left out of the body completely.
        Assert.Equal("""{"text":"Ohne Titel"}""", Body(s, "POST", "/api/admin/durchsagen"));

        s.Answer("POST", "api/admin/rundschreiben", "{}");
        Assert.True((await api.RundschreibenAsync("Betreff", "Inhalt")).Success);
        Assert.Equal("""{"subject":"Betreff","body":"Inhalt"}""", Body(s, "POST", "/api/admin/rundschreiben"));
    }

    [Fact]
    public async Task C10_AdminFreightBonusEvents()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // The end times are set relative to now so that the remaining-time texts stay stable: 60
        // hours ahead shows as 3 days, and 5.5 hours as 5 hours.
        s.Answer("GET", "api/admin/events", $$"""
            {"events":[{"id":"e1","title":"Holzwoche","cargoMatch":"Holz","multiplier":1.25,"startsAt":"2024-05-01T00:00:00Z","endsAt":"{{DateTime.UtcNow.AddHours(60):o}}"},
                       {"id":"e2","title":"Alles","multiplier":1.5,"cargoNames":"jede Fracht","endsAt":"2020-01-01T00:00:00Z"},
                       {"id":"e3","title":"Kies","cargoNames":"Kies, Sand","multiplier":2,"endsAt":"{{DateTime.UtcNow.AddHours(5.5):o}}"}]}
            """);
        var aktionen = await api.GetAdminAktionenAsync();
        // The multiplier 1.25 becomes "+25 %", and the cargoMatch becomes "auf Holz".
        Assert.Equal(("Holzwoche", "", "+25 %", "auf Holz", "noch 3 Tage"), (aktionen[0].Title, aktionen[0].Description, aktionen[0].BonusText, aktionen[0].FrachtText, aktionen[0].RestText));
        // An end time in the past reads "läuft aus".
        Assert.Equal(("+50 %", "auf jede Fracht", "läuft aus"), (aktionen[1].BonusText, aktionen[1].FrachtText, aktionen[1].RestText));
        Assert.Equal(("Frachten: Kies, Sand", "noch 5 Std."), (aktionen[2].FrachtText, aktionen[2].RestText));

        s.Answer("POST", "api/admin/events", "{}");
        Assert.True((await api.AktionAnlegenAsync("Holzwoche", "", "Holz", 1.25, 7)).Success);
        // The duration in days is sent as a number next to the multiplier.
        Assert.Equal("""{"title":"Holzwoche","description":"","cargoMatch":"Holz","multiplier":1.25,"days":7}""", Body(s, "POST", "/api/admin/events"));
        s.Answer("DELETE", "api/admin/events/e1", "{}");
        Assert.True((await api.AktionBeendenAsync("e1")).Success);
        // e9 has no answer, so ending it fails instead of throwing.
        Assert.False((await api.AktionBeendenAsync("e9")).Success);
        s.Answer("GET", "api/admin/events", "{}");
        // An answer without an events array gives an empty list.
        Assert.Empty(await api.GetAdminAktionenAsync());
    }

    [Fact]
    public async Task C11_ModerationAndPlayerReports()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        s.Answer("POST", "api/reports", "{}");
        Assert.True((await api.MeldenAsync("u2", "Beleidigung", null!)).Success);
        // A null context is sent as an empty string.
        Assert.Equal("""{"userId":"u2","grund":"Beleidigung","kontext":""}""", Body(s, "POST", "/api/reports"));
        s.Answer("POST", "api/mod/users/u2/verwarnung", "{}");
        Assert.True((await api.VerwarnenAsync("u2", "Bitte freundlich")).Success);
        Assert.Equal("""{"text":"Bitte freundlich"}""", Body(s, "POST", "/api/mod/users/u2/verwarnung"));

        // The full report list asks for at most 100 entries, with alle=true.
        s.Answer("GET", "api/mod/meldungen?limit=100&alle=true", """
            {"reports":[{"id":"r1","reason":"Spam","context":"Chat","status":"DONE","createdAt":"2024-05-01T08:00:00Z",
                         "reporter":{"id":"u1","displayName":"Mira"},"target":{"id":"u2","displayName":"Bert"}},
                        {"id":"r2","reason":"Rammen","outcome":"verwarnt"}],"open":1}
            """);
        var (meldungen, offen) = await api.GetMeldungenAsync(alle: true);
        Assert.Equal(1, offen);
        // The line reads "reporter meldet target", DONE becomes "erledigt", and a non-empty
        // context sets HasContext.
        Assert.Equal(("Mira meldet Bert", "erledigt", true, false), (meldungen[0].Zeile, meldungen[0].OutcomeText, meldungen[0].HasContext, meldungen[0].IsOpen));
        // A missing reporter or target shows as "?"; a missing status counts as OPEN, and a
        // missing target id is empty.
        Assert.Equal(("? meldet ?", "OPEN", "offen", "", false), (meldungen[1].Zeile, meldungen[1].Status, meldungen[1].OutcomeText, meldungen[1].TargetId, meldungen[1].HasContext));
        // Ohne "alle" eine andere Anfrage; ohne Antwort leer und 0 offen.
        var (keine, nullOffen) = await api.GetMeldungenAsync();
        Assert.Equal((0, 0), (keine.Count, nullOffen));
        Assert.Equal(1, Anzahl(s, "GET", "/api/mod/meldungen?limit=100"));

        s.Answer("POST", "api/mod/meldungen/r2/erledigt", "{}");
        Assert.True((await api.MeldungErledigtAsync("r2", "verwarnt")).Success);
        // The outcome of the report is sent in the body.
        Assert.Equal("""{"ergebnis":"verwarnt"}""", Body(s, "POST", "/api/mod/meldungen/r2/erledigt"));
        s.Answer("POST", "api/admin/moderation/m1/geprueft", "{}");
        Assert.True((await api.ModerationGeprueftAsync("m1")).Success);
        // Marking as reviewed sends an empty JSON object.
        Assert.Equal("{}", Body(s, "POST", "/api/admin/moderation/m1/geprueft"));
    }

    [Fact]
    public async Task C12_PlayerSupportAndHelp()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        s.Answer("GET", "api/support/tickets", """{"tickets":[{"id":"t1","category":"KONTO","status":"CLOSED"},{"id":"t2","category":"FRAGE"}],"categories":["BUG"]}""");
        var meine = await api.GetMeineTicketsAsync();
        // KONTO and FRAGE map to display names, and only the CLOSED status counts as closed.
        Assert.Equal(("Konto", true, "Frage", false), (meine[0].CategoryName, meine[0].IsClosed, meine[1].CategoryName, meine[1].IsClosed));
        s.Answer("GET", "api/support/tickets/t1", """{"ticket":{"id":"t1","subject":"Passwort"}}""");
        Assert.Equal("Passwort", (await api.GetMeinTicketAsync("t1"))!.Subject);
        // An unknown ticket id yields null.
        Assert.Null(await api.GetMeinTicketAsync("t9"));

        s.Answer("POST", "api/support/tickets", """{"ticket":{"id":"t3","subject":"Absturz","category":"BUG"}}""");
        var neu = await api.TicketEroeffnenAsync("BUG", "Absturz", "Beim Start", "", "b1");
        Assert.Equal((true, "t3", "Fehler"), (neu.Success, neu.Ticket!.Id, neu.Ticket.CategoryName));
        Assert.Equal("""{"category":"BUG","subject":"Absturz","body":"Beim Start","bundleId":"b1"}""", Body(s, "POST", "/api/support/tickets"));
        s.Answer("POST", "api/support/tickets/t3/messages", "{}");
        // A successful reply whose body has no ticket carries a null ticket.
        Assert.Equal(new TicketAntwort(true, "", null), await api.TicketAntwortenAsync("t3", "Noch da"));
        Assert.Equal("""{"body":"Noch da"}""", Body(s, "POST", "/api/support/tickets/t3/messages"));
        s.Answer("POST", "api/support/tickets/t3/close", """{"error":{"code":"closed","message":"Schon geschlossen."}}""", 409);
        // The 409 message from the server reaches the result unchanged.
        Assert.Equal(new TicketAntwort(false, "Schon geschlossen.", null), await api.TicketSchliessenAsync("t3"));

        // Beide Hochlader schicken dasselbe, lesen aber verschiedene Felder der Antwort.
        s.Answer("POST", "api/support/logs", """{"id":"b7","kennung":"K-42"}""");
        // Both upload methods post the same body to the same endpoint, so one answer serves both.
        var logs = new Dictionary<string, string> { ["launcher.log"] = "Zeile" };
        // The bundle upload returns the id field, and the log upload returns the kennung field.
        Assert.Equal("b7", await api.SupportPaketAsync("1.2", "PC-7", "Hilfe", logs));
        Assert.Equal("K-42", await api.SendSupportLogsAsync("1.2", "PC-7", "Hilfe", logs));
        Assert.Equal("""{"version":"1.2","machine":"PC-7","note":"Hilfe","logs":{"launcher.log":"Zeile"}}""", Body(s, "POST", "/api/support/logs"));
        s.Answer("POST", "api/support/logs", "{}", 500);
        // On a 500 both uploads return null instead of throwing.
        Assert.Null(await api.SupportPaketAsync("1.2", "PC-7", "", logs));
        Assert.Null(await api.SendSupportLogsAsync("1.2", "PC-7", "", logs));

        s.Answer("POST", "api/me/assistent/fragen", """{"antwort":"Am Autohof.","ki":true}""");
        var verlauf = new[] { new AssistentBeitrag("user", "Hallo"), new AssistentBeitrag("assistant", "Hi") };
        // The history is sent as role and text pairs together with the knowledge text, and the ki
        // flag comes back in the answer.
        Assert.Equal(new AssistentAntwort(true, "Am Autohof.", true), await api.AssistentFragenAsync("Wo tanke ich?", verlauf, "Wissen"));
        Assert.Equal("""{"frage":"Wo tanke ich?","verlauf":[{"rolle":"user","text":"Hallo"},{"rolle":"assistant","text":"Hi"}],"wissen":"Wissen"}""",
            Body(s, "POST", "/api/me/assistent/fragen"));
        // Zu viele Fragen: eigener Hinweis statt des Servertexts.
        s.Answer("POST", "api/me/assistent/fragen", """{"error":{"code":"rate","message":"rate limited"}}""", 429);
        // A 429 is replaced by a fixed hint to wait, whatever message the server sent.
        Assert.Equal(new AssistentAntwort(false, "Zu viele Fragen auf einmal. Warte ein paar Minuten, dann geht es weiter.", false),
            await api.AssistentFragenAsync("Noch eine?", [], ""));
    }

    [Fact]
    public async Task Abgewiesenes_Token_LoestTokenRejectedAufJedemWegAus()
    {
        await using var s = await StandIn.StartAsync();
        // The server does not know this token and answers every request with 401.
        using var api = new ConvoyApiClient(s.Url, "abgelaufen");
        var abgelehnt = 0;
        api.TokenRejected += () => abgelehnt++;
        const string abgelaufen = "Die Anmeldung ist abgelaufen.";

        Assert.Null(await api.GetAccountAsync());
        // One rejected call raises the event exactly once.
        Assert.Equal(1, abgelehnt);
        Assert.Equal(ApiResult.Fail(abgelaufen), await api.SetDisplayNameAsync("Mira"));
        Assert.Equal(new AdminAntwort(false, abgelaufen), await api.EntsperrenAsync("u1"));
        Assert.Equal(new AdminAntwort(false, abgelaufen), await api.TourLoeschenAsync("j1"));
        Assert.Equal(abgelaufen, (await api.TourNeuBewertenAsync("j1")).Message);
        Assert.Equal(new TicketAntwort(false, abgelaufen, null), await api.TicketSchliessenAsync("t1"));
        Assert.Equal(abgelaufen, (await api.ZweiFaktorAktivierenAsync("123456")).Antwort.Message);
        Assert.Equal(new AssistentAntwort(false, abgelaufen, false), await api.AssistentFragenAsync("?", [], ""));
        // Eight calls over different kinds of results raise eight events, so every path reports
        // the rejection, unlike the 2FA setup password check.
        Assert.Equal(8, abgelehnt);
    }

    [Fact]
    public async Task Fehlerkoerper_SeineMeldungErreichtDasErgebnis()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // Re-registers the same endpoint with a new body and status on each call, then returns the
        // message the client reported.
        async Task<string> Meldung(string json, int status)
        {
            s.Answer("PATCH", "api/auth/me", json, status);
            return (await api.SetDisplayNameAsync("Mira")).Message;
        }
        Assert.Equal("Name schon vergeben.", await Meldung("""{"error":{"code":"taken","message":"Name schon vergeben."}}""", 409));
        // Ohne verwertbare Meldung: feste Texte für 403/404, sonst der Statuscode.
        Assert.Equal("Dafür fehlt dir die Berechtigung.", await Meldung("""{"error":{"code":"forbidden","message":" "}}""", 403));
        // An error object without a message falls back to the fixed text for 404.
        Assert.Equal("Nicht gefunden.", await Meldung("""{"error":{"code":"x"}}""", 404));
        // A body that is not JSON gives a text naming the status code.
        Assert.Equal("Der Server antwortete mit 500.", await Meldung("<html>kaputt</html>", 500));
        // Dieselbe Meldung erreicht auch die Admin-Antwort.
        s.Answer("POST", "api/admin/users/u1/unban", """{"error":{"code":"not_banned","message":"Nicht gesperrt."}}""", 400);
        // The message from an error body also reaches admin results.
        Assert.Equal(new AdminAntwort(false, "Nicht gesperrt."), await api.EntsperrenAsync("u1"));
    }
}
