/*
 * Tests the company calls of ConvoyApiClient: staff, fleet, contracts, money, reports and the live
 * map. Each test starts its own StandIn and registers canned JSON bodies and status codes per
 * method and path with Answer. It then calls the client and checks two things: the records and
 * German display texts it builds, and the requests StandIn recorded, meaning path, query string
 * and JSON body. The helpers read those recorded requests. Senden registers an empty "{}" answer,
 * requires success and hands back the sent body. Felder compares bodies whose field order is not
 * fixed.
 */
using System.Text.Json;

namespace SyvaVex.Tests;

/// <summary>ConvoyApiClient gegen den Stand-in: die Firma — Personal, Flotte, Aufträge, Geld, Berichte, Karte (C27–C39).</summary>
public class ClientCompanyTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so the German texts and number formats
    /// ("12.345", "1,5") are set before each test runs.
    /// </summary>
    public ClientCompanyTests() => UiText.Initialise("de");

    /// <summary>
    /// Has no leading slash, as Answer expects; recorded paths start with "/", which is why
    /// LetzterPfad is compared against "/api/...".
    /// </summary>
    private const string C1 = "api/companies/c1/";

    /// <summary>
    /// The expected instant for every "createdAt", "finishedAt", "lastAt" and "seenAt" value of
    /// "2026-03-01T10:00:00Z" in the canned answers below.
    /// </summary>
    private static readonly DateTimeOffset Maerz = DateTimeOffset.Parse("2026-03-01T10:00:00Z");

    /// <summary>
    /// Includes the query string, so tests can check parameter order and URL encoding, for example
    /// "cursor=a%20b".
    /// </summary>
    private static string LetzterPfad(StandIn s) => s.Requests().Last().Path;

    // Der Body der letzten Anfrage mit dieser Methode auf diesen Pfad.
    private static string? Body(StandIn s, string method, string path) => s.Requests().Last(r => r.Method == method && r.Path == "/" + path).Body;

    // Beantwortet die Anfrage mit "{}", verlangt Erfolg und gibt den gesendeten Body zurück.
    private static async Task<string?> Senden(StandIn s, string method, string path, Func<Task<ApiResult>> aufruf)
    {
        // The answer is registered before the call, so the client finds a 2xx reply with an empty
        // JSON object on that method and path.
        s.Answer(method, path, "{}");
        // A failed call stops the test here, before the recorded body is read.
        Assert.True((await aufruf()).Success);
        // Returns null when the request had no body, which is what the DELETE checks below expect.
        return Body(s, method, path);
    }

    // Die Felder eines Bodys sortiert als "name=wert", wo die Reihenfolge der Felder keine Zusage ist.
    private static string Felder(string? body) => string.Join(" ", JsonDocument.Parse(body!).RootElement.EnumerateObject()
        .Select(p => p.Name + "=" + p.Value).Order(StringComparer.Ordinal));

    /// <summary>
    /// Covers job postings, applications and invite links: the bodies sent for them, the defaults
    /// for sparse answers and the fixed error text for a 403.
    /// </summary>
    [Fact]
    public async Task C27_RecruitingPostingsApplicationsAndInvites()
    {
        // Disposed asynchronously at the end of the test, so no registered answers carry over into
        // another test.
        await using var s = await StandIn.StartAsync();
        // Sends s.Token with each call; the tests below check what the client does when that token
        // is refused.
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // Mindestens ein Platz; ein leerer Text fehlt im Body.
        Assert.Equal("""{"title":"Fahrer gesucht","slots":1}""", await Senden(s, "POST", C1 + "stellen", () => api.StelleAusschreibenAsync("c1", "  Fahrer gesucht ", "  ", 0)));
        // Leading and trailing blanks are trimmed from title and text, and the fields go out in
        // the order title, slots, text.
        Assert.Equal("""{"title":"Nacht","slots":3,"text":"Ab sofort"}""", await Senden(s, "POST", C1 + "stellen", () => api.StelleAusschreibenAsync("c1", "Nacht", " Ab sofort ", 3)));
        // Closing a posting is a DELETE without a body, so the returned body is null.
        Assert.Null(await Senden(s, "DELETE", C1 + "stellen/p1", () => api.StelleSchliessenAsync("c1", "p1")));

        // The second application carries only an id, to show the defaults for a missing user, note
        // and rank.
        s.Answer("GET", C1 + "applications", """
            {"applications":[{"id":"a1","user":{"id":"u1","displayName":"Mira"},"note":"Hallo","createdAt":"2026-03-01T10:00:00Z",
             "rank":{"name":"Fernfahrer","distanceKm":12345}},{"id":"a2"}]}
            """);
        var bewerbungen = await api.GetApplicationsAsync("c1");
        // "createdAt" is parsed into a DateTimeOffset equal to Maerz, and distanceKm 12345 is kept
        // as a number.
        Assert.Equal(new ApplicationInfo("a1", "u1", "Mira", "Hallo", Maerz, "Fernfahrer", 12345), bewerbungen[0]);
        // Detail joins the rank name and the distance with German thousands grouping: 12345
        // becomes "12.345 km gefahren".
        Assert.Equal("Fernfahrer · 12.345 km gefahren", bewerbungen[0].Detail);
        // Without a user object, UserId is empty and DisplayName is "?"; without a rank, Detail
        // falls back to "noch ohne Rang".
        Assert.Equal(("", "?", "noch ohne Rang"), (bewerbungen[1].UserId, bewerbungen[1].DisplayName, bewerbungen[1].Detail));
        // A rejection still sends the flag explicitly as "accept":false rather than leaving it
        // out.
        Assert.Equal("""{"accept":false}""", await Senden(s, "POST", C1 + "applications/a1/decide", () => api.DecideApplicationAsync("c1", "a1", false)));

        // i1 is used up (5 of 5), i2 has no limit and no role, and i3 is both revoked and past its
        // expiry.
        s.Answer("GET", C1 + "invites", """
            {"invites":[{"id":"i1","code":"ABC","role":"MANAGER","maxUses":5,"uses":5},{"id":"i2","code":"XYZ","uses":3,"expiresAt":"2999-01-01T00:00:00Z"},
             {"id":"i3","revokedAt":"2026-01-01T00:00:00Z","expiresAt":"2000-01-01T00:00:00Z"}]}
            """);
        var links = await api.GetInvitesAsync("c1");
        // uses equal to maxUses (5 of 5) marks the link as exhausted and therefore not usable.
        Assert.Equal(("MANAGER", true, false), (links[0].Role, links[0].Exhausted, links[0].Usable));
        // Ohne Höchstzahl ist der Link unbegrenzt; ohne Rolle lädt er als Fahrer ein.
        Assert.Equal(("DRIVER", false, true), (links[1].Role, links[1].Exhausted, links[1].Usable));
        // A missing code becomes an empty string; being revoked or expired alone already makes the
        // link unusable.
        Assert.Equal(("", true, true, false), (links[2].Code, links[2].Revoked, links[2].Expired, links[2].Usable));
        // A null expiry leaves out expiresInDays entirely instead of sending null.
        Assert.Equal("""{"role":"DRIVER","maxUses":10}""", await Senden(s, "POST", C1 + "invites", () => api.CreateInviteAsync("c1", "DRIVER", 10, null)));
        // maxUses 0 is still written, while expiresInDays appears only because 7 was given.
        Assert.Equal("""{"role":"DRIVER","maxUses":0,"expiresInDays":7}""", await Senden(s, "POST", C1 + "invites", () => api.CreateInviteAsync("c1", "DRIVER", 0, 7)));
        // Eine Absage ohne Text bekommt den festen Text je Status.
        s.Answer("DELETE", C1 + "invites/i1", "{}", 403);
        // The 403 body "{}" has no error message, so the status-based text is used.
        Assert.Equal(ApiResult.Fail("Dafür fehlt dir die Berechtigung."), await api.RevokeInviteAsync("c1", "i1"));
    }

    /// <summary>
    /// Covers the list of own companies, the founding catalogue, and founding with both a complete
    /// and an id-less answer.
    /// </summary>
    [Fact]
    public async Task C28_MyCompaniesAndFounding()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // c2 leaves out tag, role and rank to show the label and detail defaults.
        s.Answer("GET", "api/companies", """
            {"companies":[{"id":"c1","name":"Nordlicht","tag":"NL","role":"OWNER","memberCount":3,"jobCount":10,
              "companyRank":{"id":"r1","name":"Chefin","color":"#fff"}},{"id":"c2","name":"Sued","substitute":true,"memberCount":1}]}
            """);
        var firmen = await api.GetMembershipsAsync();
        // The tag is put in brackets before the name; Detail joins the company rank name with the
        // member count, and Jobs comes from jobCount.
        Assert.Equal(("[NL] Nordlicht", "OWNER", "Chefin · 3 Mitglieder", 10), (firmen[0].Label, firmen[0].Role, firmen[0].Detail, firmen[0].Jobs));
        // substitute:true adds "(Ersatz)" to the label and shows "Ersatzfahrer" in Detail; one
        // member uses the singular "Mitglied", and a missing role becomes DRIVER.
        Assert.Equal(("Sued (Ersatz)", "DRIVER", "Ersatzfahrer · 1 Mitglied", false), (firmen[1].Label, firmen[1].Role, firmen[1].Detail, firmen[1].AdminVisit));

        // The answer has no terms block, so the default credit terms are checked below.
        s.Answer("GET", "api/companies/gruendung", """
            {"forms":[{"id":"GMBH","name":"GmbH","fee":25000,"hint":"Haftung","canInvite":true},{"id":"SOLO"}],
             "countries":[{"code":"DE","name":"Deutschland","cities":[{"name":"Berlin","price":20000}]},{"code":"AT"}]}
            """);
        var gruendung = await api.GetGruendungAsync();
        // A form given only by id gets an empty name and hint, fee 0 and canInvite false.
        Assert.Equal([new RechtsformInfo("GMBH", "GmbH", 25000, "Haftung", true), new RechtsformInfo("SOLO", "", 0, "", false)], gruendung!.Forms);
        // Ein Land ohne Namen heißt wie sein Kürzel; fehlende Kreditbedingungen nehmen die Standardwerte.
        Assert.Equal(("AT", 0), (gruendung.Countries[1].Name, gruendung.Countries[1].Cities.Count));
        // With no "terms" in the answer, the record holds 0.1, 52 and 168.
        Assert.Equal(new KreditBedingungen(0.1, 52, 168), gruendung.Terms);

        // The answer's company has an id and tag but no name, while the fee, branch and loan
        // values sit at the top level.
        s.Answer("POST", "api/companies", """{"company":{"id":"c9","tag":"NL"},"fee":5000,"branch":{"city":"Berlin","price":20000},"loan":{"rate":300,"months":52}}""");
        // A tag of only blanks is left out of the body, and the home city " Berlin " is sent
        // trimmed.
        var neu = await api.FoundAsync("Nordlicht", "  ", "FIRMA", "Fracht", " Berlin ");
        Assert.Equal("""{"name":"Nordlicht","kind":"FIRMA","purpose":"Fracht","homeCity":"Berlin"}""", Body(s, "POST", "api/companies"));
        Assert.True(neu.Result.Success);
        // The name "Nordlicht" comes from the argument because the answer has none; the role is
        // OWNER with the values 1 and 0.
        Assert.Equal(new Membership("c9", "Nordlicht", "NL", "OWNER", 1, 0), neu.Company);
        // Fee comes from "fee", city and price from "branch", and rate and months from "loan".
        Assert.Equal((5000, "Berlin", 20000, 300, 52), (neu.Fee, neu.City, neu.Price, neu.Rate, neu.Months));
        // Erfolg ohne Kennung zählt als Fehlschlag.
        s.Answer("POST", "api/companies", """{"company":{"name":"Nordlicht"}}""");
        neu = await api.FoundAsync("Nordlicht", " nl ", "FIRMA", "Fracht", "Berlin");
        // The tag is trimmed but keeps its case: " nl " is sent as "nl".
        Assert.Equal("nl", JsonDocument.Parse(Body(s, "POST", "api/companies")!).RootElement.GetProperty("tag").GetString());
        // Although the status is a success, a company without an id yields a failed result with
        // the fixed text and no Company.
        Assert.Equal((ApiResult.Fail("Der Betrieb kam ohne Kennung zurück."), null), (neu.Result, neu.Company));
    }

    /// <summary>
    /// Covers reading a company, upgrading, renaming, the Discord webhook, API keys, the change
    /// history and closing. It also counts TokenRejected events to see which 401 answers raise
    /// them.
    /// </summary>
    [Fact]
    public async Task C29_CompanySettingsAndLifecycle()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        var abgewiesen = 0;
        // The handler counts how often the client reports a refused token, so the test can compare
        // that count after different 401 answers.
        api.TokenRejected += () => abgewiesen++;
        // Only pannenAn is given, as false, and the kind and role are missing.
        s.Answer("GET", "api/companies/c1", """{"company":{"id":"c1","name":"Nordlicht","pannenAn":false,"memberCount":2}}""");
        var firma = await api.GetCompanyAsync("c1");
        // Ohne Art eine Spedition, ohne Rolle Fahrer; ein fehlender Schalter ist an, nur ein ausdrückliches false schaltet ab.
        Assert.Equal(("FIRMA", "Spedition", "DRIVER", false, 2), (firma!.Kind, firma.KindName, firma.Role, firma.IsSolo, firma.MemberCount));
        // VerpflegungAn and LenkzeitAn are missing and so read as true; PannenAn is false because
        // the answer says so.
        Assert.Equal((true, false, true), (firma.VerpflegungAn, firma.PannenAn, firma.LenkzeitAn));

        s.Answer("POST", C1 + "umwandeln", "{}");
        // Success comes back as the pair (true, "") with an empty message.
        Assert.Equal((true, ""), await api.UpgradeCompanyAsync("c1"));
        // The upgrade sends an empty JSON object rather than no body.
        Assert.Equal("{}", Body(s, "POST", C1 + "umwandeln"));
        // Registering a new answer for the same method and path replaces the earlier one, as the
        // changed result on the next line shows.
        s.Answer("POST", C1 + "umwandeln", "{}", 401);
        // A 401 here yields the fixed expiry text and raises TokenRejected, which brings the
        // counter from 0 to 1.
        Assert.Equal((false, "Die Anmeldung ist abgelaufen."), await api.UpgradeCompanyAsync("c1"));
        Assert.Equal(1, abgewiesen);

        // Name and tag are trimmed before the PATCH; this also leaves a "{}" answer registered for
        // PATCH on the company path.
        Assert.Equal("""{"name":"Neu","tag":"NEU"}""", await Senden(s, "PATCH", "api/companies/c1", () => api.FirmaUmbenennenAsync("c1", " Neu ", " NEU ")));
        // Der Webhook ist gespeichert, was auch der Test bei Discord sagt; nur die Meldung unterscheidet sich.
        Assert.Equal(ApiResult.Ok(""), await api.SetDiscordWebhookAsync("c1", " https://discord.test/hook "));
        // The webhook URL is trimmed before it is sent.
        Assert.Equal("""{"discordWebhookUrl":"https://discord.test/hook"}""", Body(s, "PATCH", "api/companies/c1"));
        s.Answer("PATCH", "api/companies/c1", """{"discordTest":{"ok":false}}""");
        // discordTest.ok false keeps the result successful and only changes the message.
        Assert.Equal(ApiResult.Ok("Gespeichert, aber Discord hat nicht geantwortet."), await api.SetDiscordWebhookAsync("c1", "https://discord.test/hook"));

        s.Answer("POST", C1 + "api-keys", """{"token":"k-123"}""");
        // The key is read from "token" in the answer.
        Assert.Equal("k-123", await api.CreateApiKeyAsync("c1", "Bot"));
        // Hier meldet eine 401 kein abgewiesenes Token.
        s.Answer("POST", C1 + "api-keys", "{}", 401);
        // On failure the key is null; the counter check below shows that this 401 did not raise
        // TokenRejected.
        Assert.Null(await api.CreateApiKeyAsync("c1", "Bot"));
        Assert.Equal(1, abgewiesen);

        s.Answer("GET", C1 + "history", """
            {"entries":[{"id":"h1","createdAt":"2026-03-01T10:00:00Z","actorName":"Mira","before":{"name":"Alt"},"after":{"name":"Neu"}}],"nextCursor":"n2","catalogue":[{"key":"pay","group":"Geld","label":"Auszahlen"}]}
            """);
        // The cursor is URL-encoded, so the blank becomes %20.
        var verlauf = await api.GetCompanyHistoryAsync("c1", "a b");
        Assert.Equal("/api/companies/c1/history?cursor=a%20b", LetzterPfad(s));
        // before and after are kept as JSON elements keyed by field name and read with GetString.
        Assert.Equal(("Mira", "Alt", "Neu"), (verlauf.Entries[0].ActorName, verlauf.Entries[0].Before["name"].GetString(), verlauf.Entries[0].After["name"].GetString()));
        // DisplayLabel of a catalogue entry uses its "label" text, "Auszahlen".
        Assert.Equal(("n2", "Auszahlen"), (verlauf.NextCursor, verlauf.Catalogue[0].DisplayLabel));
        // No answer is registered for c2, and this call throws InvalidOperationException instead
        // of returning an empty history.
        await Assert.ThrowsAsync<InvalidOperationException>(() => api.GetCompanyHistoryAsync("c2"));
        // Closing the company is a DELETE without a body.
        Assert.Null(await Senden(s, "DELETE", "api/companies/c1", () => api.CloseCompanyAsync("c1")));
    }

    /// <summary>
    /// Covers the member list and role change, company ranks and their create, assign and delete
    /// calls.
    /// </summary>
    [Fact]
    public async Task C30_MembersRolesAndRanks()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // u2 carries only its id to show every member default.
        s.Answer("GET", C1 + "members", """
            {"members":[{"userId":"u1","displayName":"Mira","isAdmin":true,"role":"OWNER","jobs":4,"distanceKm":900,"revenue":5000,
              "rank":{"name":"Fernfahrer","level":3,"xp":200,"toNext":300,"next":{"name":"Profi"}},"live":{"truck":"Scania R","parked":true},
              "wageMode":"PER_KM","wageValue":1.5},{"userId":"u2"}]}
            """);
        var mitglieder = await api.GetMembersAsync("c1");
        // isAdmin adds "[ADMIN] " to the display name; the rank name comes from rank.name and the
        // distance from distanceKm.
        Assert.Equal(("[ADMIN] Mira", "OWNER", "Fernfahrer", 900), (mitglieder[0].DisplayName, mitglieder[0].Role, mitglieder[0].RankName, mitglieder[0].DistanceKm));
        // The bar goes up to xp plus toNext: 200 + 300 gives "200 / 500 XP"; NextLabel takes the
        // name of rank.next.
        Assert.Equal(("200 / 500 XP", "Profi"), (mitglieder[0].Rank!.Progressed, mitglieder[0].Rank!.NextLabel));
        // The truck name and parked:true come from "live"; the third value is false because the
        // answer does not give it.
        Assert.Equal(new MemberLive("Scania R", true, false), mitglieder[0].Live);
        // PER_KM with wageValue 1.5 shows as an own contract with a German decimal comma: "1,5 €
        // je km".
        Assert.Equal("Eigener Vertrag: 1,5 € je km", mitglieder[0].VertragText);
        // Ohne Angaben: Fahrer, die Standardfarbe, nicht unterwegs, der Platzhalter-Rang.
        Assert.Equal(("", "DRIVER", "#FF6B1A", false, false), (mitglieder[1].DisplayName, mitglieder[1].Role, mitglieder[1].Accent, mitglieder[1].IsLive, mitglieder[1].HatVertrag));
        // A member without a rank gets the shared RankInfo.Unknown instance itself, checked by
        // reference.
        Assert.Same(RankInfo.Unknown, mitglieder[1].Rank);
        Assert.Equal("""{"role":"MANAGER"}""", await Senden(s, "PATCH", C1 + "members/u2", () => api.SetMemberRoleAsync("c1", "u2", "MANAGER")));

        // r1 has one member and two permissions; r2 gives neither, and the answer has no mayAssign
        // or catalogue.
        s.Answer("GET", C1 + "ranks", """
            {"ranks":[{"id":"r1","name":"Disponent","color":"#0af","permissions":["pay","plan"],"_count":{"members":1}},{"id":"r2","name":"Azubi","color":"#888"}],"mayManage":true}
            """);
        var raenge = await api.GetCompanyRanksAsync("c1");
        // The counts come from _count.members and the size of permissions; zero uses the plural
        // "Mitglieder".
        Assert.Equal(["1 Mitglied · 2 Rechte", "0 Mitglieder · 0 Rechte"], raenge.Ranks.Select(r => r.Detail));
        // A missing mayAssign is false, and a missing catalogue is an empty array.
        Assert.Equal((true, false, 0), (raenge.MayManage, raenge.MayAssign, raenge.Catalogue.Length));
        // As with the history, no answer for c2 makes the rank call throw rather than return
        // empty.
        await Assert.ThrowsAsync<InvalidOperationException>(() => api.GetCompanyRanksAsync("c2"));
        // A null rank id creates a rank by POST on the ranks path, and the body carries no id.
        Assert.Equal("""{"name":"Disponent","color":"#0af","permissions":["pay"]}""", await Senden(s, "POST", C1 + "ranks", () => api.SaveCompanyRankAsync("c1", null, "Disponent", "#0af", ["pay"])));
        // Assigning a rank is a PUT on ranks/members/{userId} with only the rank id.
        Assert.Equal("""{"rankId":"r1"}""", await Senden(s, "PUT", C1 + "ranks/members/u2", () => api.AssignCompanyRankAsync("c1", "u2", "r1")));
        s.Answer("DELETE", C1 + "ranks/r2", """{"error":{"message":"Der Rang ist noch vergeben."}}""", 409);
        // The 409 body has an error message, and that server text is used instead of a fixed one.
        Assert.Equal(ApiResult.Fail("Der Rang ist noch vergeben."), await api.DeleteCompanyRankAsync("c1", "r2"));
    }

    /// <summary>
    /// Covers the fleet overview with trucks, trailers, loans, financing offers and trucks on the
    /// road, plus buying, parking and selling trucks.
    /// </summary>
    [Fact]
    public async Task C31_FleetTrucksTrailersAndLoans()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // The loan gives no rate interval, and the second financing offer gives only a model and a
        // duration.
        s.Answer("GET", C1 + "fleet", """
            {"trucks":[{"id":"t1","brand":"Volvo","model":"FH","plate":"B-NL 1","driver":{"id":"u1","displayName":"Mira"}}],
             "trailers":[{"id":"a1","name":"Koffer","capacityKg":24000}],
             "loans":[{"id":"l1","note":"MAN TGX","remaining":5000,"monthlyRate":500,"months":12,"paidMonths":12}],
             "financing":[{"months":12,"offers":[{"modelId":"m1","downPayment":1000,"monthlyRate":800},{"modelId":"m2","durationDays":28}]}],
             "onTheRoad":[{"driver":{"displayName":"Jo"},"truck":"Scania R"}],"balance":120000}
            """);
        var flotte = await api.GetFleetAsync("c1");
        var lkw = flotte!.Trucks.Single();
        // Name joins brand and model; a missing status reads as ACTIVE, and the missing parts
        // field stays null.
        Assert.Equal(("Volvo FH", "ACTIVE", "u1", "Mira", null), (lkw.Name, lkw.Status, lkw.DriverId, lkw.DriverName, lkw.Teile));
        // A trailer without a kind is CURTAIN; capacityKg 24000 is shown as "24 t Nutzlast".
        Assert.Equal(("CURTAIN", "24 t Nutzlast"), (flotte.Trailers[0].Kind, flotte.Trailers[0].CapacityText));
        // Ohne Ratenabstand gelten 56 Stunden; die letzte Rate zählt nicht über die Laufzeit hinaus.
        var kredit = flotte.Loans.Single();
        // 12 of 12 months paid shows as "Rate 12 von 12"; the 56 hours split into 2 days and 8
        // hours (2 × 24 + 8).
        Assert.Equal(("OPEN", 56, "Rate 12 von 12", "500 € je Rate, alle 2 Tage 8 Std."), (kredit.Status, kredit.IntervalHours, kredit.ProgressText, kredit.RateText));
        // Die Angebote aller Laufzeiten in einer Liste, jedes mit der Laufzeit seiner Gruppe.
        Assert.Equal(["1.000 € Anzahlung · 12 × 800 €", "0 € Anzahlung · 12 × 0 €"], flotte.FinancingOffers.Select(o => o.Text));
        // The driver name is read from onTheRoad[].driver.displayName.
        Assert.Equal(("Jo", "steht bereits im Hof"), (flotte.OnTheRoad[0].DriverName, flotte.OnTheRoad[0].BuyLabel));
        // Balance is a long; a missing plate prefix is an empty string.
        Assert.Equal((120000L, ""), (flotte.Balance, flotte.PlatePrefix));
        // Unlike the history and ranks calls, the fleet call returns null for c2 instead of
        // throwing.
        Assert.Null(await api.GetFleetAsync("c2"));

        // The plate is trimmed before it is sent along with the model id.
        Assert.Equal("""{"modelId":"m1","plate":"B-NL 2"}""", await Senden(s, "POST", C1 + "fleet", () => api.BuyTruckAsync("c1", "m1", " B-NL 2 ")));
        // Ohne Fahrer wird der Lkw abgestellt: ein leerer Body.
        Assert.Equal("{}", await Senden(s, "POST", C1 + "fleet/t1/assign", () => api.AssignTruckAsync("c1", "t1", null)));
        s.Answer("DELETE", C1 + "fleet/t1", "{}", 404);
        // A 404 without a message gives the fixed text "Nicht gefunden.".
        Assert.Equal(ApiResult.Fail("Nicht gefunden."), await api.SellTruckAsync("c1", "t1"));
    }

    /// <summary>
    /// Covers the contract board with its filters, creating, scheduling and accepting contracts,
    /// the city search and the payout suggestion.
    /// </summary>
    [Fact]
    public async Task C32_ContractBoardAndDispatch()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // k1 is a running convoy contract with truck, trailer and delivery window; k2 gives only a
        // target city and originAny.
        s.Answer("GET", C1 + "contracts", """
            {"contracts":[{"id":"k1","game":"ATS","fromCity":"Berlin","toCity":"Hamburg","status":"ACCEPTED","truckPlate":"B-1","trailerPlate":"T-2",
              "windowText":"08–10 Uhr","windowState":"OFFEN","driver":{"id":"u1","displayName":"Mira"},"convoyId":"v1"},{"id":"k2","toCity":"Köln","originAny":true}]}
            """);
        // The query always starts with limit=100, followed by status and mine=true in that order.
        var tafel = await api.GetContractsAsync("c1", "OPEN", onlyMine: true);
        Assert.Equal("/api/companies/c1/contracts?limit=100&status=OPEN&mine=true", LetzterPfad(s));
        // ACCEPTED shows as "unterwegs", the two plates are joined with " + ", and window state
        // OFFEN maps to the key "Good"; a convoyId makes it a convoy.
        Assert.Equal(("Berlin → Hamburg", "unterwegs", "B-1 + T-2", "Rampe 08–10 Uhr", "Good", true), (tafel[0].StreckeText, tafel[0].StatusName, tafel[0].RigText, tafel[0].WindowLabel, tafel[0].WindowKey, tafel[0].IsConvoy));
        // The defaults are ETS2, OPEN, OHNE and STANDARD; with only a target city the route reads
        // "nach Köln", and without plates the rig text is empty.
        Assert.Equal(("ETS2", "OPEN", "OHNE", "STANDARD", "nach Köln", ""), (tafel[1].Game, tafel[1].Status, tafel[1].WindowState, tafel[1].CargoClass, tafel[1].StreckeText, tafel[1].RigText));

        // Beliebiger Start ersetzt die Startstadt; eine Frist von 0 Stunden fällt weg, ein Fenster von 0 nicht.
        Assert.Equal("cargo=Stahl distanceKm=290 game=ETS2 originAny=True payout=5000 penalty=1000 toCity=Hamburg truckId=t1 weightKg=20000 windowHours=0",
            Felder(await Senden(s, "POST", C1 + "contracts", () => api.CreateContractAsync("c1", " Berlin ", " Hamburg ", " Stahl ", 20000, 290, 5000, 1000, 0, null, "ETS2",
                truckId: "t1", originAny: true, windowHours: 0))));
        // The planned start and the duration go out as plannedStartGame and plannedMinutes.
        Assert.Equal("""{"plannedStartGame":600,"plannedMinutes":90}""", await Senden(s, "PATCH", C1 + "contracts/k1", () => api.ScheduleContractAsync("c1", "k1", 600, 90)));
        // Starting a convoy posts an empty JSON object.
        Assert.Equal("{}", await Senden(s, "POST", C1 + "contracts/k1/convoy", () => api.ConvoyContractAsync("c1", "k1")));
        s.Answer("POST", C1 + "contracts/k1/accept", """{"error":{"message":"Schon vergeben."}}""", 409);
        // The 409 message from the server becomes the failure text.
        Assert.Equal(ApiResult.Fail("Schon vergeben."), await api.AcceptContractAsync("c1", "k1"));

        s.Answer("GET", C1 + "contracts/cities", """{"cities":[{"name":"Berlin","country":"DE"}]}""");
        // The search term is trimmed before it is sent, and the answer gives one City record.
        Assert.Equal(new City("Berlin", "DE"), (await api.GetCitiesAsync("c1", " Ber lin ")).Single());
        // limit=200 comes before q, and the inner blank is encoded as %20.
        Assert.Equal("/api/companies/c1/contracts/cities?limit=200&q=Ber%20lin", LetzterPfad(s));
        s.Answer("GET", C1 + "contracts/suggest", """{"suggestion":{"distanceKm":290,"payout":5000,"ratePerKm":17.24}}""");
        // A null start city is passed on purpose; cargo is trimmed.
        var vorschlag = await api.SuggestAsync("c1", null!, "Hamburg", cargo: " Stahl ");
        // A null start is sent as an empty from=, and weightKg=0 is always included.
        Assert.Equal("/api/companies/c1/contracts/suggest?from=&to=Hamburg&weightKg=0&cargo=Stahl", LetzterPfad(s));
        // ratePerKm is read as a decimal; without a basis, the value is "startwert" and its label
        // "Startwert".
        Assert.Equal((17.24m, "startwert", "Startwert"), (vorschlag!.RatePerKm, vorschlag.Basis, vorschlag.BasisLabel));
    }

    /// <summary>
    /// Covers the freight market with its economy block, return loads, taking offers and chained
    /// contracts.
    /// </summary>
    [Fact]
    public async Task C33_FreightMarketReturnLoadsAndChains()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        var abgewiesen = 0;
        api.TokenRejected += () => abgewiesen++;
        // o1 has costs, duration and empty run; o2 has only its hours left.
        s.Answer("GET", C1 + "contracts/market", """
            {"offers":[{"id":"o1","fromCity":"Berlin","toCity":"Hamburg","cargo":"Stahl","payout":1000,"hoursLeft":47,"net":750,
              "costs":[{"label":"Diesel","amount":-200},{"type":"MAUT","amount":-50},{"amount":-10}],"minutes":75,"netPerHour":600,"anfahrtKm":12},{"id":"o2","hoursLeft":5}],
             "economy":{"dieselPrice":1.789,"freightFactor":1.1},"standort":"Berlin"}
            """);
        // The result is a tuple of offers, economy and location; the location is trimmed before it
        // goes into the query.
        var (angebote, lage, standort) = await api.GetMarketWithEconomyAsync("c1", " Berlin ");
        Assert.Equal("/api/companies/c1/contracts/market?from=Berlin", LetzterPfad(s));
        var angebot = angebote[0];
        // 47 hours show as whole days, "noch 1 Tage"; 75 minutes become "1 h 15 min" behind the
        // hourly rate of 600 €.
        Assert.Equal(("noch 1 Tage", "600 €/h · 1 h 15 min", "12 km leer bis Berlin", "bleibt 750 €"), (angebot.Left, angebot.RateText, angebot.AnfahrtText, angebot.NetText));
        // Ein Posten ohne Bezeichnung heißt wie seine Art, ohne beides "?".
        Assert.Equal(["Diesel", "MAUT", "?"], angebot.Costs!.Select(c => c.Label));
        // Under a day, hours are shown ("noch 5 h"); without netPerHour the rate text is empty.
        Assert.Equal(("noch 5 h", ""), (angebote[1].Left, angebote[1].RateText));
        // Diesel 1.789 is rounded to "1,79 €/l"; a freight factor of 1.1 gives "Frachtlage
        // normal".
        Assert.Equal(("Diesel 1,79 €/l · Frachtlage normal", "Berlin"), (lage!.Text, standort));

        s.Answer("GET", C1 + "contracts/market/rueckfracht", """{"offer":{"id":"o3","fromCity":"Hamburg","toCity":"Berlin"}}""");
        // The route joins fromCity and toCity with an arrow.
        Assert.Equal("Hamburg → Berlin", (await api.GetRueckfrachtAsync("c1", " Hamburg "))!.Route);
        // The city is trimmed and sent as the city query parameter.
        Assert.Equal("/api/companies/c1/contracts/market/rueckfracht?city=Hamburg", LetzterPfad(s));
        // Ohne Stadt keine Anfrage, also kein Angebot.
        Assert.Null(await api.GetRueckfrachtAsync("c1", "  "));

        s.Answer("POST", C1 + "contracts/market/o1/take", "{}");
        // Taking an offer reports its own fixed success message.
        Assert.Equal(ApiResult.Ok("Vom Markt genommen."), await api.TakeOfferAsync("c1", "o1"));
        // Taking an offer posts an empty JSON object.
        Assert.Equal("{}", Body(s, "POST", C1 + "contracts/market/o1/take"));
        // Eine 401 beim Nehmen zeigt den Text des Servers und meldet kein abgewiesenes Token.
        s.Answer("POST", C1 + "contracts/market/o2/take", """{"error":{"message":"Nicht angemeldet."}}""", 401);
        // The message comes from the error body, not from the fixed 401 text used when upgrading
        // the company.
        Assert.Equal(ApiResult.Fail("Nicht angemeldet."), await api.TakeOfferAsync("c1", "o2"));
        // The counter stays 0: this 401 did not raise TokenRejected.
        Assert.Equal(0, abgewiesen);

        s.Answer("GET", C1 + "contracts/chains", """
            {"chains":[{"chainId":"ch1","legCount":1,"stops":["Berlin","Hamburg","Kiel"],"payout":900,"distanceKm":300,"legs":[{"id":"k1"}]}]}
            """);
        var kette = (await api.GetChainsAsync("c1")).Single();
        // Stops are joined with "  →  " (blanks around the arrow); legCount 1 uses the singular
        // "Etappe"; a chain without a driver says it is unassigned.
        Assert.Equal(("Berlin  →  Hamburg  →  Kiel", "1 Etappe · 300 km · 900 €", "Noch niemandem zugewiesen"), (kette.Path, kette.Summary, kette.DriverLabel));
        s.Answer("POST", C1 + "contracts/k1/chain", """{"chain":{"chainId":"ch2","driverName":"Mira"},"next":[{"id":"o4"}]}""");
        var (ergebnis, neu, weiter) = await api.StartChainAsync("c1", "k1");
        // Starting a chain returns the result message, the new chain with its driver name, and the
        // next offers from "next".
        Assert.Equal((ApiResult.Ok("Kette begonnen."), "Mira", "o4"), (ergebnis, neu!.DriverLabel, weiter.Single().Id));
        var (fehlt, keine, nichts) = await api.GetChainAsync("c1", "ch9");
        // No answer is registered for ch9, and the call gives a failure with the fixed text, no
        // chain and an empty list.
        Assert.Equal((ApiResult.Fail("Kette nicht gefunden."), null, 0), (fehlt, keine, nichts.Count));
        // Ohne Fahrer fällt das Feld weg (null wird nicht geschrieben).
        s.Answer("POST", C1 + "contracts/chains/ch1/assign", "{}");
        Assert.Equal(ApiResult.Ok("Der Kette einen Fahrer gegeben."), await api.AssignChainAsync("c1", "ch1", null));
        // The body is an empty object, so the null driver was not written.
        Assert.Equal("{}", Body(s, "POST", C1 + "contracts/chains/ch1/assign"));
    }

    /// <summary>
    /// Covers tenders: reading own and others' tenders, publishing one, and bidding, awarding and
    /// withdrawing.
    /// </summary>
    [Fact]
    public async Task C34_TendersPublishBidAwardWithdraw()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // t1 is awarded with two bids and one listed bid; t2 gives only a bid count and isMine.
        s.Answer("GET", C1 + "ausschreibungen/meine", """
            {"ausschreibungen":[{"id":"t1","fromCity":"Berlin","toCity":"Hamburg","cargo":"Stahl","weightKg":12000,
              "distanceKm":290,"status":"AWARDED","bids":2,"gebote":[{"id":"b1","companyId":"c1","amount":4000}]},
             {"id":"t2","bids":1,"isMine":true}]}
            """);
        // eigene: true adds "/meine" to the path.
        var eigene = await api.GetAusschreibungenAsync("c1", eigene: true);
        // Key data join cargo, distance and weight (12000 kg is "12 t"); AWARDED reads "vergeben"
        // and allows no more bids.
        Assert.Equal(("Stahl · 290 km · 12 t", "2 Gebote", "vergeben", false), (eigene[0].Eckdaten, eigene[0].GeboteText, eigene[0].StatusName, eigene[0].CanBid));
        // The bid amount is formatted in German: 4000 becomes "4.000 €".
        Assert.Equal("4.000 €", eigene[0].Gebote.Single().Betrag);
        // Ohne Status offen, ohne Gebotsliste eine leere; auf die eigene Ausschreibung wird nicht geboten.
        Assert.Equal(("OPEN", "offen", "1 Gebot", false, 0), (eigene[1].Status, eigene[1].StatusName, eigene[1].GeboteText, eigene[1].CanBid, eigene[1].Gebote.Count));
        // Without eigene the plain path is used, which has no answer in this test, and the list
        // comes back empty.
        Assert.Empty(await api.GetAusschreibungenAsync("c1"));
        Assert.Equal("/api/companies/c1/ausschreibungen", LetzterPfad(s));

        // The blank note and the trailing 0 do not appear in the body; the cities and cargo are
        // trimmed.
        Assert.Equal("""{"fromCity":"Berlin","toCity":"Hamburg","cargo":"Stahl","weightKg":12000,"distanceKm":290}""",
            await Senden(s, "POST", C1 + "ausschreibungen", () => api.AusschreibenAsync("c1", " Berlin ", " Hamburg ", " Stahl ", 12000, 290, " ", 0)));
        // The bid note is trimmed before it is sent.
        Assert.Equal("""{"amount":3900,"note":"Sofort"}""", await Senden(s, "POST", C1 + "ausschreibungen/t1/gebot", () => api.BietenAsync("c1", "t1", 3900, " Sofort ")));
        // Awarding sends only the id of the chosen bid.
        Assert.Equal("""{"bidId":"b1"}""", await Senden(s, "POST", C1 + "ausschreibungen/t1/vergeben", () => api.VergebenAsync("c1", "t1", "b1")));
        s.Answer("DELETE", C1 + "ausschreibungen/t1/gebot", "kein json", 500);
        // A 500 with a non-JSON body gives a fixed text that contains the status code.
        Assert.Equal(ApiResult.Fail("Der Server antwortete mit 500."), await api.GebotZurueckziehenAsync("c1", "t1"));
    }

    /// <summary>
    /// Covers the treasury with its transactions, salary settings and member balances, payouts, and
    /// reading and saving the salary settings.
    /// </summary>
    [Fact]
    public async Task C35_TreasuryPayoutsAndSalarySettings()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // w2 gives only an amount, and the rates block holds only the driver role.
        s.Answer("GET", C1 + "wallet", """
            {"balance":25000,"transactions":[{"id":"w1","amount":500,"type":"SALARY","jobId":"j1","createdAt":"2026-03-01T10:00:00Z"},{"id":"w2","amount":-100}],
             "settings":{"salaryMode":"PERCENT","damageDeduction":0.5,"rates":{"driver":{"percentRate":30,"perKmRate":2}}},
             "members":[{"userId":"u1","displayName":"Mira","balance":300}]}
            """);
        var kasse = await api.GetWalletAsync("c1");
        // Fields missing from the answer stay null in the record, which is why the expected value
        // passes null!.
        Assert.Equal(new WalletEntry("w1", 500, "SALARY", "j1", null!, Maerz), kasse!.Transactions[0]);
        // SALARY is shown as "Gehalt"; a missing type reads as ADJUSTMENT ("Korrektur"); the sign
        // of the amount decides IsCredit.
        Assert.Equal(("Gehalt", true, "ADJUSTMENT", "Korrektur", false), (kasse.Transactions[0].TypeName, kasse.Transactions[0].IsCredit,
            kasse.Transactions[1].Type, kasse.Transactions[1].TypeName, kasse.Transactions[1].IsCredit));
        // Roles missing from rates get zero rates, new(0, 0).
        Assert.Equal(new SalarySettings("PERCENT", new(30, 2), new(0, 0), new(0, 0), 0.5), kasse.Settings);
        // A member without a role is DRIVER.
        Assert.Equal(new MemberBalance("u1", "Mira", "DRIVER", 300), kasse.Members.Single());
        s.Answer("GET", C1 + "wallet", "{}", 403);
        // A 403 on the wallet gives null instead of a failure text.
        Assert.Null(await api.GetWalletAsync("c1"));

        // A note of only blanks is left out of the payout body.
        Assert.Equal("""{"userId":"u1","amount":250}""", await Senden(s, "POST", C1 + "wallet/payout", () => api.PayoutAsync("c1", "u1", 250, "  ")));
        // A given note is trimmed and follows userId and amount.
        Assert.Equal("""{"userId":"u1","amount":250,"note":"Bonus"}""", await Senden(s, "POST", C1 + "wallet/payout", () => api.PayoutAsync("c1", "u1", 250, " Bonus ")));

        // Ohne Einstellungsblock nichts; ein leerer Block ist der manuelle Lohn ohne Sätze.
        s.Answer("GET", C1 + "salary-settings", "{}");
        Assert.Null(await api.GetSalarySettingsAsync("c1"));
        s.Answer("GET", C1 + "salary-settings", """{"settings":{}}""");
        Assert.Equal(SalarySettings.Empty, await api.GetSalarySettingsAsync("c1"));
        // The body puts each role as an upper-case key beside the mode and deduction, not under a
        // "rates" object; the with-expression changes only the owner's rates to 50 and 0.
        Assert.Equal("""{"salaryMode":"PERCENT","damageDeduction":0.5,"DRIVER":{"percentRate":30,"perKmRate":2},"MANAGER":{"percentRate":0,"perKmRate":0},"OWNER":{"percentRate":50,"perKmRate":0}}""",
            await Senden(s, "PATCH", C1 + "salary-settings", () => api.SaveSalarySettingsAsync("c1", kasse.Settings with { Owner = new(50, 0) })));
    }

    /// <summary>
    /// Covers the ledger, obligations, monthly statements and the monthly report with buckets,
    /// trucks and drivers.
    /// </summary>
    [Fact]
    public async Task C36_BooksStatementsAndReport()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // Salaries -300 and penalties -50 turn into 300 and 50 below, and assigned 2 plus accepted
        // 3 gives 5 running contracts.
        s.Answer("GET", C1 + "ledger", """
            {"balance":1000,"fleetValue":90000,"netWorth":91000,"period":{"income":5000,"salaries":-300,"penalties":-50},"salariesPaid":300,
             "contracts":{"open":1,"assigned":2,"accepted":3,"delivered":4,"failed":1,"outstandingPayout":700}}
            """);
        // Löhne und Strafen als Beträge ohne Vorzeichen; zugewiesen und angenommen zählen zusammen als laufend.
        Assert.Equal(new CompanyLedger(1000, "", 90000, 91000, 5000, 300, 50, 300, 1, 5, 4, 1, 700), await api.GetLedgerAsync("c1"));

        // The first item has no kind and is one day overdue; the second is estimated and due in
        // one day.
        s.Answer("GET", C1 + "obligations", """
            {"week":{"items":[{"label":"Bußgeld","amount":1200,"daysLeft":-1},{"kind":"INSURANCE","label":"Haftpflicht","daysLeft":1,"estimated":true}],"total":1500},"total":1500}
            """);
        var pflichten = await api.GetObligationsAsync("c1");
        // A missing kind is MAIL; daysLeft -1 reads "seit 1 Tag überfällig" and marks the item
        // overdue.
        Assert.Equal(("MAIL", "seit 1 Tag überfällig", true), (pflichten.Week.Items[0].Kind, pflichten.Week.Items[0].WhenText, pflichten.Week.Items[0].IsOverdue));
        // daysLeft 1 reads "morgen"; Total is read as a long from the top-level total.
        Assert.Equal(("morgen", true, 1500L), (pflichten.Week.Items[1].WhenText, pflichten.HasAny, pflichten.Total));
        // With no answer for c2, the shared Obligations.Empty instance itself comes back.
        Assert.Same(Obligations.Empty, await api.GetObligationsAsync("c2"));

        s.Answer("GET", C1 + "months", """{"current":3,"months":[{"month":3,"name":"März 2026","isCurrent":true},{"month":2}]}""");
        // The current month gets " (laufend)" after its name; month 2 without a name is shown by
        // its German month name.
        Assert.Equal(["März 2026 (laufend)", "Februar"], (await api.GetCompanyMonthsAsync("c1")).Select(m => m.Label));
        s.Answer("GET", C1 + "statement", """
            {"month":3,"opening":100,"closing":250,"in":200,"out":-50,"net":150,"count":2,"entries":[{"id":"e1","amount":200,"type":"FREIGHT_INCOME"},{"id":"e2","amount":-50}]}
            """);
        var auszug = await api.GetCompanyStatementAsync("c1", 3);
        Assert.Equal("/api/companies/c1/statement?month=3", LetzterPfad(s));
        // Name comes from the month number (3 is "März"); without byType the grouping is empty.
        Assert.Equal(("März", 100L, 250L, 150L, 0), (auszug!.Name, auszug.Opening, auszug.Closing, auszug.Net, auszug.ByType.Count));
        // FREIGHT_INCOME shows as "Fracht", and a missing type falls back to "Korrektur".
        Assert.Equal(["Fracht", "Korrektur"], auszug.Entries.Select(e => e.TypeName));

        s.Answer("GET", C1 + "stats/auswertung", """
            {"month":4,"income":3000,"cost":1000,"profit":2000,"entries":5,
             "buckets":[{"id":"fracht","name":"Fracht","income":1000,"cost":400,"amount":600},{"id":"lohn","name":"Lohn","cost":300,"amount":-300}],
             "trucks":[{"id":"t1","plate":"B-NL 1","income":2000,"cost":500,"profit":1500,"distanceKm":1200,"jobs":1,"profitPerKm":1.25}],
             "drivers":[{"id":"u1","name":"Mira","profit":-20}],"months":[{"month":3,"name":"März"},{"month":4}]}
            """);
        // The month number goes into the query as month=4.
        var bericht = await api.GetAuswertungAsync("c1", 4);
        Assert.Equal("/api/companies/c1/stats/auswertung?month=4", LetzterPfad(s));
        // Month 4 without a name reads "April"; five entries mean there are bookings, and a profit
        // of 2000 means in plus.
        Assert.Equal(("April", true, true), (bericht!.MonthName, bericht.HatBuchungen, bericht.ImPlus));
        // A positive bucket amount gets a plus sign; with both income and cost, both are shown:
        // "1.000 € ein, 400 € aus".
        Assert.Equal(("+600 €", true, "1.000 € ein, 400 € aus"), (bericht.Buckets[0].BetragText, bericht.Buckets[0].HatBeides, bericht.Buckets[0].BeidesText));
        // A negative amount keeps its minus sign; with only a cost, the bucket is neither income
        // nor both.
        Assert.Equal(("-300 €", false, false), (bericht.Buckets[1].BetragText, bericht.Buckets[1].IstEinnahme, bericht.Buckets[1].HatBeides));
        var lkw = bericht.Trucks.Single();
        // A truck without a name is "?", but its plate makes HatKennzeichen true; one job and 1200
        // km give "1 Tour · 1.200 km", and profitPerKm 1.25 becomes "1,25 € je km".
        Assert.Equal(("?", true, "2.000 €", "500 €", "+1.500 €", "1 Tour · 1.200 km", "1,25 € je km"),
            (lkw.Name, lkw.HatKennzeichen, lkw.IncomeText, lkw.CostText, lkw.ProfitText, lkw.Detail, lkw.JeKmText));
        var fahrer = bericht.Drivers.Single();
        // A driver without a plate, jobs or distance gets "0 Touren · 0 km"; -20 is in minus, and
        // the per-km text stays empty.
        Assert.Equal(("", false, "-20 €", false, "0 Touren · 0 km", ""), (fahrer.Plate, fahrer.HatKennzeichen, fahrer.ProfitText, fahrer.ImPlus, fahrer.Detail, fahrer.JeKmText));
        Assert.Equal(["März", "April"], bericht.Months.Select(m => m.ToString()));
        // For c2 the shared Auswertung.Leer instance is returned.
        Assert.Same(Auswertung.Leer, await api.GetAuswertungAsync("c2"));
    }

    /// <summary>
    /// Covers the logbook with its filters and job details, company statistics, shift report,
    /// weekly history and customers.
    /// </summary>
    [Fact]
    public async Task C37_LogbookStatisticsAndCustomers()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // j2 gives only its id, to show the defaults of a logbook entry.
        s.Answer("GET", C1 + "jobs", """
            {"items":[{"id":"j1","game":"ATS","source":"TELEMETRY",
              "driver":{"displayName":"Mira"},"finishedAt":"2026-03-01T10:00:00Z","fuelCost":120,"companyIncome":4000},{"id":"j2"}],"total":2}
            """);
        // The start time carries a +02:00 offset and a search term with blanks around it.
        var fahrten = await api.GetJobsAsync("c1", 10, "u 1", new DateTimeOffset(2024, 5, 1, 10, 0, 0, TimeSpan.FromHours(2)), "  Berlin ");
        // The start is turned into UTC (10:00 +02:00 becomes 08:00Z), written with seven fraction
        // digits, and its colons are encoded as %3A; the search is trimmed.
        Assert.Equal("/api/companies/c1/jobs?pageSize=10&driverId=u%201&from=2024-05-01T08%3A00%3A00.0000000Z&search=Berlin", LetzterPfad(s));
        // fuelCost stays an int and companyIncome is read as a long.
        Assert.Equal(("ATS", "TELEMETRY", "Mira", Maerz, 120, 4000L), (fahrten[0].Game, fahrten[0].Source, fahrten[0].DriverName, fahrten[0].FinishedAt, fahrten[0].FuelCost, fahrten[0].CompanyIncome));
        // Missing game and source read as ETS2 and MANUAL, a missing driver as "?", and missing
        // numbers stay null.
        Assert.Equal(("ETS2", "MANUAL", "?", "", null, null), (fahrten[1].Game, fahrten[1].Source, fahrten[1].DriverName, fahrten[1].FromCity, fahrten[1].FuelCost, fahrten[1].CompanyIncome));

        // Eine Strecke braucht zwei Punkte; mit einem bleibt nur die Abrechnung.
        s.Answer("GET", C1 + "jobs/j1", """
            {"breakdown":{"company":{"lines":[{"label":"Fracht","amount":5000},{"type":"FUEL","amount":-120}],"income":5000,"cost":120,"net":4880},"driver":{"net":900}},
             "route":{"points":[[1,2]],"tracedMeters":10}}
            """);
        // The result is a pair of breakdown and route.
        var (abrechnung, strecke) = await api.GetJobDetailAsync("c1", "j1");
        // A line without a label uses its type, so the second line is "FUEL".
        Assert.Equal(["Fracht", "FUEL"], abrechnung.CompanyLines.Select(l => l.Label));
        // The driver block has only a net, so it has no lines; the single route point gives no
        // route.
        Assert.Equal((4880L, 0, 900L, null), (abrechnung.CompanyNet, abrechnung.DriverLines.Count, abrechnung.DriverNet, strecke));
        // No breakdown but two points and bounds, so only the route is filled this time.
        s.Answer("GET", C1 + "jobs/j1", """{"route":{"points":[[1,2],[3,4]],"bounds":{"minX":1,"maxX":3,"minZ":2,"maxZ":4},"tracedMeters":10}}""");
        (abrechnung, strecke) = await api.GetJobDetailAsync("c1", "j1");
        // A missing breakdown gives the shared JobBreakdown.Empty instance.
        Assert.Same(JobBreakdown.Empty, abrechnung);
        // MaxX and MaxZ come from the bounds object; tracedMeters is kept as given.
        Assert.Equal((2, 3.0, 4.0, 10), (strecke!.Points.Count, strecke.MaxX, strecke.MaxZ, strecke.TracedMeters));

        s.Answer("GET", C1 + "stats", """
            {"period":{"jobs":2,"distanceKm":600,"revenue":3000},"leaderboard":{"month":"März"},
             "perDriver":[{"rank":7,"driver":{"displayName":"Jo"}},{"rank":9}],"ranking":[{"place":1,"driver":{"displayName":"Mira"},"rank":"Profi","toNext":0}],
             "daily":[{"label":"Mo","revenue":1200,"isToday":true}]}
            """);
        // The period length is sent as days=7.
        var zahlen = await api.GetStatsAsync("c1", 7);
        Assert.Equal("/api/companies/c1/stats?days=7", LetzterPfad(s));
        // TotalJobs is 0 because the answer has no total; the period values and the leaderboard
        // month are read as given.
        Assert.Equal((0, 2, 600, "März"), (zahlen!.TotalJobs, zahlen.PeriodJobs, zahlen.PeriodDistanceKm, zahlen.LeaderboardMonth));
        // Die Plätze je Fahrer zählt der Client selbst, der Rang des Servers zählt dort nicht.
        Assert.Equal([new DriverStanding(1, "Jo", 0, 0, 0), new DriverStanding(2, "?", 0, 0, 0)], zahlen.PerDriver);
        // toNext 0 reads "höchster Rang"; place 1 is first, and ToString joins place, name and
        // rank.
        Assert.Equal(("höchster Rang", true, "1. Mira, Profi"), (zahlen.Ranking[0].NextText, zahlen.Ranking[0].IsFirst, zahlen.Ranking[0].ToString()));
        // A daily entry prints as its label and the German-formatted revenue.
        Assert.Equal("Mo: 1.200 €", zahlen.Daily[0].ToString());

        s.Answer("GET", C1 + "shift-report", """{"report":{"jobs":3,"distanceKm":900,"revenue":4000,"wage":800,"avgDamage":1.5}}""");
        // Without posten the report is fetched by GET, and avgDamage 1.5 is kept as a double.
        Assert.Equal(new Schichtbericht(3, 900, 4000, 800, 1.5), await api.GetShiftReportAsync("c1"));
        s.Answer("POST", C1 + "shift-report", """{"report":{"jobs":1},"posted":true}""");
        // posten: true switches to a POST on the same path; fields missing from the report read as
        // 0.
        Assert.Equal(new Schichtbericht(1, 0, 0, 0, 0), await api.GetShiftReportAsync("c1", posten: true));
        // With no answer for c2, the posted report is null.
        Assert.Null(await api.GetShiftReportAsync("c2", posten: true));

        s.Answer("GET", C1 + "verlauf", """{"weeks":[{"label":"KW 9","jobs":2},{}]}""");
        // An empty week object gives an empty label and zero counts.
        Assert.Equal([new VerlaufsWoche("KW 9", 2, 0, 0), new("", 0, 0, 0)], await api.GetVerlaufAsync("c1"));

        // The first customer is complete, the second empty; one tier and one framework contract
        // come alongside.
        s.Answer("GET", C1 + "jobs/kunden", """
            {"kunden":[{"name":"Stahlwerk","city":"Duisburg","tours":1,"late":2,"standing":150,"level":"Partner","bonus":5,"next":"Rahmen","nextTours":2,
              "lastAt":"2026-03-01T10:00:00Z"},{}],
             "stufen":[{"name":"Bekannt","ab":20,"tours":3,"bonus":2}],"vertraege":[{"name":"Stahlwerk"}]}
            """);
        var (kunden, stufen, vertraege) = await api.GetKundenAsync("c1");
        // One tour and the city make the detail; two late deliveries read "2× zu spät"; standing
        // 150 gives a bar width of 120.0, and the next level needs 2 more tours.
        Assert.Equal(("1 Tour · Duisburg", "2× zu spät", 120.0, true, "Bis Rahmen: noch 2 Touren", Maerz),
            (kunden[0].Detail, kunden[0].LateText, kunden[0].BarWidth, kunden[0].KannRahmenvertrag, kunden[0].NextText, kunden[0].LastAt));
        // An empty customer is "?" at level "Neu" with the plural "0 Touren" and the dim level key
        // "TextDim".
        Assert.Equal(("?", "Neu", "0 Touren", "TextDim"), (kunden[1].Name, kunden[1].Level, kunden[1].Detail, kunden[1].LevelKey));
        // The tier text joins tours, reputation and bonus in that order.
        Assert.Equal(("Bekannt: ab 3 Touren, Ansehen 20 · +2 %", "Stahlwerk"), (stufen.Single().Text, vertraege.Single().Name));
        var leer = await api.GetKundenAsync("c2");
        // For c2 all three lists come back empty, not null.
        Assert.Equal((0, 0, 0), (leer.Kunden.Count, leer.Stufen.Count, leer.Vertraege.Count));
    }

    /// <summary>
    /// Covers driver statistics for the own company, another user's statistics and the awards list.
    /// </summary>
    [Fact]
    public async Task C38_DriverStatisticsAndAwards()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // The season has started but has no tours yet, and only the "renn" block holds job counts.
        s.Answer("GET", C1 + "stats/driver", """
            {"driver":{"id":"u1","displayName":"Mira"},"rank":{"id":"fern","name":"Fernfahrer","level":2,"km":3000,"next":{"name":"Profi","km":4000},"toNext":1000,"progress":0.25},
             "totals":{"jobs":5,"distanceKm":3000},"best":{"longest":{"fromCity":"Berlin","toCity":"Rom","distanceKm":1500,"finishedAt":"2026-03-01T10:00:00Z"},"cleanJobs":4},
             "record":[{"label":"Rotlicht","fine":90,"createdAt":"2026-03-01T10:00:00Z"}],
             "season":{"name":"Frühling","started":true,"daysLeft":1},"fahrArt":"RENN","renn":{"jobs":5,"distanceKm":3000}}
            """);
        // The user id is URL-encoded into the userId query parameter.
        var werte = await api.GetDriverStatsAsync("c1", "u 1");
        Assert.Equal("/api/companies/c1/stats/driver?userId=u%201", LetzterPfad(s));
        // A missing role is DRIVER; clean jobs come from best.cleanJobs.
        Assert.Equal(("u1", "Mira", "DRIVER", 5, 3000, 4), (werte!.DriverId, werte.DisplayName, werte.Role, werte.Jobs, werte.DistanceKm, werte.CleanJobs));
        // toNext 1000 reads "noch 1.000 km bis Profi"; NextKm comes from next.km, 4000.
        Assert.Equal(("noch 1.000 km bis Profi", 50.0, 4000), (werte.Rank!.NextText, werte.Rank.BarWidth, werte.Rank.NextKm));
        // Missing cargo is an empty string and missing numbers are 0; finishedAt becomes Maerz.
        Assert.Equal(new BestJob("Berlin", "Rom", "", 1500, 0, 0, Maerz), werte.Longest);
        Assert.Equal(new OffenceInfo("Rotlicht", 90, Maerz), werte.Record!.Single());
        // A season without tours reads "noch keine Tour", and daysLeft 1 reads "letzter Tag".
        Assert.Equal(("noch keine Tour", "letzter Tag"), (werte.Season!.Text, werte.Season.RestText));
        // RENN shows as "Rennfahrer"; its jobs come from the "renn" block, and real jobs stay 0
        // without their own block.
        Assert.Equal(("Rennfahrer", 5, 0), (werte.FahrArtText, werte.RennJobs, werte.RealJobs));

        s.Answer("GET", "api/users/u1/statistik", "{}");
        var fremd = await api.GetFahrerStatistikAsync("u1");
        // An empty answer gives an empty id, DRIVER, no rank, no season and no driving style.
        Assert.Equal(("", "DRIVER", null, null, false), (fremd!.DriverId, fremd.Role, fremd.Rank, fremd.Season, fremd.HasFahrArt));
        // With no answer for u2, the result is null.
        Assert.Null(await api.GetFahrerStatistikAsync("u2"));

        s.Answer("GET", "api/users/me/auszeichnungen", """
            {"awards":[{"kind":"KM","name":"Tausender","earned":true},{"kind":"TOUR","name":"Hundert Touren","hint":"100 Touren fahren","progress":{"value":30,"target":100}}]}
            """);
        // A user id of only blanks requests the awards of "me", which is the path answered here.
        var orden = await api.GetAuszeichnungenAsync("  ");
        // An earned award is fully opaque and has no progress text.
        Assert.Equal((1.0, false, ""), (orden[0].Deckkraft, orden[0].HasFortschritt, orden[0].FortschrittText));
        // An open award is shown at 0.35 opacity; progress 30 of target 100 gives 0.3 and "30 von
        // 100".
        Assert.Equal((0.35, true, 0.3, "30 von 100"), (orden[1].Deckkraft, orden[1].HasFortschritt, orden[1].Fortschritt, orden[1].FortschrittText));
        Assert.Empty(await api.GetAuszeichnungenAsync("u2"));
        // A real user id is put into the path in place of "me".
        Assert.Equal("/api/users/u2/auszeichnungen", LetzterPfad(s));
    }

    /// <summary>
    /// Covers the live map with driver positions, branch halls and the freshness window.
    /// </summary>
    [Fact]
    public async Task C39_LiveMap()
    {
        await using var s = await StandIn.StartAsync();
        using var api = new ConvoyApiClient(s.Url, s.Token);
        // The second driver is an empty object, to show the defaults.
        s.Answer("GET", C1 + "map/live", """
            {"drivers":[{"userId":"u1","name":"Mira","accent":"#00AAFF","speedKmh":80,"onJob":true,"jobFrom":"Berlin","lat":52.5,"lon":13.4,"seenAt":"2026-03-01T10:00:00Z"},{}],
             "branches":[{"id":"h1","city":"Berlin","country":"DE","lat":52.5,"lon":13.4}],"freshMinutes":10}
            """);
        var karte = await api.GetLiveAsync("c1");
        // freshMinutes, accent, speed, job flag, latitude and seenAt are read as given.
        Assert.Equal((10, "#00AAFF", 80, true, 52.5, Maerz), (karte!.FreshMinutes, karte.Fahrer[0].Accent, karte.Fahrer[0].SpeedKmh, karte.Fahrer[0].OnJob, karte.Fahrer[0].Lat, karte.Fahrer[0].SeenAt));
        // Ein Fahrer ohne Angaben: ohne Name "?", die Standardfarbe, ohne Position.
        Assert.Equal(("", "?", "#FF6B1A", null, null), (karte.Fahrer[1].UserId, karte.Fahrer[1].Name, karte.Fahrer[1].Accent, karte.Fahrer[1].Lat, karte.Fahrer[1].Truck));
        // A branch becomes a LiveHalle record from its id, city, country and coordinates.
        Assert.Equal(new LiveHalle("h1", "Berlin", "DE", 52.5, 13.4), karte.Hallen.Single());
        // With no answer for c2, the live map is null.
        Assert.Null(await api.GetLiveAsync("c2"));
    }
}
