/*
 * Wraps the convoy server's REST API for company, job, contract, rank, ledger, founding and
 * convoy-room calls, signing every request with a bearer token. The constructor builds two
 * HttpClient instances that share the base address and token but differ in timeout. Most read
 * calls go through GetAsync, which turns an unauthorized response into the TokenRejected event and
 * a null result and turns any other failure status into null. Each public method then maps the
 * server DTOs onto the app's own records, filling missing strings, counts and enum-like codes with
 * fixed defaults. Write calls either go through SendAsync or post directly and convert errors and
 * exceptions into a result value.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace SyvaVex;

// HTTP-Client für den Convoy-Server. Hält die Anmeldung als Bearer-Token.
public sealed partial class ConvoyApiClient : IDisposable
{
    private readonly Dictionary<string, byte[]> _fotoSpeicher = new();

    // Avatar-Cache im Arbeitsspeicher.
    private readonly System.Collections.Concurrent.ConcurrentDictionary<string, byte[]> _avatarCache = new();

    /// <summary>
    /// Both clients get the same base URL and token. Only the timeout differs: 20 seconds for
    /// `_http` and 150 seconds for `_httpGeduldig`.
    /// </summary>
    public ConvoyApiClient(string baseUrl, string accessToken)
    {
        _http = Neu(baseUrl, accessToken, TimeSpan.FromSeconds(20));
        _httpGeduldig = Neu(baseUrl, accessToken, TimeSpan.FromSeconds(150));
    }

    /// <summary>
    /// Builds one configured client. The caller owns the returned instance, and Dispose releases
    /// both of them.
    /// </summary>
    private static HttpClient Neu(string baseUrl, string accessToken, TimeSpan timeout)
    {
        var http = new HttpClient
        {
            BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/"),
            Timeout = timeout,
            DefaultRequestHeaders = { Authorization = new AuthenticationHeaderValue("Bearer", accessToken) },
        };
        // Every request identifies itself with the ConvoyCore product token in the User-Agent
        // header.
        http.DefaultRequestHeaders.UserAgent.ParseAdd("ConvoyCore/1.0");
        return http;
    }

    /// <summary>Weist der Server unser gespeichertes Token ab, ist die Anmeldung
    /// aufgehoben. Da muss die Anwendung über die Anmeldung neu entscheiden, statt
    /// weiterzumachen, als wäre nichts gewesen.</summary>
    public event Action? TokenRejected;

    /// <summary>Das eigene Konto mitsamt aller Firmen, denen der Fahrer angehört.</summary>
    public async Task<AccountInfo?> GetAccountAsync(CancellationToken ct = default)
    {
        // Returns null on 401 or any failure status (401 also raises TokenRejected). Network and
        // JSON errors are not caught here and reach the caller.
        var me = await GetAsync<MeResponse>("api/auth/me", ct);
        if (me?.User is null) return null;

        // Missing strings become "" and a missing supporter block gives tier 0 and an empty name.
        var user = new DriverInfo(me.User.Id ?? "", me.User.DisplayName ?? "", me.User.Username ?? "",
            me.User.Email ?? "", me.User.IsAdmin, me.User.Supporter?.Tier ?? 0, me.User.Supporter?.Name ?? "",
            me.User.IsModerator, me.User.EmailVerified != false || me.VerificationRequired == false);

        // Memberships without a company object are dropped. A missing role defaults to "DRIVER".
        var companies = (me.Memberships ?? new())
            .Where(m => m.Company is not null)
            .Select(m => new MembershipInfo(m.Company!.Id ?? "", m.Company.Name ?? "", m.Company.Tag, m.Role ?? "DRIVER"))
            .ToList();

        return new AccountInfo(user, companies);
    }

    public async Task<CompanyDetails?> GetCompanyAsync(string companyId, CancellationToken ct = default)
    {
        var response = await GetAsync<CompanyResponse>($"api/companies/{companyId}", ct);
        var c = response?.Company;
        // A missing company kind defaults to the id "FIRMA" with the localized name "Spedition".
        return c is null ? null : new CompanyDetails(c.Id ?? "", c.Name ?? "", c.Tag, c.HomeCity, c.MemberCount,
            c.JobCount, c.Role ?? "DRIVER", c.HasDiscordWebhook, c.DiscordWebhookUrl, c.Purpose,
            c.Kind?.Id ?? "FIRMA", c.Kind?.Name ?? UiText.T("Spedition"), c.VerpflegungAn, c.PannenAn, c.LenkzeitAn);
    }

    /// <summary>Wandelt die Firma um; ob das geht, entscheidet der Server.</summary>
    public async Task<(bool Ok, string Message)> UpgradeCompanyAsync(string companyId, CancellationToken ct = default)
    {
        try
        {
            // Posts an empty JSON object, because the action is fully identified by the URL.
            using var response = await _http.PostAsJsonAsync(
                $"api/companies/{companyId}/umwandeln", new { }, Json, ct);

            // The 401 check comes before the general failure check so that TokenRejected fires
            // instead of the server's error text being shown.
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            { TokenRejected?.Invoke(); return (false, UiText.T("Die Anmeldung ist abgelaufen.")); }

            if (!response.IsSuccessStatusCode)
            {
                var failure = await ReadErrorAsync(response, ct);
                return (false, failure);
            }
            return (true, "");
        }
        catch (Exception ex)
        {
            // Exceptions such as timeouts, connection errors or cancellation are reported as a
            // failed result carrying the exception message rather than being thrown.
            return (false, ex.Message);
        }
    }

    public async Task<IReadOnlyList<JobInfo>> GetJobsAsync(string companyId, int pageSize = 25,
        string? driverId = null, DateTimeOffset? since = null, string? search = null, CancellationToken ct = default)
    {
        // Optional filters are appended only when set, and each value is URL-escaped.
        var url = $"api/companies/{companyId}/jobs?pageSize={pageSize}";
        if (!string.IsNullOrEmpty(driverId)) url += "&driverId=" + Uri.EscapeDataString(driverId);
        // The date is converted to UTC and written in the round-trip "o" format, so the server
        // gets an unambiguous instant regardless of the local offset.
        if (since is not null) url += "&from=" + Uri.EscapeDataString(since.Value.UtcDateTime.ToString("o"));
        if (!string.IsNullOrWhiteSpace(search)) url += "&search=" + Uri.EscapeDataString(search.Trim());

        var response = await GetAsync<JobListResponse>(url, ct);
        // Jobs without a finish time get DateTimeOffset.Now at mapping time, so two loads of the
        // same job can show different times. Missing game and source default to "ETS2" and
        // "MANUAL", and a missing driver name to "?".
        return (response?.Items ?? new()).Select(j => new JobInfo(
            j.Id ?? "", j.Game ?? "ETS2", j.Source ?? "MANUAL", j.FromCity ?? "", j.ToCity ?? "", j.Cargo ?? "",
            j.WeightKg, j.DistanceKm, j.DamagePercent, j.Revenue, j.Truck,
            j.Driver?.DisplayName ?? "?", j.FinishedAt ?? DateTimeOffset.Now, j.FleetTruckPlate, j.FleetTrailerPlate, j.FuelCost, j.StyleScore, j.StartedAt, j.Photo, j.CompanyIncome, j.GameRevenue)).ToList();
    }

    public async Task<CompanyStats?> GetStatsAsync(string companyId, int days = 30, CancellationToken ct = default)
    {
        // `days` selects the period that the Period totals refer to; the default is 30.
        var s = await GetAsync<StatsResponse>($"api/companies/{companyId}/stats?days={days}", ct);
        if (s is null) return null;

        // Every missing total or list becomes 0 or an empty list, so a sparse response still
        // yields a complete CompanyStats.
        return new CompanyStats(
            s.Totals?.Jobs ?? 0, s.Totals?.DistanceKm ?? 0, s.Totals?.Revenue ?? 0, s.Totals?.AvgDamage ?? 0,
            s.Period?.Jobs ?? 0, s.Period?.DistanceKm ?? 0, s.Period?.Revenue ?? 0,
            s.Leaderboard?.Month ?? "",
            (s.Leaderboard?.Entries ?? new()).Select(e => new DriverStanding(e.Rank, e.Driver?.DisplayName ?? "?", e.DistanceKm, e.Jobs, e.Revenue)).ToList(),
            (s.PerDriver ?? new()).Select((d, i) => new DriverStanding(i + 1, d.Driver?.DisplayName ?? "?", d.DistanceKm, d.Jobs, d.Revenue)).ToList(),
            (s.Ranking ?? new()).Select(r => new RankStanding(r.Place, r.Driver?.DisplayName ?? "?", r.Rank ?? "", r.Level, r.DistanceKm, r.ToNext, r.Progress)).ToList(),
            (s.Monthly ?? new()).Select(m => new MonthPoint(m.Month ?? "", m.Jobs, m.DistanceKm, m.Revenue)).ToList(),
            (s.Daily ?? new()).Select(d => new DayPoint(d.Label ?? "", d.Jobs, d.Revenue, d.IsToday)).ToList(),
            s.Totals?.AvgStyle ?? 0);
    }

    public async Task<IReadOnlyList<MemberInfo>> GetMembersAsync(string companyId, CancellationToken ct = default)
    {
        var response = await GetAsync<MemberListResponse>($"api/companies/{companyId}/members", ct);
        // The display name is passed through MitAdminKennung together with IsAdmin. Live data is
        // only mapped when the server sent it, and a missing accent falls back to
        // AppearanceDesign.StandardAkzent.
        return (response?.Members ?? new()).Select(m => new MemberInfo(
            m.UserId ?? "", MitAdminKennung(m.DisplayName, m.IsAdmin), m.Role ?? "DRIVER", m.Jobs, m.DistanceKm,
            m.Revenue, UiText.T(m.Rank?.Name ?? ""), ToRank(m.Rank),
            m.Live is null ? null : new MemberLive(m.Live.Truck, m.Live.Parked, m.Live.Refueling), m.Motto ?? "",
            m.Accent ?? AppearanceDesign.StandardAkzent, m.HasAvatar, m.AvatarUpdatedAt, m.Substitute, m.SubstituteUntil,
            m.IsAdmin, m.SupporterTier, m.WageMode, m.WageValue, m.WageMonthly, m.ProbationUntil, m.AbsentUntil, m.CompanyRank)).ToList();
    }

    /// <summary>
    /// A missing rank maps to RankInfo.Unknown. Rank names are localized through UiText, a missing
    /// name defaults to "Anwärter", and the next rank stays null when absent.
    /// </summary>
    private static RankInfo ToRank(MemberRankDto? r) => r is null ? RankInfo.Unknown
        : new RankInfo(UiText.T(r.Name ?? "Anwärter"), r.Level, r.Xp, r.ToNext, r.Progress, r.Next?.Name is { } next ? UiText.T(next) : null,
                       r.Jobs, r.DistanceKm, r.Offences, r.OnTimeJobs, r.CleanRate, r.AvgDistanceKm);

    /// <summary>Die Version des Launchers, die der Server ausliefert – damit die installierte App
    /// gegen die auf dem Server ausliegende Fassung geprüft werden kann.</summary>
    public async Task<string?> GetLauncherVersionAsync(CancellationToken ct = default)
    {
        try
        {
            // All three launcher-meta methods request the same endpoint independently, so calling
            // them together costs three requests.
            var response = await GetAsync<LauncherVersionResponse>("api/meta/launcher", ct);
            return response?.Version;
        }
        catch { return null; }
    }

    /// <summary>Die Anwendungskennung für Discord Rich Presence, wie der Server sie ausliefert;
    /// null, wenn er keine liefert.</summary>
    public async Task<string?> GetDiscordAppIdAsync(CancellationToken ct = default)
    {
        // Any exception, including cancellation, yields null. A blank app id is also reported as
        // null.
        try
        {
            var response = await GetAsync<LauncherVersionResponse>("api/meta/launcher", ct);
            return string.IsNullOrWhiteSpace(response?.DiscordAppId) ? null : response.DiscordAppId;
        }
        catch { return null; }
    }

    /// <summary>Die angekündigte Wartung des Servers, falls eine eingetragen ist.</summary>
    public async Task<WartungInfo?> GetWartungAsync(CancellationToken ct = default)
    {
        try
        {
            // No maintenance block means no maintenance.
            var response = await GetAsync<LauncherVersionResponse>("api/meta/launcher", ct);
            if (response?.Maintenance is null) return null;
            // A missing or unparseable time becomes null, but the text and the active flag are
            // still returned.
            return new WartungInfo(DateTimeOffset.TryParse(response.Maintenance.At, out var t) ? t : null, response.Maintenance.Text ?? "", response.Maintenance.Active);
        }
        catch { return null; }
    }

    /// <summary>Die Client-ID der Spotify-App.</summary>
    public async Task<string?> GetSpotifyClientIdAsync(CancellationToken ct = default)
    {
        // Like the other meta calls, every failure is swallowed and reported as null.
        try
        {
            var response = await GetAsync<SpotifyMetaResponse>("api/meta/spotify", ct);
            return response?.ClientId;
        }
        catch { return null; }
    }

    /// <summary>Widerruft eine Anmeldung. Fehlschläge spielen keine Rolle: die Anwendung
    /// meldet sich ohnehin ab, ob es klappt oder nicht.</summary>
    public async Task RevokeTokenAsync(string tokenId, CancellationToken ct = default)
    {
        // The response is disposed immediately, and both its status and any exception are ignored.
        try { using var _ = await _http.DeleteAsync("api/auth/tokens/" + tokenId, ct); }
        catch { }
    }

    /// <summary>
    /// The single read path shared by most getters. A 401 raises TokenRejected and returns null,
    /// and any other non-success status also returns null. Only a success response is deserialized
    /// with the shared Json options. Exceptions from sending or parsing are not caught.
    /// </summary>
    private async Task<T?> GetAsync<T>(string url, CancellationToken ct) where T : class
    {
        using var response = await _http.GetAsync(url, ct);
        if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
        { TokenRejected?.Invoke(); return null; }
        if (!response.IsSuccessStatusCode) return null;

        // A JSON body of literal null also ends up as a null result.
        return await response.Content.ReadFromJsonAsync<T>(Json, ct);
    }

    /// <summary>Legt einen API-Schlüssel für die Firma an und liefert sein Token; null bei Fehlschlag.</summary>
    public async Task<string?> CreateApiKeyAsync(string companyId, string name, CancellationToken ct = default)
    {
        try
        {
            // The request body is just the key name.
            using var response = await _http.PostAsJsonAsync("api/companies/" + companyId + "/api-keys", new { name }, Json, ct);
            // Any failure status, including 401, returns null here without raising TokenRejected.
            if (!response.IsSuccessStatusCode) return null;

            var created = await response.Content.ReadFromJsonAsync<ApiKeyResponse>(Json, ct);
            // A success response without a token also returns null.
            return created?.Token;
        }
        catch (Exception) { return null; }
    }

    /// <summary>Gründet eine Firma; der Fahrer wird ihr Besitzer. Die Antwort trägt Gebühr,
    /// Standortpreis und Kreditkonditionen, damit die Oberfläche danach mit den echten Zahlen weiterarbeitet.</summary>
    public async Task<FoundOutcome> FoundAsync(string name, string tag, string kind, string purpose,
        string homeCity, CancellationToken ct = default)
    {
        try
        {
            // Only the home city is trimmed before sending.
            var body = new Dictionary<string, object?>
            {
                ["name"] = name, ["kind"] = kind, ["purpose"] = purpose,
                ["homeCity"] = homeCity.Trim(),
            };
            // The tag is optional and is sent trimmed, only when it is not blank.
            if (!string.IsNullOrWhiteSpace(tag)) body["tag"] = tag.Trim();

            using var response = await _http.PostAsJsonAsync("api/companies", body, Json, ct);
            // On failure the server's error text is returned, and the membership and all money
            // figures stay empty or zero.
            if (!response.IsSuccessStatusCode)
                return new FoundOutcome(ApiResult.Fail(await ReadErrorAsync(response, ct)), null, 0, null, 0, 0, 0);

            var doc  = await response.Content.ReadFromJsonAsync<FoundResponse>(Json, ct);
            var dto = doc?.Company;
            // A success response without a company id is treated as a failure, because the
            // membership built below needs the id.
            if (dto?.Id is null)
                return new FoundOutcome(ApiResult.Fail(UiText.T("Der Betrieb kam ohne Kennung zurück.")), null, 0, null, 0, 0, 0);

            return new FoundOutcome(ApiResult.Ok("Angemeldet."),
                new Membership(dto.Id, dto.Name ?? name, dto.Tag, "OWNER", 1, 0, false, null, 0, false, null, null),
                doc?.Fee ?? 0, doc?.Branch?.City, doc?.Branch?.Price ?? 0,
                doc?.Loan?.Rate ?? 0, doc?.Loan?.Months ?? 0);
        }
        catch (Exception ex)
        {
            // Network and parsing exceptions become a failed outcome whose localized text includes
            // the exception message.
            return new FoundOutcome(ApiResult.Fail(UiText.F("Backend nicht erreichbar: {0}", ex.Message)), null, 0, null, 0, 0, 0);
        }
    }

    /// <summary>Rechtsformen, Länder mit ihren Städten und Kreditbedingungen für die Gründung in einem Aufruf.</summary>
    public async Task<GruendungInfo?> GetGruendungAsync(CancellationToken ct = default)
    {
        // Null when the request failed or the token was rejected.
        var doc = await GetAsync<GruendungResponse>("api/companies/gruendung", ct);
        if (doc is null) return null;

        // Local mapping functions keep the nested list conversions readable. A missing name falls
        // back to "".
        static RechtsformInfo Form(RechtsformDto f) => new(f.Id ?? "", f.Name ?? "", f.Fee, f.Hint ?? "", f.CanInvite);
        static StadtAngebot City(StadtDto s) => new(s.Name ?? "", s.Pop, s.Price, s.Rate, s.Total, s.Monthly);
        // A country name falls back to its code, and then to "".
        static LandInfo Country(GruendungLandDto l) => new(l.Code ?? "", l.Name ?? l.Code ?? "", (l.Cities ?? new()).Select(City).ToList());

        return new GruendungInfo(
            (doc.Forms ?? new()).Select(Form).ToList(),
            (doc.Countries ?? new()).Select(Country).ToList(),
            new KreditBedingungen(doc.Terms?.Markup ?? 0.1, doc.Terms?.Months ?? 52, doc.Terms?.IntervalHours ?? 168));
    }

    /// <summary>Der Verlauf einer Firma, seitenweise über einen Cursor.</summary>
    public async Task<CompanyHistoryResult> GetCompanyHistoryAsync(string companyId, string? cursor = null, CancellationToken ct = default)
        => await GetAsync<CompanyHistoryResult>($"api/companies/{Uri.EscapeDataString(companyId)}/history" + (cursor is null ? "" : "?cursor=" + Uri.EscapeDataString(cursor)), ct)
           ?? throw new InvalidOperationException(UiText.T("Der Firmenverlauf konnte nicht geladen werden."));

    /// <summary>
    /// Unlike the nullable getters, this one and the history call turn a failed load into an
    /// InvalidOperationException with a localized message.
    /// </summary>
    public async Task<CompanyRanksResult> GetCompanyRanksAsync(string companyId, CancellationToken ct = default)
        => await GetAsync<CompanyRanksResult>($"api/companies/{companyId}/ranks", ct)
           ?? throw new InvalidOperationException(UiText.T("Die Firmenränge konnten nicht geladen werden."));

    public Task<ApiResult> SaveCompanyRankAsync(string companyId, string? rankId, string name, string color, string[] permissions, CancellationToken ct = default)
        => SendAsync(rankId is null ? HttpMethod.Post : HttpMethod.Put,
            "api/companies/" + companyId + "/ranks" + (rankId is null ? "" : "/" + rankId),
            new { name, color, permissions }, ct);

    public Task<ApiResult> DeleteCompanyRankAsync(string companyId, string rankId, CancellationToken ct = default)
        => SendAsync(HttpMethod.Delete, "api/companies/" + companyId + "/ranks/" + rankId, null, ct);

    /// <summary>
    /// The body is `{ rankId }`, serialized to a JsonElement before it is handed to SendAsync.
    /// </summary>
    public Task<ApiResult> AssignCompanyRankAsync(string companyId, string userId, string rankId, CancellationToken ct = default)
        => SendAsync(HttpMethod.Put, "api/companies/" + companyId + "/ranks/members/" + userId,
            JsonSerializer.SerializeToElement(new { rankId }), ct);

    /// <summary>Die Auftragstafel einer Firma, wahlweise nach Status gefiltert oder nur die eigenen Aufträge.
    /// Gefiltert wird beim Server.</summary>
    public async Task<IReadOnlyList<ContractInfo>> GetContractsAsync(string companyId,
        string? filter = null, bool onlyMine = false, CancellationToken ct = default)
    {
        // At most 100 contracts are requested per call. Filtering by status and by owner happens
        // on the server through the query string.
        var url = $"api/companies/{companyId}/contracts?limit=100";
        if (!string.IsNullOrEmpty(filter)) url += "&status=" + Uri.EscapeDataString(filter);
        if (onlyMine) url += "&mine=true";

        var response = await GetAsync<ContractListResponse>(url, ct);
        // A failed load gives an empty list, so callers cannot tell a failure from an empty board.
        return (response?.Contracts ?? new()).Select(ToContract).ToList();
    }

    /// <summary>
    /// Accept, release and convoy are POSTs to action sub-paths, and cancel is a DELETE on the
    /// contract itself. None of them sends a body.
    /// </summary>
    public Task<ApiResult> AcceptContractAsync(string companyId, string contractId, CancellationToken ct = default)
        => SendAsync(HttpMethod.Post, $"api/companies/{companyId}/contracts/{contractId}/accept", null, ct);
    /// <summary>Gibt den eigenen Auftrag zurück auf die Tafel.</summary>
    public Task<ApiResult> ReleaseContractAsync(string companyId, string contractId, CancellationToken ct = default)
        => SendAsync(HttpMethod.Post, $"api/companies/{companyId}/contracts/{contractId}/release", null, ct);
    public Task<ApiResult> CancelContractAsync(string companyId, string contractId, CancellationToken ct = default)
        => SendAsync(HttpMethod.Delete, $"api/companies/{companyId}/contracts/{contractId}", null, ct);
    /// <summary>Bindet den Auftrag in einen Konvoi, auf Wunsch zusammen mit
    /// <paramref name="withContractId"/>.</summary>
    public Task<ApiResult> ConvoyContractAsync(string companyId, string contractId, string? withContractId = null, CancellationToken ct = default)
        => SendAsync(HttpMethod.Post, $"api/companies/{companyId}/contracts/{contractId}/convoy",
            !string.IsNullOrEmpty(withContractId) ? new { convoyId = withContractId } : (object)new { }, ct);
    /// <summary>
    /// Assigning a driver and scheduling both PATCH the same contract resource, each sending only
    /// its own fields.
    /// </summary>
    public Task<ApiResult> AssignContractAsync(string companyId, string contractId, string driverId, CancellationToken ct = default)
        => SendAsync(HttpMethod.Patch, $"api/companies/{companyId}/contracts/{contractId}", new { driverId }, ct);

    public Task<ApiResult> ScheduleContractAsync(string companyId, string contractId, int startGame, int minutes = 0, CancellationToken ct = default)
    {
        var body = new Dictionary<string, object?> { ["plannedStartGame"] = startGame };
        // A duration of 0 or less is left out, so only the planned start is sent.
        if (minutes > 0) body["plannedMinutes"] = minutes;
        return SendAsync(HttpMethod.Patch, $"api/companies/{companyId}/contracts/{contractId}", body, ct);
    }

    /// <summary>Legt einen Auftrag an.</summary>
    public Task<ApiResult> CreateContractAsync(string companyId, string fromCity, string toCity,
        string cargo, int weightKg, int distanceKm, long payout, long penalty, int hours,
        string? driverId, string game, string? truckId = null, string? trailerId = null,
        bool originAny = false, int? windowHours = null, CancellationToken ct = default)
    {
        // Text fields are trimmed before sending. Optional fields are added below only when they
        // carry a value.
        var body = new Dictionary<string, object?>
        {
            ["fromCity"] = fromCity.Trim(), ["toCity"] = toCity.Trim(), ["cargo"] = cargo.Trim(),
            ["weightKg"] = weightKg, ["distanceKm"] = distanceKm,
            ["payout"] = payout, ["penalty"] = penalty, ["game"] = game,
        };
        // With originAny the start city is removed from the body and replaced by the originAny
        // flag, so the server never receives both.
        if (originAny) { body.Remove("fromCity"); body["originAny"] = true; }
        if (!string.IsNullOrEmpty(driverId)) body["driverId"] = driverId;
        // A deadline of 0 or less hours is omitted.
        if (hours > 0) body["deadlineHours"] = hours;
        // A window of 0 is still sent; only null omits it.
        if (windowHours is not null) body["windowHours"] = windowHours;
        if (!string.IsNullOrEmpty(truckId)) body["truckId"] = truckId;
        if (!string.IsNullOrEmpty(trailerId)) body["trailerId"] = trailerId;

        return SendAsync(HttpMethod.Post, $"api/companies/{companyId}/contracts", body, ct);
    }

    public async Task<CompanyLedger?> GetLedgerAsync(string companyId, CancellationToken ct = default)
    {
        var response = await GetAsync<LedgerResponse>($"api/companies/{companyId}/ledger", ct);
        // Null when the request failed or the token was rejected.
        if (response is null) return null;

        return new CompanyLedger(
            response.Balance, response.Iban ?? "",
            response.FleetValue, response.NetWorth,
            response.Period?.Income ?? 0, Math.Abs(response.Period?.Salaries ?? 0), Math.Abs(response.Period?.Penalties ?? 0),
            response.SalariesPaid,
            response.Contracts?.Open ?? 0, (response.Contracts?.Assigned ?? 0) + (response.Contracts?.Accepted ?? 0),
            response.Contracts?.Delivered ?? 0, response.Contracts?.Failed ?? 0,
            response.Contracts?.OutstandingPayout ?? 0);
    }

    /// <summary>
    /// Missing codes default to "ETS2" for the game, "OPEN" for the status, "OHNE" for the window
    /// state and "STANDARD" for the cargo class.
    /// </summary>
    private static ContractInfo ToContract(ContractDto c) => new(
        c.Id ?? "", c.Game ?? "ETS2", c.FromCity ?? "", c.ToCity ?? "", c.Cargo ?? "",
        c.WeightKg, c.DistanceKm, c.Payout, c.Penalty, c.DeadlineGame, c.TruckPlate, c.TrailerPlate,
        c.Status ?? "OPEN", c.Note, c.Driver?.Id, c.Driver?.DisplayName, c.IsLate, c.NumberText, c.ConvoyId,
        c.OriginAny, c.WindowText ?? "", c.WindowState ?? "OHNE", c.FromCountry, c.ToCountry, c.CargoClass ?? "STANDARD");

    // ——— Konvoiraum ———

    public async Task<ConvoyRoomInfo> GetConvoyRoomAsync(string companyId, string eventId, CancellationToken ct = default)
        => await GetAsync<ConvoyRoomInfo>($"api/companies/{companyId}/convoys/{eventId}/room", ct)
            ?? throw new InvalidOperationException(UiText.T("Der Konvoiraum ist gerade nicht erreichbar. Bitte aktualisieren. Möglicherweise ist der Termin beendet oder der Server noch nicht aktualisiert."));

    /// <summary>
    /// Readiness and signals are separate POSTs on the room, each sending a single field.
    /// </summary>
    public Task<ApiResult> SetConvoyReadyAsync(string companyId, string eventId, bool ready, CancellationToken ct = default)
        => SendAsync(HttpMethod.Post, $"api/companies/{companyId}/convoys/{eventId}/room/ready", new { ready }, ct);

    public Task<ApiResult> SendConvoySignalAsync(string companyId, string eventId, string signal, CancellationToken ct = default)
        => SendAsync(HttpMethod.Post, $"api/companies/{companyId}/convoys/{eventId}/room/signal", new { signal }, ct);

    /// <summary>
    /// Releases both HTTP clients. The instance must not be used after this call.
    /// </summary>
    public void Dispose()
    {
        _http.Dispose();
        _httpGeduldig.Dispose();
    }
}
