using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace SyvaVex;

public sealed partial class ConvoyApiClient
{
    // === Die persönliche Karte: von der Plattform-Freischaltung bis zur eigenen Wahl ===

    public async Task<MeineKarte> GetMeineKarteAsync(CancellationToken ct = default)
        => ZuKarte(await GetAsync<KarteDto>("api/users/me/karte", ct));

    /// <summary>
    /// ToArray enumerates the caller's sequence once here, before serialization. The body becomes
    /// {"packs": [...]}.
    /// </summary>
    public Task<(ApiResult Result, MeineKarte Karte)> KarteSetzenAsync(IEnumerable<string> pakete, CancellationToken ct = default)
        => KarteSendenAsync(new { packs = pakete.ToArray() }, ct);

    public Task<(ApiResult Result, MeineKarte Karte)> LaenderSetzenAsync(IEnumerable<string> laender, CancellationToken ct = default)
        => KarteSendenAsync(new { countries = laender.ToArray() }, ct);

    public Task<(ApiResult Result, MeineKarte Karte)> KarteOeffnenAsync(CancellationToken ct = default)
        => KarteSendenAsync(new { all = true }, ct);

    /// <summary>
    /// This is the single funnel for the three map bodies. It passes the body unchanged to
    /// SaveMeineKarteAsync.
    /// </summary>
    private Task<(ApiResult Result, MeineKarte Karte)> KarteSendenAsync(object body, CancellationToken ct)
        => SaveMeineKarteAsync(body, ct);

    /// <summary>
    /// A null response yields MeineKarte.Leer rather than null. Missing country or pack lists
    /// become empty, and missing codes, names and texts become "".
    /// </summary>
    private static MeineKarte ZuKarte(KarteDto? p) => p is null ? MeineKarte.Leer : new MeineKarte(
        (p.Countries ?? new()).Select(c => new KartenLand(c.Code ?? "", c.Name ?? "", c.Chosen)).ToList(),
        (p.Packs ?? new()).Select(k => new KartenPaket(k.Key ?? "", k.Name ?? "", k.Text ?? "", k.Fixed,
            k.Countries ?? new(), k.Cities, k.Chosen)).ToList(),
        p.All);

    // === Kunden & Stammkunden-Stufen (Kundenbindung) ===

    /// <summary>Alle Kunden der Spedition mit Touren und Stufe - und die Stufen-Leiter.</summary>
    public async Task<(IReadOnlyList<Kunde> Kunden, IReadOnlyList<Kundenstufe> Stufen, IReadOnlyList<Rahmenvertrag> Vertraege)>
        GetKundenAsync(string companyId, CancellationToken ct = default)
    {
        // A null response returns three empty arrays instead of null, so callers can bind the
        // lists directly.
        var dto = await GetAsync<KundenAntwort>($"api/companies/{companyId}/jobs/kunden", ct);
        if (dto is null)
            return (Array.Empty<Kunde>(), Array.Empty<Kundenstufe>(), Array.Empty<Rahmenvertrag>());
        // Defaults fill gaps in each customer: the name becomes "?", the level becomes "Neu", and
        // a missing last-tour time becomes now.
        var kunden = (dto.Kunden ?? new()).Select(k => new Kunde(
            k.Name ?? "?", k.City, k.Tours, k.Late, k.Standing, k.Level ?? "Neu", k.Bonus, k.LastAt ?? DateTimeOffset.Now,
            k.Next, k.NextTours, k.NextStanding)).ToList();
        var stufen = (dto.Stufen ?? new()).Select(s => new Kundenstufe(s.Name ?? "", s.Ab, s.Tours, s.Bonus)).ToList();
        var vertraege = (dto.Vertraege ?? new()).Select(v => new Rahmenvertrag(
            v.Name ?? "?", v.ToursRequired, v.BonusPercent, v.Penalty, v.ToursThisMonth, v.MonthName ?? "", v.CountsFrom ?? "", v.FirstMonthPending)).ToList();
        return (kunden, stufen, vertraege);
    }

    // === Durst & Hunger: das Leben der Fahrer ===

    /// <summary>Die Spielzeit: Monat, Tag und Uhrzeit.</summary>
    public async Task<GameClock?> GetClockAsync(CancellationToken ct = default)
        => ToClock(await GetAsync<ClockResponse>("api/life/clock", ct));

    /// <summary>Der Fahrer-Zustand des eingeloggten Fahrers plus der Tankstellen-Preis.</summary>
    public async Task<LifeInfo?> GetLifeAsync(CancellationToken ct = default)
    {
        // Only a null response makes this method return null; every missing inner block is
        // replaced below.
        var dto = await GetAsync<LifeResponse>("api/life", ct);
        if (dto is null) return null;
        // Clock and rest fall back to their Unknown values. ToDriving turns a missing driving
        // block into DrivingTime.None, so the last argument (true only when Driving is absent) is
        // what lets the receiver tell "no data" from "zero minutes driven".
        return new LifeInfo(
            ToClock(dto.Clock) ?? GameClock.Unknown,
            ToLife(dto.Life),
            dto.Balance, dto.CreditLimit, dto.Available,
            (dto.Shop ?? new()).Select(ToItem).ToList(),
            dto.Rest is null ? RestState.Unknown : new RestState(dto.Rest.Resting, dto.Rest.Reason ?? ""),
            ToDriving(dto.Driving), dto.DieselPrice, dto.NeedsOff,
            dto.Driving is null);
    }

    /// <summary>Einen Shop-Artikel kaufen - klappt auch leer auf Pump.</summary>
    public async Task<(ApiResult Result, DriverLife? Life, long Balance, bool OnCredit)>
        BuyAsync(string itemId, int quantity = 1, CancellationToken ct = default)
    {
        try
        {
            // Unlike the friend actions, a 401 here gets no special handling. It is reported like
            // any other failure, with a zero balance and OnCredit false.
            using var response = await _http.PostAsJsonAsync("api/life/shop", new { itemId, quantity }, Json, ct);
            if (!response.IsSuccessStatusCode)
            {
                var fehler = await ReadErrorAsync(response, ct);
                return (ApiResult.Fail(fehler), null, 0, false);
            }
            // If the body lacks a life block, ToLife returns DriverLife.Full; the balance defaults
            // to 0.
            var shop = await response.Content.ReadFromJsonAsync<ShopResponse>(Json, ct);
            return (ApiResult.Ok(""), ToLife(shop?.Life), shop?.Balance ?? 0, shop?.OnCredit ?? false);
        }
        catch (Exception ex) { return (ApiResult.Fail(ex.Message), null, 0, false); }
    }

    /// <summary>
    /// Kann der Fahrer sein Konto selbst löschen? Liefert auch den Grund,
    /// falls nicht.
    /// </summary>
    public async Task<(bool CanDelete, string Reason)> KontoLoeschbarAsync(CancellationToken ct = default)
    {
        try
        {
            // GetAsync sits inside the try, so both a thrown error and a null answer give
            // CanDelete false. The thrown error carries its message as the reason; the null answer
            // carries an empty reason.
            var antwort = await GetAsync<LoeschbarDto>("api/auth/konto/loeschbar", ct);
            return (antwort?.CanDelete ?? false, antwort?.Reason ?? "");
        }
        catch (Exception ex) { return (false, ex.Message); }
    }

    /// <summary>
    /// Das eigene Konto endgültig löschen. Erfordert das Passwort.
    /// </summary>
    public async Task<ApiResult> KontoLoeschenAsync(string password, CancellationToken ct = default)
    {
        try
        {
            // The password travels only in the JSON body, and a success carries an empty message.
            using var response = await _http.PostAsJsonAsync("api/auth/konto/loeschen", new { password }, Json, ct);
            if (!response.IsSuccessStatusCode)
                return ApiResult.Fail(await ReadErrorAsync(response, ct));
            return ApiResult.Ok("");
        }
        catch (Exception e) { return ApiResult.Fail(e.Message); }
    }

    /// <summary>
    /// Am Tankstopp melden. Liefert den Ruhe-Zustand und die Meldung
    /// des Servers zurück.
    /// </summary>
    public async Task<(ApiResult Result, RestState? Ruhe, string Message)> TankstelleMeldenAsync(CancellationToken ct = default)
    {
        try
        {
            // An empty JSON object is posted, so the request still carries a JSON body.
            using var response = await _http.PostAsJsonAsync("api/life/tankstelle", new { }, Json, ct);
            if (!response.IsSuccessStatusCode)
            {
                var fehler = await ReadErrorAsync(response, ct);
                return (ApiResult.Fail(fehler), null, "");
            }
            var antwort = await response.Content.ReadFromJsonAsync<TankstelleResponse>(Json, ct);
            // The rest state stays null when the server sends none. This differs from
            // GetLifeAsync, which substitutes RestState.Unknown.
            var rest = antwort?.Rest is null ? null : new RestState(antwort.Rest.Resting, antwort.Rest.Reason ?? "");
            return (ApiResult.Ok(""), rest, antwort?.Message ?? "");
        }
        catch (Exception ex) { return (ApiResult.Fail(ex.Message), null, ""); }
    }

    // === Gehälter, Konto und Buchhaltung ===

    /// <summary>Die letzten Abrechnungsmonate des eigenen Kontos.</summary>
    public async Task<IReadOnlyList<ReportMonth>> GetBankMonthsAsync(CancellationToken ct = default)
        => ToMonths(await GetAsync<MonthsResponse>("api/bank/months", ct));

    /// <summary>Die letzten Abrechnungsmonate einer Spedition.</summary>
    public async Task<IReadOnlyList<ReportMonth>> GetCompanyMonthsAsync(string companyId, CancellationToken ct = default)
        => ToMonths(await GetAsync<MonthsResponse>($"api/companies/{companyId}/months", ct));

    /// <summary>Das eigene Konto für einen Monat.</summary>
    public async Task<AccountStatement?> GetBankStatementAsync(int month, CancellationToken ct = default)
    {
        // The month number goes into the query string as given. The display name comes from
        // ReportCalendar.MonthName, which receives both the month and the server's name.
        var dto = await GetAsync<AccountStatementResponse>($"api/bank/statement?month={month}", ct);
        if (dto is null) return null;
        // Transactions without a type are labelled "ADJUSTMENT", and those without a timestamp are
        // stamped with the current local time.
        return new AccountStatement(dto.Month, ReportCalendar.MonthName(dto.Month, dto.Name ?? ""),
            dto.Opening, dto.Closing, dto.In, dto.Out, dto.Net, dto.Count,
            (dto.Transactions ?? new()).Select(t => new BankTx(
                t.Id ?? "", t.Amount, t.Type ?? "ADJUSTMENT", t.Note, t.Counterparty, t.CounterIban,
                t.CreatedAt ?? DateTimeOffset.Now)).ToList());
    }

    /// <summary>Eine Spedition inkl. aller Buchungen (MANAGER+).</summary>
    public async Task<CompanyStatement?> GetCompanyStatementAsync(string companyId, int month, CancellationToken ct = default)
    {
        var dto = await GetAsync<CompanyStatementResponse>($"api/companies/{companyId}/statement?month={month}", ct);
        if (dto is null) return null;
        // The per-type totals are passed through as received, or as an empty collection when
        // ByType is missing.
        return new CompanyStatement(dto.Month, ReportCalendar.MonthName(dto.Month, dto.Name ?? ""),
            dto.Opening, dto.Closing, dto.In, dto.Out, dto.Net, dto.Count,
            dto.ByType ?? new(),
            (dto.Entries ?? new()).Select(e => new LedgerLine(
                e.Id ?? "", e.Amount, e.Type ?? "ADJUSTMENT", e.Note, e.CreatedAt ?? DateTimeOffset.Now)).ToList());
    }

    // === Clock -> Records ===

    private static GameClock? ToClock(ClockResponse? c) => c is null ? null : new GameClock(
        c.GameMinutes, c.Month, c.MonthName ?? "", c.Day, c.Hour, c.Minute, c.Text ?? "",
        c.Driving is null ? null : ToDriving(c.Driving));

    /// <summary>
    /// A missing life block means fully supplied needs. Non-positive fit settings fall back to
    /// defaults: FitThreshold 0 becomes 75 and 80 stays 80; FitBonusPercent 0 becomes 3.
    /// </summary>
    private static DriverLife ToLife(LifeDto? l)
    {
        if (l is null) return DriverLife.Full;
        return new DriverLife(l.Thirst, l.Hunger, l.Rest, l.PenaltyPercent,
            (l.Shortages ?? new()).Select(s => new Shortage(s.Need ?? "", s.Name ?? "", s.Value)).ToList(),
            l.Fit, l.FitThreshold > 0 ? l.FitThreshold : 75, l.FitBonusPercent > 0 ? l.FitBonusPercent : 3);
    }

    /// <summary>
    /// A missing driving block counts as no driving time at all.
    /// </summary>
    private static DrivingTime ToDriving(DrivingDto? d) => d is null ? DrivingTime.None : new DrivingTime(
        d.DrivingMinutes, d.DayMinutes, d.UntilBreak, d.MaxMinutes, d.DayMaxMinutes, d.Warning, d.Over, d.DayOver,
        d.Text ?? "", d.Resting, d.RestMinutes, d.RestDriving, d.RestStartedAt, d.RestEndsAt);

    /// <summary>
    /// A missing Gives block gives an effect of 0 thirst, 0 hunger and 0 rest.
    /// </summary>
    private static ShopItem ToItem(ShopItemDto i)
        => new(i.Id ?? "", i.Name ?? "", i.Price, i.Hint ?? "",
            new ShopEffect(i.Gives?.Thirst ?? 0, i.Gives?.Hunger ?? 0, i.Gives?.Rest ?? 0));

    // === Monate -> Records ===

    private static IReadOnlyList<ReportMonth> ToMonths(MonthsResponse? m)
        => (m?.Months ?? new()).Select(x => new ReportMonth(x.Month, x.Name ?? "", x.IsCurrent)).ToList();

}
