/*
 * Tests ConvoyApiClient against a local StandIn server. Each test starts its own server and
 * registers canned answers per method and path with Answer or AnswerBytes. It then calls client
 * methods and asserts both the parsed results and the requests the server logged. Unregistered
 * routes fail, so many asserts check how a client method turns a failure into null, an empty
 * value, a shared placeholder instance, an ApiResult failure or an exception. Request counts taken
 * before a batch of calls are passed to Log, so only that batch's wire form is compared.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SyvaVex.Tests;

/// <summary>ConvoyApiClient gegen den Stand-in: Profil, Karte, Fahrerleben, Post, Bank, Freunde, Ranglisten,
/// Kalender, Konvois und das Firmenverzeichnis (C13–C26).</summary>
public class ClientSocialLifeTests
{
    /// <summary>
    /// Builds a client bound to this server's URL and token; every test creates its own and
    /// disposes it with the server.
    /// </summary>
    private static ConvoyApiClient Api(StandIn s) => new(s.Url, s.Token);

    private static readonly JsonSerializerOptions Lesbar = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // Die geloggten Anfragen ab einer Stelle, je als "METHODE Pfad Body" (Body ohne \u-Escapes).
    private static string[] Log(StandIn s, int skip = 0) => s.Requests().Skip(skip)
        .Select(r => $"{r.Method} {r.Path} {(r.Body is { Length: > 0 } b ? JsonNode.Parse(b)!.ToJsonString(Lesbar) : "")}".TrimEnd()).ToArray();

    /// <summary>
    /// Covers profile media: decorations fetched per id, a backdrop uploaded as raw bytes, read and
    /// removed, and the driver card shared with or without a company.
    /// </summary>
    [Fact]
    public async Task C13_ProfileMedia_DecorationsBackdropAndDriverCard()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        s.AnswerBytes("GET", "api/users/u1/decorations/stern", [1, 2]);
        // The body is 384 * 1024 + 1 = 393,217 bytes, one byte past 384 KiB, so it sits just
        // beyond the size the test expects the client to drop.
        s.AnswerBytes("GET", "api/users/u1/decorations/riesig", new byte[384 * 1024 + 1]);
        // Doppelte Ids werden einmal geholt, eine ungültige Id nie, ein zu großes oder fehlendes Bild übergangen.
        var design = new AppearanceDesign(Decorations: [new("stern"), new("stern"), new("../x"), new("riesig"), new("fehlt")]);
        var deko = await api.GetDecorationsAsync("u1", design);
        // Of the five listed ids only "stern" has an answer that is both present and small enough,
        // so it is the single key returned.
        Assert.Equal(["stern"], deko.Keys);
        Assert.Equal([1, 2], deko["stern"]);
        // Three requests reach the server: "stern" once despite appearing twice, "riesig" and
        // "fehlt"; "../x" is never sent.
        Assert.Equal(3, s.Requests().Count);
        // A null design yields an empty dictionary rather than null, so callers can enumerate the
        // result without a check.
        Assert.Empty(await api.GetDecorationsAsync("u1", null));

        s.Answer("PUT", "api/users/me/backdrop", "{}");
        Assert.True((await api.UploadBackdropAsync([9, 8, 7])).Success);
        // The server sees exactly the three uploaded bytes, so the image is sent as the raw body
        // and not wrapped in JSON.
        Assert.Equal(3, s.Requests()[^1].BodyLength);
        s.AnswerBytes("GET", "api/users/u1/backdrop", [4]);
        Assert.Equal([4], await api.GetBackdropAsync("u1"));
        // No answer is registered for u2, so the server fails and the client turns that failure
        // into null.
        Assert.Null(await api.GetBackdropAsync("u2"));
        // The DELETE route has no answer, so removal reports a failed ApiResult instead of
        // throwing.
        Assert.False((await api.RemoveBackdropAsync()).Success);

        s.Answer("PUT", "api/users/me/fahrerkarte?companyId=c1", """{"url":"https://miralio.test/k.jpg","posted":true}""");
        // The result is built from "posted" and the presence of "url" in the answer, with an empty
        // message on success.
        Assert.Equal(new TeilenErgebnis(true, true, ""), await api.FahrerkarteTeilenAsync([1], "c1"));
        // Ohne Firma keine Query; hier fehlt die Antwort, also ein Fehlschlag mit der Meldung des Servers.
        var fehl = await api.FahrerkarteTeilenAsync([1], "");
        Assert.False(fehl.Success);
        Assert.Contains("No answer file", fehl.Message);
        // The logged path carries no query string, confirming that an empty company id leaves the
        // companyId parameter out.
        Assert.Equal("/api/users/me/fahrerkarte", s.Requests()[^1].Path);
    }

    /// <summary>
    /// Covers the per-client cache of driver photos, including remembered misses, and the channel
    /// lookup that keeps the server's hint when nothing is configured.
    /// </summary>
    [Fact]
    public async Task C13_DriverPhotosAreCachedAndTwitchLookupKeepsTheHint()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        s.AnswerBytes("GET", "fotos/fahrer 1.jpg", [5]);
        Assert.Equal([5], await api.GetFotoAsync("fahrer 1.jpg"));
        // The second call is served from the cache; the log at the end proves only one GET for
        // this name was made.
        Assert.Equal([5], await api.GetFotoAsync("fahrer 1.jpg"));
        // Ein fehlendes Foto wird auch gemerkt; ein Name mit ".." geht nie hinaus.
        Assert.Null(await api.GetFotoAsync("fehlt.jpg"));
        Assert.Null(await api.GetFotoAsync("fehlt.jpg"));
        Assert.Null(await api.GetFotoAsync("../geheim.jpg"));
        // Exactly two requests were made for five photo calls: one hit, one miss, and the ".."
        // name that never leaves the client.
        Assert.Equal(["GET /fotos/fahrer 1.jpg", "GET /fotos/fehlt.jpg"], Log(s));

        // The login "mira tv" is sent URL-encoded as mira%20tv in the query.
        s.Answer("GET", "api/twitch/kanal?login=mira%20tv", """{"configured":true,"channel":{"login":"miratv","live":true,"viewers":12}}""");
        var tw = await api.GetTwitchKanalAsync("mira tv");
        // Fields absent from the channel object default to empty strings and zero.
        Assert.Equal(new TwitchKanal("miratv", "", true, 12, 0, "", ""), tw!.Channel);
        // This answer is registered without a query string, yet the call below sends ?login=x and
        // receives it, so a query-less registration also serves requests that carry a query.
        s.Answer("GET", "api/twitch/kanal", """{"configured":false,"hint":"Kein Schlüssel"}""");
        Assert.Equal(new TwitchAntwort(false, null, "Kein Schlüssel"), await api.GetTwitchKanalAsync("x"));
    }

    /// <summary>
    /// Covers reading the personal map and the three PUT variants that open all countries, choose
    /// packs or choose countries.
    /// </summary>
    [Fact]
    public async Task C14_PersonalMap_ReadAndTheThreeSetters()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        // Without an answer the client returns the shared MeineKarte.Leer instance itself, checked
        // by reference, not an equal copy.
        Assert.Same(MeineKarte.Leer, await api.GetMeineKarteAsync());
        s.Answer("GET", "api/users/me/karte", """
            {"countries":[{"code":"DE","name":"Deutschland","chosen":true},{"code":"AT"}],
             "packs":[{"key":"base","name":"Grundspiel","fixed":true,"countries":["DE"],"cities":120,"chosen":true},{"key":"nord"}]}
            """);
        var karte = await api.GetMeineKarteAsync();
        Assert.False(karte.All);
        // The second country sends only its code, so its name defaults to empty and chosen to
        // false.
        Assert.Equal([new KartenLand("DE", "Deutschland", true), new KartenLand("AT", "", false)], karte.Countries);
        Assert.Equal(("Grundspiel", true, 120, true), (karte.Packs[0].Name, karte.Packs[0].Fixed, karte.Packs[0].Cities, karte.Packs[0].Chosen));
        Assert.Equal(["DE"], karte.Packs[0].Countries);
        // The second pack sends only its key, so name and text default to empty and its country
        // list to an empty list below.
        Assert.Equal(("nord", "", ""), (karte.Packs[1].Key, karte.Packs[1].Name, karte.Packs[1].Text));
        Assert.Empty(karte.Packs[1].Countries);

        s.Answer("PUT", "api/users/me/karte", """{"all":true}""");
        // Counting requests before the setters lets Log skip the earlier GETs and compare only the
        // three PUTs.
        var skip = s.Requests().Count;
        // Opening returns both the result and the map parsed from the answer, whose "all":true
        // sets All.
        var (ok, offen) = await api.KarteOeffnenAsync();
        Assert.True(ok.Success);
        Assert.True(offen.All);
        await api.KarteSetzenAsync(["base", "nord"]);
        await api.LaenderSetzenAsync(["DE"]);
        // All three setters use the same PUT route and differ only in the single property each
        // sends.
        Assert.Equal(["""PUT /api/users/me/karte {"all":true}""", """PUT /api/users/me/karte {"packs":["base","nord"]}""",
            """PUT /api/users/me/karte {"countries":["DE"]}"""], Log(s, skip));

        // Registering the same method and path again replaces the earlier answer, so the next PUT
        // gets this 400 error.
        s.Answer("PUT", "api/users/me/karte", """{"error":{"code":"leer","message":"Mindestens ein Land."}}""", 400);
        var (fehler, leer) = await api.LaenderSetzenAsync([]);
        // The failure message comes from error.message in the body, not from the status code.
        Assert.Equal(ApiResult.Fail("Mindestens ein Land."), fehler);
        Assert.Same(MeineKarte.Leer, leer);
    }

    /// <summary>
    /// Covers driver life: game clock, needs and shop, buying on credit and reporting a fuel stop,
    /// with placeholders for blocks the server leaves out.
    /// </summary>
    [Fact]
    public async Task C15_DriverLife_ClockNeedsShopAndFuelStop()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        // Before any answer is registered the life request fails and the client returns null.
        Assert.Null(await api.GetLifeAsync());
        s.Answer("GET", "api/life/clock", """{"gameMinutes":600,"month":3,"monthName":"März","day":4,"hour":10,"minute":5,"text":"4. März"}""");
        Assert.Equal(new GameClock(600, 3, "März", 4, 10, 5, "4. März"), await api.GetClockAsync());

        s.Answer("GET", "api/life", """
            {"life":{"thirst":30,"hunger":80,"rest":60,"penaltyPercent":5,"shortages":[{"need":"thirst","name":"Durst","value":30}],"fitThreshold":0},
             "balance":-50,"creditLimit":500,"available":450,"shop":[{"id":"water","name":"Wasser","price":2}],"dieselPrice":1.79}
            """);
        var life = await api.GetLifeAsync();
        // Ohne Uhr, Ruhe und Lenkzeit die Platzhalter; ohne Lenkzeit-Block gilt die Lenkzeit als abgeschaltet.
        Assert.Same(GameClock.Unknown, life!.Clock);
        Assert.Same(RestState.Unknown, life.Rest);
        Assert.StartsWith("Die Raststätte ist im Spiel.", life.Rest.Hint);
        Assert.Same(DrivingTime.None, life.Driving);
        Assert.True(life.LenkzeitOff);
        // Worst is 30, the lowest of thirst 30, hunger 80 and rest 60; the sent fitThreshold of 0
        // is read as 75, and FitBonusPercent is 3 though the server never sends it.
        Assert.Equal((30, 5, 75, 3, 30), (life.Life.Worst, life.Life.PenaltyPercent, life.Life.FitThreshold, life.Life.FitBonusPercent, life.Life.Shortages[0].Value));
        // The summary is derived from the single thirst shortage.
        Assert.Equal("Du bist durstig.", life.Life.Summary);
        // Available is taken as sent (450), matching balance -50 plus credit limit 500, and the
        // diesel price stays a double.
        Assert.Equal((-50L, 500L, 450L, 1.79), (life.Balance, life.CreditLimit, life.Available, life.DieselPrice));
        // An item without description or effect gets an empty text and an all-zero effect.
        Assert.Equal(new ShopItem("water", "Wasser", 2, "", new ShopEffect(0, 0, 0)), life.Shop[0]);

        s.Answer("POST", "api/life/shop", """{"balance":-52,"onCredit":true}""");
        var kauf = await api.BuyAsync("water", 2);
        Assert.True(kauf.Result.Success);
        // The purchase answer has no life object, so the shared DriverLife.Full instance is
        // returned.
        Assert.Same(DriverLife.Full, kauf.Life);
        Assert.Equal((-52L, true), (kauf.Balance, kauf.OnCredit));
        s.Answer("POST", "api/life/tankstelle", """{"ok":true,"neu":true,"message":"Tankstelle gemerkt."}""");
        var tank = await api.TankstelleMeldenAsync();
        // Ruhe stays null because the fuel stop answer carries no rest data.
        Assert.Null(tank.Ruhe);
        Assert.Equal("Tankstelle gemerkt.", tank.Message);
        // The purchase sends itemId and quantity; the fuel stop sends an empty JSON object rather
        // than no body.
        Assert.Equal(["""POST /api/life/shop {"itemId":"water","quantity":2}""", "POST /api/life/tankstelle {}"], Log(s)[^2..]);

        s.Answer("POST", "api/life/shop", """{"error":{"code":"limit","message":"Kein Kredit mehr."}}""", 402);
        // Called without a quantity; on a 402 the tuple holds the failure, a null life, a zero
        // balance and false for credit.
        Assert.Equal((ApiResult.Fail("Kein Kredit mehr."), (DriverLife?)null, 0L, false), await api.BuyAsync("water"));
    }

    [Fact]
    public async Task C16_DailyTasksWeeklyGoalsAndDiary()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        s.Answer("GET", "api/life/tagesaufgaben", """
            {"day":"2025-03-04","tasks":[{"key":"km","text":"Fahre Kilometer","unit":"km","target":200,"progress":50,"reward":300},
             {"key":"tour","target":1,"progress":0,"done":true}]}
            """);
        var auf = await api.GetTagesaufgabenAsync();
        // Erledigt is 1 because only the second task has done set.
        Assert.Equal(("2025-03-04", 1), (auf!.Day, auf.Erledigt));
        // 50 of a 200 km target gives "50 von 200 km" and 50 / 200 * 100 = 25.0 percent; a done
        // task shows "erledigt" instead of numbers.
        Assert.Equal(("Fahre Kilometer", "50 von 200 km", 25.0, "erledigt"), (auf.Tasks[0].Text, auf.Tasks[0].ProgressText, auf.Tasks[0].Percent, auf.Tasks[1].ProgressText));

        s.Answer("GET", "api/life/goal", """{"goal":{"week":10,"kind":"km","target":1000,"reward":5000,"progress":1500,"text":"Fahre diese Woche 1000 km","unit":"km"}}""");
        var ziel = await api.GetGoalAsync();
        // 1500 of 1000 km is capped at 100 percent while the text keeps the real 1500; Done stays
        // false because the answer has no done flag.
        Assert.Equal(("Fahre diese Woche 1000 km", 100.0, "1500 von 1000 km", false), (ziel!.Text, ziel.Percent, ziel.ProgressText, ziel.Done));
        s.Answer("GET", "api/life/goal", "{}");
        // An empty object without a goal yields null.
        Assert.Null(await api.GetGoalAsync());

        s.Answer("GET", "api/companies/c1/weekly-goal", """
            {"timeZone":"Europe/Berlin","current":{"week":"2025-W10","startsAt":"2025-03-03T00:00:00+01:00","endsAt":"2025-03-10T00:00:00+01:00",
             "target":10,"membersAtStart":3,"trips":4,"km":1200,"contributors":[{"userId":"u1","name":"Mira","trips":4,"km":1200}]},"history":[]}
            """);
        var firma = await api.GetCompanyGoalsAsync("c1");
        // CompletedAt is null when the current week has no completion time.
        Assert.Equal(("Europe/Berlin", "2025-W10", 4, (DateTimeOffset?)null), (firma.TimeZone, firma.Current.Week, firma.Current.Trips, firma.Current.CompletedAt));
        Assert.Equal(new CompanyContribution("u1", "Mira", 4, 1200), firma.Current.Contributors[0]);
        // Unlike most getters here, the company goal call throws InvalidOperationException when
        // the request for c9 fails.
        await Assert.ThrowsAsync<InvalidOperationException>(() => api.GetCompanyGoalsAsync("c9"));

        s.Answer("GET", "api/me/story", """
            {"driverName":"Mira","since":"2024-01-01T00:00:00Z","totalTrips":12,"totalKm":3400,"awardCount":2,
             "entries":[{"id":"job:1","kind":"trip","at":"2024-02-01T10:00:00Z","name":"Berlin → Hamburg","detail":"20 t","icon":"fa-route"}]}
            """);
        var story = await api.GetDriverStoryAsync();
        // TotalKm is a long, so the expected tuple uses 3400L.
        Assert.Equal(("Mira", 12, 3400L, "job:1"), (story.DriverName, story.TotalTrips, story.TotalKm, story.Entries[0].Id));
    }

    [Fact]
    public async Task C17_Mailbox_DefaultsTextsAndActions()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        s.Answer("GET", "api/me/mail", """
            {"mail":[{"id":"m1","kind":"PAYMENT_ORDER","status":"READ","sender":"Stadt","subject":"Bußgeld","fine":120,"dueGame":5000,
              "payer":"DRIVER","hasPlan":true,"installments":3,"installmentsPaid":1,"remaining":80,"createdAt":"2025-03-01T08:00:00Z"},{"id":"m2"}],
             "unread":1,"outstanding":120}
            """);
        var box = await api.GetMyMailAsync();
        Assert.Equal((1, 120L), (box!.Unread, box.Outstanding));
        var (m1, m2) = (box.Mail[0], box.Mail[1]);
        // PAYMENT_ORDER maps to its German kind name; READ with a running plan shows as plan
        // status, and a plan makes the due text "in Raten" whatever the current game minute.
        Assert.Equal(("Zahlungsaufforderung", "Ratenplan läuft", "in Raten", true), (m1.KindName, m1.StatusName, m1.DueTextAt(0), m1.DriverPays));
        // The plan text combines installmentsPaid 1, installments 3 and remaining 80.
        Assert.Equal("Ratenplan: 1 von 3 Raten gezahlt, noch 80 € offen", m1.PlanText);
        // A mail with only an id defaults to kind INFO, status UNREAD and payer COMPANY, and has
        // no plan text.
        Assert.Equal(("INFO", "UNREAD", "COMPANY", "Mitteilung", ""), (m2.Kind, m2.Status, m2.Payer, m2.KindName, m2.PlanText));
        Assert.True(m2.IsUnread);

        s.Answer("GET", "api/companies/c1/mail", """{"mail":[],"unread":0}""");
        Assert.Empty((await api.GetMailAsync("c1"))!.Mail);
        // The company mailbox for c2 has no answer and yields null.
        Assert.Null(await api.GetMailAsync("c2"));

        s.Answer("POST", "api/me/mail/m1/pay", "{}");
        s.Answer("POST", "api/companies/c1/mail/m3/installments", "{}");
        s.Answer("DELETE", "api/me/mail", "{}");
        var skip = s.Requests().Count;
        Assert.True((await api.PayMyMailAsync("m1")).Success);
        Assert.True((await api.RequestInstallmentsAsync("c1", "m3")).Success);
        Assert.True((await api.DeleteMyDoneMailAsync()).Success);
        // None of these actions sends a body, so each log line ends after the path.
        Assert.Equal(["POST /api/me/mail/m1/pay", "POST /api/companies/c1/mail/m3/installments", "DELETE /api/me/mail"], Log(s, skip));
        // Ein 403 ohne Meldung bekommt den festen Text.
        s.Answer("POST", "api/companies/c1/mail/m3/pay", "{}", 403);
        Assert.Equal(ApiResult.Fail("Dafür fehlt dir die Berechtigung."), await api.PayMailAsync("c1", "m3"));
    }

    [Fact]
    public async Task C18_BankAccountCardsAndStatements()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        s.Answer("GET", "api/bank?companyId=c1", """
            {"account":{"iban":"DE00 1234","holder":"Nordlicht"},"balance":1000,"creditLimit":500,"available":1500,
             "cards":[{"id":"k1","kind":"CREDIT","status":"PENDING","last4":"4242"},{"id":"k2"}],
             "transactions":[{"id":"t1","amount":-20,"counterparty":"Tankstelle","note":"Diesel"}]}
            """);
        var bank = await api.GetBankAsync("c1");
        Assert.Equal(("DE00 1234", 1500L), (bank!.Iban, bank.Available));
        // The pending card masks all sixteen digits even though last4 is sent.
        Assert.Equal(("Kreditkarte", "in Prüfung", "•••• •••• •••• ••••"), (bank.Cards[0].KindName, bank.Cards[0].StatusName, bank.Cards[0].Number));
        // A card with only an id defaults to a debit card that is active, with a fixed brand and
        // 0000 as its last four digits.
        Assert.Equal(("DEBIT", "ACTIVE", "Mastercard", "•••• •••• •••• 0000"), (bank.Cards[1].Kind, bank.Cards[1].Status, bank.Cards[1].Brand, bank.Cards[1].Number));
        // A transaction without type is an ADJUSTMENT; counterparty and note are joined with " ·
        // ", and the negative amount makes IsCredit false.
        Assert.Equal(("ADJUSTMENT", "Tankstelle · Diesel", false), (bank.Transactions[0].Type, bank.Transactions[0].Line, bank.Transactions[0].IsCredit));
        // Ohne Konto kein Ergebnis, auch wenn ein Stand mitkommt.
        s.Answer("GET", "api/bank", """{"balance":5}""");
        Assert.Null(await api.GetBankAsync());

        s.Answer("GET", "api/bank/credit-check", """{"approved":true,"limit":2000,"income":4000}""");
        // The check keeps approved, limit and income as sent and an empty reason.
        Assert.Equal(new CreditCheck(true, 2000, 4000, ""), await api.CheckCreditAsync());
        s.Answer("POST", "api/bank/cards", """{"pending":true}""");
        var skip = s.Requests().Count;
        // The answer's pending flag becomes the second tuple element; the other fields default to
        // false and an empty string.
        Assert.Equal((ApiResult.Ok(""), true, false, ""), await api.ApplyForCardAsync("CREDIT", "c1"));
        await api.ApplyForCardAsync("DEBIT", "");
        // The company id is sent only when non-empty; the DEBIT call with "" sends the kind alone.
        Assert.Equal(["""POST /api/bank/cards {"kind":"CREDIT","companyId":"c1"}""", """POST /api/bank/cards {"kind":"DEBIT"}"""], Log(s, skip));
        s.Answer("POST", "api/bank/cards", """{"error":{"code":"bonitaet","message":"Zu wenig Einkommen."}}""", 422);
        // A null company id is also omitted, and on a 422 the tuple carries the server's message
        // with false flags.
        Assert.Equal((ApiResult.Fail("Zu wenig Einkommen."), false, false, ""), await api.ApplyForCardAsync("CREDIT", null));
        Assert.False((await api.BlockCardAsync("k9")).Success);

        s.Answer("GET", "api/bank/months", """{"current":3,"months":[{"month":3,"name":"März 2025","isCurrent":true},{"month":2}]}""");
        // The current month gets " (laufend)" appended; month 2 without a name is labelled with
        // the month name alone.
        Assert.Equal(["März 2025 (laufend)", "Februar"], (await api.GetBankMonthsAsync()).Select(m => m.Label));
        s.Answer("GET", "api/bank/statement?month=2", """{"month":2,"opening":100,"closing":80,"in":0,"out":20,"net":-20,"count":1,"transactions":[{"id":"t1","amount":-20}]}""");
        var auszug = await api.GetBankStatementAsync(2);
        // The statement's name is derived from month 2, and the transaction type again defaults to
        // ADJUSTMENT.
        Assert.Equal(("Februar", 80L, -20L, "ADJUSTMENT"), (auszug!.Name, auszug.Closing, auszug.Net, auszug.Transactions[0].Type));
    }

    [Fact]
    public async Task C19_InsurancePolicies_CompanyAndPersonal()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        s.Answer("GET", "api/companies/c1/insurance", """
            {"policies":[{"kind":"CARGO","name":"Ladungsversicherung","premium":300,"cover":50000,"text":"Deckt Ladung","active":true,
              "since":"2025-01-01T00:00:00Z"},{"kind":"LIABILITY"}]}
            """);
        var policen = await api.GetCompanyInsuranceAsync("c1");
        // "since" is parsed into a UTC DateTimeOffset; the last field stays null when absent.
        Assert.Equal(new VersicherungInfo("CARGO", "Ladungsversicherung", 300, 50000, "Deckt Ladung", true,
            new DateTimeOffset(2025, 1, 1, 0, 0, 0, TimeSpan.Zero), null), policen[0]);
        // A policy with only its kind gets empty texts, zero amounts, inactive and no dates.
        Assert.Equal(new VersicherungInfo("LIABILITY", "", 0, 0, "", false, null, null), policen[1]);
        // The personal list has no answer and comes back empty rather than null.
        Assert.Empty(await api.GetMyInsuranceAsync());

        s.Answer("POST", "api/me/insurance/apply", """{"policies":[{"kind":"LIABILITY","active":true}]}""");
        var skip = s.Requests().Count;
        var antwort = await api.ApplyMyInsuranceAsync("LIABILITY", "c1");
        Assert.True(antwort.Success);
        Assert.True(antwort.Policies[0].Active);
        await api.ApplyMyInsuranceAsync("CARGO", null);
        // A null company id leaves companyId out of the body.
        Assert.Equal(["""POST /api/me/insurance/apply {"kind":"LIABILITY","companyId":"c1"}""", """POST /api/me/insurance/apply {"kind":"CARGO"}"""], Log(s, skip));
        s.Answer("POST", "api/companies/c1/insurance/cancel", """{"error":{"code":"laufzeit","message":"Mindestlaufzeit."}}""", 409);
        var fehl = await api.CancelCompanyInsuranceAsync("c1", "CARGO");
        Assert.Equal((false, "Mindestlaufzeit."), (fehl.Success, fehl.Message));
        // A failed cancellation carries the server message and an empty, non-null policy list.
        Assert.Empty(fehl.Policies);
    }

    [Fact]
    public async Task C20_SupporterOffer_ClosedOnFailureAndCheckoutNeedsAnAddress()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        Assert.Same(FoerderAngebot.Zu, await api.GetAngebotAsync());
        s.Answer("GET", "api/foerderer/angebot", """{"open":true,"tiers":[{"tier":1,"name":"Supporter","cent":299,"price":"2,99 €"}]}""");
        // The steam argument does not change the route; the answer registered without a query
        // serves this call.
        var angebot = await api.GetAngebotAsync(steam: true);
        // Provider falls back to a fixed default because the answer names none.
        Assert.Equal(("stripe", true), (angebot.Provider, angebot.Open));
        // A tier without a description and colour gets an empty text and "TextDim".
        Assert.Equal(new FoerderStufe(1, "Supporter", "", "TextDim", 299, "2,99 €"), angebot.Tiers[0]);
        s.Answer("GET", "api/foerderer/angebot", "kein json");
        // A body that is not JSON yields the closed offer, the same as a missing answer.
        Assert.Same(FoerderAngebot.Zu, await api.GetAngebotAsync());

        // Ein Erfolg ohne Kassen-Adresse bleibt ein Fehlschlag.
        s.Answer("POST", "api/foerderer/checkout", """{"tier":2}""");
        // The server answers successfully but without a url, so the client reports a failure and
        // an empty URL.
        Assert.Equal((ApiResult.Fail("Der Server hat keine Kasse geschickt."), ""), await api.StartCheckoutAsync(2, true, steam: true));
        // The body carries the tier and the accepted terms; the steam flag is not part of it.
        Assert.Equal("""POST /api/foerderer/checkout {"tier":2,"bedingungen":true}""", Log(s)[^1]);
        s.Answer("POST", "api/foerderer/checkout", """{"url":"https://kasse.test/s/1","tier":2}""");
        // With a url in the answer the result is an empty Ok paired with that URL.
        Assert.Equal((ApiResult.Ok(""), "https://kasse.test/s/1"), await api.StartCheckoutAsync(2, true, false));
    }

    [Fact]
    public async Task C21_FriendsGroupsAndBlocking()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        s.Answer("GET", "api/friends", """
            {"friends":[{"friendshipId":"f1","userId":"u2","name":"Ole","online":true,"speedKmh":82.5}],
             "requestsIn":[{"friendshipId":"f2","userId":"u3","createdAt":"2025-03-01T10:00:00Z"}],
             "members":[{"userId":"u4","name":"Kai","role":"DRIVER"}],"groups":[{"id":"g1","name":"Konvoi"}],
             "company":{"name":"Nordlicht","tag":"NL"}}
            """);
        var liste = await api.GetFriendsAsync();
        // A friend is not a company member, and the fractional speed is kept as a double.
        Assert.Equal(("Ole", false, 82.5), (liste!.Friends[0].Name, liste.Friends[0].IsMember, liste.Friends[0].SpeedKmh));
        // An incoming request without a name shows as "?".
        Assert.Equal("?", liste.RequestsIn[0].Name);
        Assert.True(liste.Members[0].IsMember);
        // A group without member ids gets an empty, non-null list.
        Assert.Equal(("Konvoi", 0), (liste.Groups[0].Name, liste.Groups[0].PersonIds.Count));
        Assert.Equal(("Nordlicht", "NL"), (liste.CompanyName, liste.CompanyTag));
        Assert.Empty(liste.RequestsOut);
        // Lists missing from the answer become empty lists, including the nullable Blocked list.
        Assert.Empty(liste.Blocked!);

        s.Answer("POST", "api/friends/request", """{"accepted":true,"friendshipId":"f2"}""");
        s.Answer("PUT", "api/friends/groups/g1/members/u2", "{}");
        s.Answer("DELETE", "api/friends/groups/members/u2", "{}");
        var skip = s.Requests().Count;
        // "accepted":true sets the third field, so the request immediately became a friendship.
        Assert.Equal(new FriendResult(true, "", true), await api.SendFriendRequestAsync("u3"));
        Assert.Equal(new FriendResult(true, "", false), await api.AssignFriendGroupAsync("u2", "g1"));
        // A null group removes the person from any group, which the log shows as a DELETE without
        // a group id.
        Assert.True((await api.AssignFriendGroupAsync("u2", null)).Success);
        Assert.Equal(["""POST /api/friends/request {"userId":"u3"}""", "PUT /api/friends/groups/g1/members/u2",
            "DELETE /api/friends/groups/members/u2"], Log(s, skip));
        s.Answer("DELETE", "api/friends/f9", """{"error":{"code":"not_found","message":"Keine Freundschaft."}}""", 404);
        // The 404 message from the body becomes the result's message.
        Assert.Equal(new FriendResult(false, "Keine Freundschaft.", false), await api.RemoveFriendAsync("f9"));
        // Ein Erfolg ohne Inhalt (204) bleibt ein Erfolg.
        s.Answer("DELETE", "api/friends/f1", "", 204);
        Assert.Equal(new FriendResult(true, "", false), await api.RemoveFriendAsync("f1"));

        // Ein abgelehntes Token meldet sich und gibt den festen Text.
        using var fremd = new ConvoyApiClient(s.Url, "falsch");
        var abgelehnt = 0;
        fremd.TokenRejected += () => abgelehnt++;
        // The server rejects the foreign token, so the call yields the fixed sign-in-expired text
        // instead of a server message.
        Assert.Equal(new FriendResult(false, "Die Anmeldung ist abgelaufen.", false), await fremd.BlockUserAsync("u9"));
        // The event fires exactly once for the single rejected call.
        Assert.Equal(1, abgelehnt);
    }

    [Fact]
    public async Task C22_RankingsSeasonsAndLeague()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        s.Answer("GET", "api/global/drivers?zeitraum=monat", """
            {"drivers":[{"place":1,"userId":"u1","name":"Mira","isAdmin":true,"rank":"Profi","jobs":10,"supporterTier":2},{"place":2,"npc":true}]}
            """);
        // The bool overload with true requests the monthly ranking as zeitraum=monat.
        var monat = await api.GetGlobalDriversAsync(true);
        // An admin's name gets the "[ADMIN] " prefix, and supporterTier 2 maps to its display
        // name.
        Assert.Equal(("[ADMIN] Mira", "Premium Member", 10), (monat[0].Name, monat[0].SupporterName, monat[0].Jobs));
        // A driver with only place and npc gets "?" as name, a fixed orange accent and no company.
        Assert.Equal(("?", "#FF6B1A", "", true), (monat[1].Name, monat[1].Accent, monat[1].Company, monat[1].Npc));
        s.Answer("GET", "api/global/drivers", """{"drivers":[],"season":{"name":"Saison 3","startsAt":"2025-03-01T00:00:00","endsAt":"2025-05-31T00:00:00","daysLeft":60,"started":true}}""");
        var freunde = await api.GetGlobalDriversAsync("woche", true, "truck");
        // The query lists period, friends flag and driving type in this order.
        Assert.Equal("/api/global/drivers?zeitraum=woche&freunde=true&fahrart=truck", s.Requests()[^1].Path);
        Assert.Equal(("Saison 3", 60, true), (freunde.Saison!.Name, freunde.Saison.DaysLeft, freunde.Saison.Started));
        s.Answer("GET", "api/global/drivers?zeitraum=gesamt", """{"drivers":[]}""");
        // Without a season object in the answer, Saison is null.
        Assert.Null((await api.GetGlobalDriversAsync("gesamt")).Saison);

        // Ohne laufende Saison kein Stand, auch wenn Sieger mitkommen.
        s.Answer("GET", "api/global/saison", """{"last":{"name":"Saison 2","winners":[{"place":1,"medal":"🥇","name":"Ole"}]}}""");
        Assert.Null(await api.GetSaisonAsync());
        s.Answer("GET", "api/global/saison", """{"current":{"name":"Saison 3","daysLeft":60},"last":{"name":"Saison 2","winners":[{"place":1,"medal":"🥇"}]}}""");
        var saison = await api.GetSaisonAsync();
        // The last season's name is taken over, and a winner without name or figures gets "?" and
        // zeros.
        Assert.Equal(("Saison 3", "Saison 2", new SaisonSieger(1, "🥇", "?", 0, 0)), (saison!.Current.Name, saison.LastName, saison.LastWinners[0]));

        s.Answer("GET", "api/global/liga?fahrart=car", """
            {"current":{"name":"Liga 3","standings":[{"place":1,"id":"c1","name":"Nordlicht","tag":"NL","distanceKm":900,"awards":[{"medal":"🥈","seasonName":"Liga 2"}]},{"place":2}]}}
            """);
        var liga = await api.GetLigaAsync("car");
        // Awards are read per standing; a standing with only a place gets "?" as its name.
        Assert.Equal(("Nordlicht", new LigaAbzeichen("🥈", "Liga 2"), "?"), (liga!.Standings[0].Name, liga.Standings[0].Awards[0], liga.Standings[1].Name));
        Assert.Empty(liga.Standings[1].Awards);
        Assert.Empty(liga.LastWinners);
        // The call without a driving type sends no fahrart query, finds no registered answer and
        // yields null.
        Assert.Null(await api.GetLigaAsync());

        s.Answer("GET", "api/global/companies", """{"companies":[{"place":1,"id":"c1","level":3,"nextLevelKm":5000}]}""");
        var firma = (await api.GetGlobalCompaniesAsync())[0];
        // A company without name or level name gets "?" and an empty level name, while level and
        // next-level distance are kept.
        Assert.Equal(("?", "", 3, 5000), (firma.Name, firma.LevelName, firma.Level, firma.NextLevelKm));
        // Missing awards become an empty, non-null list.
        Assert.Empty(firma.Awards!);
    }

    [Fact]
    public async Task C23_WorldEventsAndActionCalendar()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        s.Answer("GET", "api/global/event", """
            {"event":{"id":"e1","title":"Stahlwoche","cargoMatch":"steel","multiplier":1.25,"startsAt":"2025-03-03T00:00:00","endsAt":"2025-03-09T00:00:00"},
             "day":{"id":"d1","title":"Kühltag","multiplier":1.1,"cargoNames":"Milch, Käse"}}
            """);
        var ev = await api.GetEventAsync();
        // Multiplier 1.25 gives "+25 %" ((1.25 - 1) * 100), and cargoMatch is shown as "auf
        // steel"; the missing description stays empty.
        Assert.Equal(("Stahlwoche", "", "+25 %", "auf steel"), (ev!.Title, ev.Description, ev.BonusText, ev.FrachtText));
        var aktionen = await api.GetAktionenAsync();
        // The action overview reads both the weekly event and the day action from the same answer;
        // the day lists its cargo names after "Frachten: ".
        Assert.Equal(("Stahlwoche", "Frachten: Milch, Käse"), (aktionen.Woche.Title, aktionen.Tag.FrachtText));
        Assert.Null(aktionen.KonvoiTag);
        Assert.Null(aktionen.Sonder);
        s.Answer("GET", "api/global/event", "{}");
        Assert.Null(await api.GetEventAsync());
        // With an empty answer the event is null and so is the overview's weekly slot.
        Assert.Null((await api.GetAktionenAsync()).Woche);

        s.Answer("GET", "api/global/kalender?jahr=2025&monat=3", """
            {"year":2025,"month":3,"today":"2025-03-04",
             "weeks":[{"kw":10,"startsAt":"2025-03-03T00:00:00","endsAt":"2025-03-09T23:59:59","title":"Stahlwoche","multiplier":1.2,"current":true}],
             "days":[{"date":"2025-03-08","title":"Frauentag","multiplier":1.5},{"date":"kaputt","title":"Ohne Datum"}]}
            """);
        var monat = await api.GetKalenderAsync(2025, 3);
        Assert.Equal(new DateOnly(2025, 3, 4), monat!.Today);
        // Multiplier 1.2 gives "+20 %", and the current flag is kept.
        Assert.Equal((10, "+20 %", true), (monat.Weeks[0].Kw, monat.Weeks[0].BonusText, monat.Weeks[0].Current));
        // Multiplier 1.5 on the day action gives "+50 %".
        Assert.Equal((new DateOnly(2025, 3, 8), "+50 %"), (monat.Days[0].Date, monat.Days[0].BonusText));
        // Ein unlesbares Datum fällt auf "heute" des Servers, ein fehlendes "heute" auf das lokale Datum.
        Assert.Equal(monat.Today, monat.Days[1].Date);
        s.Answer("GET", "api/global/kalender?jahr=2025&monat=4", """{"year":2025,"month":4}""");
        // The answer has no "today", so the client's local date is used.
        Assert.Equal(DateOnly.FromDateTime(DateTime.Today), (await api.GetKalenderAsync(2025, 4))!.Today);
    }

    [Fact]
    public async Task C24_PersonalCalendar_RangesAndAppointments()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        // A fixed +01:00 zone without daylight saving makes the instants in the query predictable.
        var zone = TimeZoneInfo.CreateCustomTimeZone("Test+1", TimeSpan.FromHours(1), "Test+1", "Test+1");
        s.Answer("GET", "api/me/calendar", """
            {"entries":[{"id":"a1","title":"Werkstatt","note":"Bremsen","day":"2025-03-10"},{"id":"a2","title":"Konvoi","startsAt":"2025-03-11T18:00:00Z"}]}
            """);
        var termine = await api.GetPersonalCalendarAsync(new(2025, 3, 10), new(2025, 3, 17), zone);
        // An all-day entry gets a date and no start; a timed entry gets a UTC start, no date and a
        // null note rather than an empty one.
        Assert.Equal([new PersonalAppointment("a1", "Werkstatt", "Bremsen", new DateOnly(2025, 3, 10), null),
            new PersonalAppointment("a2", "Konvoi", null!, null, new DateTimeOffset(2025, 3, 11, 18, 0, 0, TimeSpan.Zero))], termine);
        // The query sends the day bounds as dates and the same bounds as local midnight at +01:00,
        // URL-escaped in round-trip form.
        Assert.Equal("/api/me/calendar?fromDay=2025-03-10&untilDay=2025-03-17&from=2025-03-10T00%3A00%3A00.0000000%2B01%3A00"
            + "&until=2025-03-17T00%3A00%3A00.0000000%2B01%3A00", s.Requests()[^1].Path);

        // Im Kalender fallen Konvois ohne Startzeit weg.
        s.Answer("GET", "api/companies/c1/convoys", """{"events":[{"id":"k1","title":"Nordtour","startsAt":"2025-03-12T18:00:00Z"},{"id":"k2","title":"Ohne Zeit"}]}""");
        var konvois = await api.GetCalendarConvoysAsync("c1", new(2025, 3, 10), new(2025, 3, 17), zone);
        Assert.Equal(["k1"], konvois.Select(k => k.Id));
        // The convoy query carries only from and until instants, no day bounds.
        Assert.StartsWith("/api/companies/c1/convoys?from=2025-03-10T00%3A00%3A00.0000000%2B01%3A00&until=", s.Requests()[^1].Path);

        s.Answer("POST", "api/me/calendar", "{}");
        s.Answer("PUT", "api/me/calendar/a2", "{}");
        var skip = s.Requests().Count;
        var um = new DateTimeOffset(2025, 3, 11, 19, 0, 0, TimeSpan.FromHours(1));
        Assert.True((await api.SavePersonalAppointmentAsync(null, "Werkstatt", null, new DateOnly(2025, 3, 10), um)).Success);
        Assert.True((await api.SavePersonalAppointmentAsync("a2", "Konvoi", "mit Ole", null, um)).Success);
        // A new appointment goes out as POST; with a day given the start time is not sent and a
        // null note is written explicitly. An id makes it a PUT, and 19:00 at +01:00 is sent as
        // 18:00 UTC.
        Assert.Equal(["""POST /api/me/calendar {"title":"Werkstatt","note":null,"day":"2025-03-10"}""",
            """PUT /api/me/calendar/a2 {"title":"Konvoi","note":"mit Ole","startsAt":"2025-03-11T18:00:00.0000000+00:00"}"""], Log(s, skip));
        Assert.False((await api.DeletePersonalAppointmentAsync("a9")).Success);
        // Deleting an unanswered id fails, and the log shows it was sent without a body.
        Assert.Equal("DELETE /api/me/calendar/a9", Log(s)[^1]);
    }

    [Fact]
    public async Task C25_ConvoysAndConvoyRoom()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        s.Answer("GET", "api/companies/c1/convoys", """
            {"events":[{"id":"k1","title":"Nordtour","meetPoint":"Kiel","startsAt":"2030-01-01T18:00:00Z","createdBy":"Mira","yes":["Mira","Ole"],"myAnswer":true},{"id":"k2"}]}
            """);
        var konvois = await api.GetConvoysAsync("c1");
        // Yes names are joined with ", ", and HasRoute is false because no route was sent.
        Assert.Equal(("Mira, Ole", 2, false, true), (konvois[0].YesText, konvois[0].YesCount, konvois[0].HasRoute, konvois[0].MyAnswer));
        // Ohne Startzeit gilt "jetzt": der Termin läuft schon.
        Assert.Equal(("Noch keine Zusagen", "läuft", (bool?)null), (konvois[1].YesText, konvois[1].CountdownText, konvois[1].MyAnswer));
        // A convoy without answers gets empty lists and a null own answer.
        Assert.Empty(konvois[1].No);

        s.Answer("POST", "api/companies/c1/convoys", "{}");
        s.Answer("POST", "api/companies/c1/convoys/k1/rsvp", "{}");
        s.Answer("POST", "api/companies/c1/convoys/k1/room/ready", "{}");
        s.Answer("POST", "api/companies/c1/convoys/k1/room/signal", "{}");
        var skip = s.Requests().Count;
        var start = new DateTimeOffset(2030, 1, 1, 19, 0, 0, TimeSpan.FromHours(1));
        // The route is trimmed and the whitespace-only argument leaves no field; the start at
        // 19:00 +01:00 is sent as 18:00 UTC.
        Assert.True((await api.CreateConvoyAsync("c1", "Nordtour", "Kiel", "  A7 Richtung Norden ", "   ", start)).Success);
        Assert.True((await api.RsvpConvoyAsync("c1", "k1", false)).Success);
        Assert.True((await api.SetConvoyReadyAsync("c1", "k1", true)).Success);
        Assert.True((await api.SendConvoySignalAsync("c1", "k1", "pause")).Success);
        Assert.Equal([
            """POST /api/companies/c1/convoys {"title":"Nordtour","meetPoint":"Kiel","startsAt":"2030-01-01T18:00:00.0000000+00:00","route":"A7 Richtung Norden"}""",
            """POST /api/companies/c1/convoys/k1/rsvp {"going":false}""", """POST /api/companies/c1/convoys/k1/room/ready {"ready":true}""",
            """POST /api/companies/c1/convoys/k1/room/signal {"signal":"pause"}"""], Log(s, skip));
        // Cancelling the unanswered k9 reports failure instead of throwing.
        Assert.False((await api.CancelConvoyAsync("c1", "k9")).Success);

        s.Answer("GET", "api/companies/c1/convoys/k1/room", """
            {"eventId":"k1","serverTime":"2030-01-01T17:50:00Z","readyMinutes":10,"signalMinutes":2,"myUserId":"u1",
             "participants":[{"userId":"u1","name":"Mira","signal":"los","live":{"seenAt":"2030-01-01T17:49:00Z","truck":"Scania","speedKmh":80,"parked":false}}]}
            """);
        var raum = await api.GetConvoyRoomAsync("c1", "k1");
        Assert.Equal(("k1", 10, "u1"), (raum.EventId, raum.ReadyMinutes, raum.MyUserId));
        // ReadyUntil stays null when absent, while the live block keeps truck and speed.
        Assert.Equal(("los", (DateTimeOffset?)null, "Scania", 80.0), (raum.Participants[0].Signal, raum.Participants[0].ReadyUntil, raum.Participants[0].Live!.Truck, raum.Participants[0].Live!.SpeedKmh));
        // Unlike the list calls, a failed room read throws, with a message that starts with the
        // fixed unavailable text.
        var fehl = await Assert.ThrowsAsync<InvalidOperationException>(() => api.GetConvoyRoomAsync("c1", "k9"));
        Assert.StartsWith("Der Konvoiraum ist gerade nicht erreichbar.", fehl.Message);
    }

    [Fact]
    public async Task C26_DirectoryApplyInviteAndLeave()
    {
        await using var s = await StandIn.StartAsync();
        using var api = Api(s);
        s.Answer("GET", "api/companies/directory", """
            {"companies":[{"rank":1,"id":"c1","name":"Nordlicht","tag":"NL","members":5,"hiring":true,"canApply":true,
               "openPostings":[{"id":"p1","position":"Fernfahrer","minKm":5000,"applicants":2},{"id":"p2"}]},{"id":"c2","name":"Süd"}],
             "substitutes":[{"userId":"u5","companies":[{"name":"Nordlicht","tag":"NL"},{"name":"Solo"}]}],
             "ownApplication":{"companyId":"c1","stellenid":"p1","vorname":"Mira","note":"Hallo"},"verificationMinKm":1000}
            """);
        var dir = await api.GetDirectoryAsync();
        // CanApply is a nullable bool and is true only because the answer sends it.
        Assert.Equal((true, (bool?)true), (dir.Companies[0].Hiring, dir.Companies[0].CanApply));
        // A posting without training or extras keeps null and zero defaults next to the sent
        // minimum distance and applicant count.
        Assert.Equal(new JobPosting("p1", "Fernfahrer", null, 0, 5000, false, null, 2), dir.Companies[0].Postings![0]);
        Assert.Equal("?", dir.Companies[0].Postings![1].Position);
        // A company without kind, play style or apply flag defaults to "FIRMA", an empty style and
        // null.
        Assert.Equal(("FIRMA", "", (bool?)null), (dir.Companies[1].Kind, dir.Companies[1].Spielstil, dir.Companies[1].CanApply));
        Assert.Empty(dir.Companies[1].Postings!);
        Assert.Equal("?", dir.Substitutes[0].Name);
        // Companies with a tag are shown as "[TAG] Name"; one without a tag keeps its bare name.
        Assert.Equal(["[NL] Nordlicht", "Solo"], dir.Substitutes[0].Companies);
        // The own application's stellenid and vorname keys fill PostingId and FirstName.
        Assert.Equal((true, "c1", "p1", "Mira", "Hallo"), (dir.HasOwnApplication, dir.CompanyId, dir.PostingId, dir.FirstName, dir.Note));
        // Missing job counts become -1, which keeps them apart from a real zero; the minimum
        // distance is taken as sent.
        Assert.Equal((-1, -1, 1000), (dir.Jobs, dir.VerificationMinJobs, dir.VerificationMinKm));

        // Eine unlesbare Antwort: die volle Abfrage gibt ein leeres Verzeichnis ohne eigene Bewerbung.
        s.Answer("GET", "api/companies/directory", "kein json");
        var leer = await api.GetDirectoryFullAsync();
        Assert.Equal((0, 0, false), (leer.Companies.Count, leer.Substitutes.Count, leer.HasOwnApplication));

        s.Answer("POST", "api/companies/c1/apply", "{}");
        s.Answer("POST", "api/companies/c2/apply", "{}");
        s.Answer("POST", "api/invites/redeem", """{"membership":{"role":"DRIVER","company":{"id":"c1","name":"Nordlicht","tag":"NL"}}}""");
        s.Answer("POST", "api/companies/c1/leave", "{}");
        var skip = s.Requests().Count;
        // The note is trimmed before sending, and the posting id travels with it.
        Assert.True((await api.ApplyAsync("c1", "  Hallo  ", "p1")).Success);
        // A blank note and an empty posting id are both left out, so the body is an empty object.
        Assert.True((await api.ApplyAsync("c2", " ", "")).Success);
        // The code is trimmed, and the result carries success, an empty message and the joined
        // company's name.
        Assert.Equal((true, "", "Nordlicht"), await api.RedeemInviteAsync(" ABC123 "));
        Assert.True((await api.LeaveCompanyAsync("c1")).Success);
        Assert.Equal(["""POST /api/companies/c1/apply {"note":"Hallo","postingId":"p1"}""", "POST /api/companies/c2/apply {}",
            """POST /api/invites/redeem {"code":"ABC123"}""", "POST /api/companies/c1/leave"], Log(s, skip));
        s.Answer("POST", "api/invites/redeem", """{"error":{"code":"expired","message":"Code abgelaufen."}}""", 410);
        // On a 410 the tuple holds the server message and a null company name.
        Assert.Equal((false, "Code abgelaufen.", (string?)null), await api.RedeemInviteAsync("ABC123"));
    }
}
