/*
 * Wraps the company backend's HTTP endpoints for payouts, driving stats, member and invite admin,
 * the Discord webhook, the contract market, chains and moderation reports as typed async calls.
 * Read calls go through GetAsync and pass the response DTOs to static mappers that replace missing
 * strings with "" and missing counts with 0, or leave out absent nested objects. Most write calls
 * go through SendAsync, which serializes an optional body with the shared Json options, raises
 * TokenRejected on 401 and turns other failures into text from ReadErrorAsync. Offer taking, chain
 * starting and chain assignment post directly and catch exceptions into a "Backend nicht
 * erreichbar" failure instead.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace SyvaVex;

/// <summary>Client for the company backend.</summary>
public sealed partial class ConvoyApiClient : IDisposable
{
    /// <summary>
    /// A null, empty or whitespace-only note is sent as null, and any other note is trimmed first,
    /// so "  fuel  " arrives as "fuel".
    /// </summary>
    public Task<ApiResult> PayoutAsync(string companyId, string userId, long amount, string note, CancellationToken ct = default)
        => SendAsync(HttpMethod.Post, $"api/companies/{companyId}/wallet/payout",
            new { userId, amount, note = string.IsNullOrWhiteSpace(note) ? null : note.Trim() }, ct);

    /// <summary>A company's driving numbers — for one driver (userId) or the whole
    /// company (null).</summary>
    public async Task<DriverStats?> GetDriverStatsAsync(string companyId, string? userId = null, CancellationToken ct = default)
    {
        // Without a userId the URL has no query string, which asks for the whole company's
        // numbers.
        var url = $"api/companies/{companyId}/stats/driver";
        // Only the userId is escaped because it becomes a query value.
        if (!string.IsNullOrEmpty(userId)) url += $"?userId={Uri.EscapeDataString(userId)}";
        var dto = await GetAsync<DriverStatsResponse>(url, ct);
        // A null response gives a null result rather than an empty DriverStats, so callers can
        // tell "no data" apart from zeros.
        return dto is null ? null : StatsAbbilden(dto);
    }

    /// <summary>Driving stats for ONE person across all companies
    /// (/users/{id}/statistik).</summary>
    public async Task<DriverStats?> GetFahrerStatistikAsync(string userId, CancellationToken ct = default)
    {
        // This endpoint is per user and not per company, but it returns the same payload shape, so
        // it reuses StatsAbbilden.
        var dto = await GetAsync<DriverStatsResponse>(
            $"api/users/{Uri.EscapeDataString(userId)}/statistik", ct);
        return dto is null ? null : StatsAbbilden(dto);
    }

    /// <summary>Maps a stats payload (either endpoint) onto <see cref="DriverStats"/>.</summary>
    private static DriverStats StatsAbbilden(DriverStatsResponse p) => new(
        DriverId: p.Driver?.Id ?? "",
        DisplayName: p.Driver?.DisplayName ?? "",
        Role: p.Role ?? "DRIVER",
        Jobs: p.Totals?.Jobs ?? 0,
        DistanceKm: p.Totals?.DistanceKm ?? 0,
        Revenue: p.Totals?.Revenue ?? 0,
        AvgDamage: p.Totals?.AvgDamage ?? 0,
        AvgDistanceKm: p.Totals?.AvgDistanceKm ?? 0,
        AvgRevenue: p.Totals?.AvgRevenue ?? 0,
        MonthJobs: p.Month?.Jobs ?? 0,
        MonthDistanceKm: p.Month?.DistanceKm ?? 0,
        MonthRevenue: p.Month?.Revenue ?? 0,
        Longest: ToBest(p.Best?.Longest),
        Richest: ToBest(p.Best?.Richest),
        CleanJobs: p.Best?.CleanJobs ?? 0,
        FirstJobAt: p.Best?.FirstJobAt,
        Rank: ToRank(p.Rank),
        Awards: (p.Awards ?? new()).Select(a =>
            new AwardInfo(a.Kind ?? "", a.Name ?? "", a.Hint ?? "", a.Icon ?? "")).ToList(),
        Record: (p.Record ?? new()).Select(o => new OffenceInfo(
                o.Label ?? "", o.Fine, o.CreatedAt ?? DateTimeOffset.Now)).ToList(),
        History: (p.History ?? new()).Select(m => new MonthStat(
                m.Month, m.Name ?? "", m.Jobs, m.DistanceKm, m.Revenue)).ToList(),
        Routes: (p.Routes ?? new()).Select(r => new RouteStat(
                r.From ?? "", r.To ?? "", r.Jobs, r.DistanceKm, r.Revenue)).ToList(),
        Season: p.Season is null ? null : new SeasonStanding(
            p.Season.Name ?? "", p.Season.Started, p.Season.DaysLeft,
            p.Season.Place, p.Season.DistanceKm, p.Season.Jobs),
        FahrArt: p.FahrArt,
        RealJobs: p.Real?.Jobs ?? 0,
        RealKm: p.Real?.DistanceKm ?? 0,
        RennJobs: p.Renn?.Jobs ?? 0,
        RennKm: p.Renn?.DistanceKm ?? 0);

    /// <summary>Sets your global display name.</summary>
    public Task<ApiResult> SetDisplayNameAsync(string displayName, CancellationToken ct = default)
        => SendAsync(HttpMethod.Patch, "api/auth/me", new { displayName = displayName.Trim() }, ct);

    /// <summary>Sets a member's role in a company (ADMIN / DRIVER).</summary>
    public Task<ApiResult> SetMemberRoleAsync(string companyId, string userId, string role, CancellationToken ct = default)
        => SendAsync(HttpMethod.Patch, $"api/companies/{companyId}/members/{userId}", new { role }, ct);

    /// <summary>A company's invite links.</summary>
    public async Task<IReadOnlyList<InviteInfo>> GetInvitesAsync(string companyId, CancellationToken ct = default)
    {
        // A null response or missing list gives an empty list. An invite with no role is shown as
        // "DRIVER".
        var dto = await GetAsync<InviteListResponse>($"api/companies/{companyId}/invites", ct);
        return (dto?.Invites ?? new()).Select(i => new InviteInfo(
            i.Id ?? "", i.Code ?? "", i.Role ?? "DRIVER",
            i.MaxUses, i.Uses, i.ExpiresAt, i.RevokedAt)).ToList();
    }

    /// <summary>
    /// Two different anonymous objects are used so that without an expiry the field is left out of
    /// the JSON entirely. For example, expiresInDays 7 sends role, maxUses and expiresInDays 7,
    /// while null sends only role and maxUses.
    /// </summary>
    public Task<ApiResult> CreateInviteAsync(
        string companyId, string role, int maxUses, int? expiresInDays, CancellationToken ct = default)
        => SendAsync(HttpMethod.Post, $"api/companies/{companyId}/invites",
            expiresInDays is { } days
                ? new { role, maxUses, expiresInDays = days }
                : new { role, maxUses }, ct);

    /// <summary>
    /// A null body means SendAsync attaches no content to the DELETE.
    /// </summary>
    public Task<ApiResult> RevokeInviteAsync(string companyId, string inviteId, CancellationToken ct = default)
        => SendAsync(HttpMethod.Delete, $"api/companies/{companyId}/invites/{inviteId}", null, ct);

    /// <summary>Admin: renames the company and changes its tag.</summary>
    public Task<ApiResult> FirmaUmbenennenAsync(string companyId, string name, string tag, CancellationToken ct = default)
        => SendAsync(HttpMethod.Patch, $"api/companies/{companyId}",
            new { name = name.Trim(), tag = tag.Trim() }, ct);

    /// <summary>Admin: sets the company's game style.</summary>
    public Task<ApiResult> SpielstilSetzenAsync(
        string companyId, bool verpflegungAn, bool pannenAn, bool lenkzeitAn, CancellationToken ct = default)
        => SendAsync(HttpMethod.Patch, $"api/companies/{companyId}",
            new { verpflegungAn, pannenAn, lenkzeitAn }, ct);

    /// <summary>Admin: sets the COMPANY Discord webhook. The save answers with a
    /// test-message verdict, which the success message forwards.</summary>
    public async Task<ApiResult> SetDiscordWebhookAsync(string companyId, string url, CancellationToken ct = default)
    {
        // Handles 401 and error statuses the same way as SendAsync, but on success it also reads
        // the response body, which SendAsync never does.
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Patch, $"api/companies/{companyId}")
            { Content = JsonContent.Create(new { discordWebhookUrl = url.Trim() }, options: Json) };
            using var response = await _http.SendAsync(request, ct);
            // On 401 the TokenRejected event fires before the failure is returned, so subscribers
            // can react to the expired login. With no subscribers, the null-conditional call does
            // nothing.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                TokenRejected?.Invoke();
                return ApiResult.Fail(UiText.T("Die Anmeldung ist abgelaufen."));
            }
            if (!response.IsSuccessStatusCode)
                return ApiResult.Fail(await ReadErrorAsync(response, ct));

            // The result is null when the body deserializes to null or carries no discordTest
            // object.
            var verdict = (await response.Content.ReadFromJsonAsync<WebhookSaveResponse>(Json, ct))?.DiscordTest;
            // The save counts as successful in all three cases, because the URL was stored even if
            // the test failed. No verdict gives an empty message. A passed test gives the server's
            // message. A failed test gives the server's message, or a fallback text saying it was
            // saved but Discord did not answer.
            return verdict is null ? ApiResult.Ok("")
                : verdict.Ok ? ApiResult.Ok(verdict.Message ?? "")
                : ApiResult.Ok(verdict.Message ?? UiText.T("Gespeichert, aber Discord hat nicht geantwortet."));
        }
        catch (Exception ex) { return ApiResult.Fail(ex.Message); }
    }

    /// <summary>
    /// Shared path for simple writes whose response body is ignored. Any exception becomes a failed
    /// ApiResult carrying the exception message, so callers never see it thrown.
    /// </summary>
    private async Task<ApiResult> SendAsync(HttpMethod method, string url, object? body, CancellationToken ct)
    {
        try
        {
            using var request = new HttpRequestMessage(method, url);
            // GET-less calls such as DELETE pass null and get no Content.
            if (body is not null)
                request.Content = JsonContent.Create(body, options: Json);
            using var response = await _http.SendAsync(request, ct);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Fires TokenRejected before returning the failure, the same as the webhook save.
                TokenRejected?.Invoke();
                return ApiResult.Fail(UiText.T("Die Anmeldung ist abgelaufen."));
            }
            // A success carries an empty message, and callers supply their own confirmation text.
            return response.IsSuccessStatusCode
                ? ApiResult.Ok("")
                : ApiResult.Fail(await ReadErrorAsync(response, ct));
        }
        catch (Exception ex) { return ApiResult.Fail(ex.Message); }
    }

    /// <summary>Reads a success body as JSON; an empty body gives null instead of a JsonException.</summary>
    private static async Task<T?> ReadBodyOrNullAsync<T>(HttpResponseMessage response, CancellationToken ct) where T : class
    {
        // The body is read as a string first so that an empty or whitespace body can be caught
        // before deserializing. Deserializing it directly would throw.
        var text = await response.Content.ReadAsStringAsync(ct);
        return string.IsNullOrWhiteSpace(text) ? null : JsonSerializer.Deserialize<T>(text, Json);
    }

    /// <summary>
    /// Builds a user-facing error. It prefers the server's error.message and otherwise falls back
    /// to the status code. For example, a 500 with a non-JSON body gives the "Der Server antwortete
    /// mit {0}." text filled with 500.
    /// </summary>
    internal static async Task<string> ReadErrorAsync(HttpResponseMessage response, CancellationToken ct)
    {
        try
        {
            // A JsonException from a non-JSON error body is swallowed here so the status-code
            // mapping below still runs.
            var error = await response.Content.ReadFromJsonAsync<ErrorResponse>(Json, ct);
            if (!string.IsNullOrWhiteSpace(error?.Error?.Message)) return UiText.T(error.Error.Message);
        }
        catch (JsonException) { }
        return response.StatusCode switch
        {
            HttpStatusCode.Forbidden => UiText.T("Dafür fehlt dir die Berechtigung."),
            HttpStatusCode.NotFound => UiText.T("Nicht gefunden."),
            _ => UiText.F("Der Server antwortete mit {0}.", (int)response.StatusCode),
        };
    }

    // ── Salary settings ──────────────────────────────────────────────

    private static SalarySettings ToSettings(SalarySettingsDto? dto)
    {
        // A missing settings object gives SalarySettings.Empty. A missing mode defaults to
        // "MANUAL", and missing rates go through ToRate as null.
        if (dto is null) return SalarySettings.Empty;
        return new SalarySettings(
            dto.SalaryMode ?? "MANUAL",
            ToRate(dto.Rates?.Driver), ToRate(dto.Rates?.Manager), ToRate(dto.Rates?.Owner),
            dto.DamageDeduction);
    }

    // ── Ranks / records ──────────────────────────────────────────────

    private static DriverRank? ToRank(RankDto? dto) => dto is null ? null
        : new DriverRank(dto.Id ?? "", UiText.T(dto.Name ?? ""), dto.Level, dto.Km,
            dto.Next?.Name is { } next ? UiText.T(next) : null, dto.Next?.Km ?? 0,
            dto.ToNext, dto.Progress);

    /// <summary>
    /// A best job with no finish time gets the current local time, so it shows as recent instead of
    /// failing the mapping.
    /// </summary>
    private static BestJob? ToBest(BestJobDto? dto) => dto is null ? null
        : new BestJob(dto.FromCity ?? "", dto.ToCity ?? "", dto.Cargo ?? "",
            dto.DistanceKm, dto.Revenue, dto.DamagePercent, dto.FinishedAt ?? DateTimeOffset.Now);

    // ── Contracts ────────────────────────────────────────────────────

    public async Task<IReadOnlyList<CargoKind>> GetCargosAsync(string companyId, CancellationToken ct = default)
    {
        // A null response gives an empty list. Missing cargo names and kinds become "".
        var dto = await GetAsync<CargoListResponse>($"api/companies/{companyId}/contracts/cargos", ct);
        return (dto?.Cargos ?? new()).Select(c =>
            new CargoKind(c.Name ?? "", c.WeightKg, c.Kind ?? "", c.KindName ?? "")).ToList();
    }

    /// <summary>
    /// Not scoped to a company, unlike GetCitiesAsync below.
    /// </summary>
    public async Task<IReadOnlyList<City>> GetAllCitiesAsync(CancellationToken ct = default)
    {
        var dto = await GetAsync<CityListResponse>("api/global/cities", ct);
        return (dto?.Cities ?? new()).Select(c => new City(c.Name ?? "", c.Country ?? "")).ToList();
    }

    public async Task<IReadOnlyList<City>> GetCitiesAsync(
        string companyId, string? query = null, CancellationToken ct = default)
    {
        // The limit of 200 is always sent. That is why an optional search term is appended with
        // "&" rather than "?".
        var url = $"api/companies/{companyId}/contracts/cities?limit=200";
        // The search term is trimmed before escaping, so "  Berlin " is sent as q=Berlin.
        if (!string.IsNullOrWhiteSpace(query)) url += $"&q={Uri.EscapeDataString(query.Trim())}";
        var dto = await GetAsync<CityListResponse>(url, ct);
        return (dto?.Cities ?? new()).Select(c => new City(c.Name ?? "", c.Country ?? "")).ToList();
    }

    /// <summary>Suggested fee for an ad-hoc run.</summary>
    public async Task<Suggestion?> SuggestAsync(
        string companyId, string from, string to, int weightKg = 0, string? cargo = null, CancellationToken ct = default)
    {
        // A null from or to is escaped as an empty value rather than throwing. The weight is
        // always sent and defaults to 0.
        var url = $"api/companies/{companyId}/contracts/suggest" +
                  $"?from={Uri.EscapeDataString(from ?? "")}&to={Uri.EscapeDataString(to ?? "")}&weightKg={weightKg}";
        if (!string.IsNullOrWhiteSpace(cargo)) url += $"&cargo={Uri.EscapeDataString(cargo.Trim())}";
        // Null is returned when either the response or its suggestion object is missing. A missing
        // basis becomes "startwert".
        var dto = (await GetAsync<SuggestResponse>(url, ct))?.Suggestion;
        return dto is null ? null
            : new Suggestion(dto.DistanceKm, dto.Payout, dto.Penalty, dto.RatePerKm,
                             dto.Basis ?? "startwert", dto.Note ?? "",
                             dto.WeightKg, dto.Hours, dto.CargoKind);
    }

    /// <summary>
    /// Convenience overload that drops the economy and location from GetMarketWithEconomyAsync.
    /// </summary>
    public async Task<IReadOnlyList<Offer>> GetMarketAsync(
        string companyId, string? from = null, CancellationToken ct = default)
        => (await GetMarketWithEconomyAsync(companyId, from, ct)).Offers;

    /// <summary>Market with the economy the freight prices were computed from, plus
    /// the location the market was built for.</summary>
    public async Task<(IReadOnlyList<Offer> Offers, MarketEconomy? Economy, string? Standort)>
        GetMarketWithEconomyAsync(string companyId, string? from = null, CancellationToken ct = default)
    {
        var url = $"api/companies/{companyId}/contracts/market";
        // from is the first query parameter here, so it starts with "?". A blank value means no
        // location filter is sent.
        if (!string.IsNullOrWhiteSpace(from)) url += $"?from={Uri.EscapeDataString(from.Trim())}";
        var dto = await GetAsync<MarketResponse>(url, ct);
        // Economy stays null when the response has none. A missing freight mood defaults to
        // "normal".
        var economy = dto?.Economy is null ? null
            : new MarketEconomy(dto.Economy.DieselPrice, dto.Economy.FreightFactor,
                dto.Economy.FreightMood ?? "normal");
        // Offers default to an empty list. The location (Standort) is passed through exactly as
        // the server returned it, including null.
        return ((dto?.Offers ?? new()).Select(ToOffer).ToList(), economy, dto?.Standort);
    }

    /// <summary>The preview offer for a return load from the arrival city — null when
    /// there is none.</summary>
    public async Task<Offer?> GetRueckfrachtAsync(string companyId, string stadt, CancellationToken ct = default)
    {
        // A blank city returns null without making any request.
        if (string.IsNullOrWhiteSpace(stadt)) return null;
        var dto = await GetAsync<RueckfrachtAntwort>(
            $"api/companies/{companyId}/contracts/market/rueckfracht?city={Uri.EscapeDataString(stadt.Trim())}", ct);
        // Null when the response or its offer is missing, which signals that no return load
        // exists.
        return dto?.Offer is null ? null : ToOffer(dto.Offer);
    }

    public async Task<ApiResult> TakeOfferAsync(
        string companyId, string offerId, string? chainId = null, string? driverId = null, CancellationToken ct = default)
    {
        try
        {
            // A dictionary is used so that chainId and driverId are each left out when empty.
            // Taking an offer with neither posts just {}.
            var body = new Dictionary<string, object?>();
            if (!string.IsNullOrEmpty(chainId)) body["chainId"] = chainId;
            if (!string.IsNullOrEmpty(driverId)) body["driverId"] = driverId;
            using var response = await _http.PostAsJsonAsync(
                $"api/companies/{companyId}/contracts/market/{offerId}/take", body, Json, ct);
            // A 401 here goes through ReadErrorAsync like any other error status. TokenRejected is
            // not raised.
            return response.IsSuccessStatusCode
                ? ApiResult.Ok(UiText.T("Vom Markt genommen."))
                : ApiResult.Fail(await ReadErrorAsync(response, ct));
        }
        catch (Exception ex) { return ApiResult.Fail(UiText.F("Backend nicht erreichbar: {0}", ex.Message)); }
    }

    public async Task<IReadOnlyList<Chain>> GetChainsAsync(string companyId, CancellationToken ct = default)
    {
        var dto = await GetAsync<ChainListResponse>($"api/companies/{companyId}/contracts/chains", ct);
        // Each chain goes through ToChain, which also maps every leg with ToContract.
        return (dto?.Chains ?? new()).Select(ToChain).ToList();
    }

    public async Task<(ApiResult Result, Chain? Chain, IReadOnlyList<Offer> Next)> StartChainAsync(
        string companyId, string contractId, CancellationToken ct = default)
    {
        try
        {
            using var response = await _http.PostAsJsonAsync(
                $"api/companies/{companyId}/contracts/{contractId}/chain", new { }, Json, ct);
            // On failure the offers are an empty array rather than null, so callers can iterate
            // Next without checking.
            if (!response.IsSuccessStatusCode)
            {
                var err = await ReadErrorAsync(response, ct);
                return (ApiResult.Fail(err), null, Array.Empty<Offer>());
            }
            // A successful but empty or chain-less body still reports "Kette begonnen." with a
            // null chain.
            var dto = await response.Content.ReadFromJsonAsync<ChainResponse>(Json, ct);
            return (ApiResult.Ok(UiText.T("Kette begonnen.")),
                    dto?.Chain is null ? null : ToChain(dto.Chain),
                    (dto?.Next ?? new()).Select(ToOffer).ToList());
        }
        catch (Exception ex) { return (ApiResult.Fail(UiText.F("Backend nicht erreichbar: {0}", ex.Message)), null, Array.Empty<Offer>()); }
    }

    public async Task<(ApiResult Result, Chain? Chain, IReadOnlyList<Offer> Next)> GetChainAsync(
        string companyId, string chainId, CancellationToken ct = default)
    {
        var dto = await GetAsync<ChainResponse>($"api/companies/{companyId}/contracts/chains/{chainId}", ct);
        // A missing chain in the body is reported as "Kette nicht gefunden." whether the response
        // itself was null or just lacked the chain.
        if (dto?.Chain is null) return (ApiResult.Fail(UiText.T("Kette nicht gefunden.")), null, Array.Empty<Offer>());
        return (ApiResult.Ok(""), ToChain(dto.Chain), (dto.Next ?? new()).Select(ToOffer).ToList());
    }

    public async Task<ApiResult> AssignChainAsync(
        string companyId, string chainId, string? driverId, CancellationToken ct = default)
    {
        try
        {
            // driverId is passed through as given, including null.
            using var response = await _http.PostAsJsonAsync(
                $"api/companies/{companyId}/contracts/chains/{chainId}/assign",
                new { driverId }, Json, ct);
            return response.IsSuccessStatusCode
                ? ApiResult.Ok(UiText.T("Der Kette einen Fahrer gegeben."))
                : ApiResult.Fail(await ReadErrorAsync(response, ct));
        }
        catch (Exception ex) { return ApiResult.Fail(UiText.F("Backend nicht erreichbar: {0}", ex.Message)); }
    }

    /// <summary>
    /// The label falls back to the type and then to "?". A line with no label and type "toll" is
    /// shown as "toll", with an empty type field kept as "".
    /// </summary>
    private static AbrechnungsZeile ToLine(LineDto l) => new(l.Label ?? l.Type ?? "?", l.Amount, l.Type ?? "", l.Note);

    /// <summary>
    /// Null cost lines become an empty list. Each cost line is mapped through ToLine.
    /// </summary>
    private static Offer ToOffer(OfferDto o) => new(
        o.Id ?? "", o.FromCity ?? "", o.ToCity ?? "", o.Cargo ?? "",
        o.WeightKg, o.DistanceKm, o.Payout, o.Penalty, o.HoursLeft, o.RatePerKm, o.Urgent,
        o.Net, (o.Costs ?? new()).Select(ToLine).ToList(), o.Minutes, o.NetPerHour, o.AnfahrtKm);

    /// <summary>
    /// Null stops and legs become empty lists. DriverName stays null when the chain has no driver.
    /// </summary>
    private static Chain ToChain(ChainDto c) => new(
        c.ChainId ?? "", c.LegCount, c.FromCity ?? "", c.ToCity ?? "",
        c.Stops ?? new(), c.Payout, c.DistanceKm, c.DriverName, c.Done,
        (c.Legs ?? new()).Select(ToContract).ToList());

    // ── Reports / moderation ─────────────────────────────────────────

    public Task<AdminAntwort> MeldenAsync(string userId, string grund, string kontext = "", CancellationToken ct = default)
        => AdminSendenAsync("api/reports", new { userId, grund, kontext = kontext ?? "" }, ct, null, false);

    /// <summary>
    /// Same admin send path as MeldenAsync, with the user id placed directly in the route.
    /// </summary>
    public Task<AdminAntwort> VerwarnenAsync(string userId, string text, CancellationToken ct = default)
        => AdminSendenAsync($"api/mod/users/{userId}/verwarnung", new { text }, ct, null, false);

    public async Task<(IReadOnlyList<Meldung> Meldungen, int Offen)> GetMeldungenAsync(
        bool alle = false, CancellationToken ct = default)
    {
        // At most 100 reports are requested. "&alle=true" is added only when alle is set.
        var dto = await GetAsync<MeldungenDto>("api/mod/meldungen?limit=100" + (alle ? "&alle=true" : ""), ct);
        // Offen (open count) defaults to 0 when the response lacks it or is null.
        return ((dto?.Reports ?? new()).Select(ZuMeldung).ToList(), dto?.Open ?? 0);
    }

    /// <summary>
    /// Sends the outcome text for the report identified in the route.
    /// </summary>
    public Task<AdminAntwort> MeldungErledigtAsync(string meldungId, string ergebnis, CancellationToken ct = default)
        => AdminSendenAsync($"api/mod/meldungen/{meldungId}/erledigt", new { ergebnis }, ct, null, false);

    /// <summary>
    /// A report without a status counts as OPEN; a missing reporter or target is shown as "?".
    /// </summary>
    private static Meldung ZuMeldung(MeldungDto m) => new(
        m.Id ?? "", m.Reason ?? "", m.Context, m.Status ?? "OPEN", m.Outcome,
        m.HandledAt, m.CreatedAt ?? DateTimeOffset.Now,
        m.Reporter?.Id ?? "", m.Reporter?.DisplayName ?? "?", m.Target?.Id ?? "", m.Target?.DisplayName ?? "?");
}
