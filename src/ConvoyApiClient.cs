/*
 * Wraps the server's admin endpoints and the player image endpoints in typed async methods. Read
 * methods fetch a DTO through GetAsync and map it into records; missing strings become "" or a
 * placeholder, and missing timestamps become the current local time. Admin write methods go
 * through AdminSendenAsync or AdminLoeschenAsync, which turn an HTTP 401, any other error status
 * or an exception into a failed AdminAntwort instead of throwing, and raise TokenRejected on 401.
 * Player and company lists page through server cursors until none is returned and throw if a
 * cursor repeats. All requests shown go through the shared _http client.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace SyvaVex;

/// <summary>
/// HTTP-Client für den MIRALIO-Server.
/// </summary>
public sealed partial class ConvoyApiClient : IDisposable
{
    private readonly HttpClient _http;
    private readonly HttpClient _httpGeduldig;

    // ── Admin ────────────────────────────────────────────────────────────

    public async Task<AdminUeberblick?> GetAdminUeberblickAsync(CancellationToken ct = default)
    {
        // A null DTO gives a null overview rather than one filled with zeros.
        var dto = await GetAsync<UeberblickDto>("api/admin/overview", ct);
        if (dto == null) return null;
        // A missing Days list becomes an empty list, and a day without a label gets "" so the
        // record never holds null there.
        return new AdminUeberblick(dto.Players, dto.Banned, dto.Companies, dto.Jobs,
            dto.JobsToday, dto.TicketsOpen, dto.TicketsTotal, dto.Online,
            (dto.Days ?? new()).Select(d => new TagWert(d.Day ?? "", d.Registrations, d.Jobs)).ToList());
    }

    /// <summary>Jetzt unterwegs.</summary>
    public async Task<IReadOnlyList<AdminLiveFahrer>> GetAdminLiveAsync(CancellationToken ct = default)
    {
        var dto = await GetAsync<LiveListeDto>("api/admin/live", ct);
        // A missing driver list yields an empty list. A missing SeenAt is replaced by the current
        // local time, so such a driver shows as seen just now.
        return (dto?.Drivers ?? new()).Select(d => new AdminLiveFahrer(
            d.UserId ?? "", d.Name ?? "?", d.Username ?? "", d.Company ?? "", d.Truck,
            d.Parked, d.OnJob, d.From, d.To, d.Cargo, d.SpeedKmh, d.RouteKm, d.SeenAt ?? DateTimeOffset.Now)).ToList();
    }

    /// <summary>Die Server-Schalter: Neuanmeldung, Gründung und Wartung.</summary>
    public async Task<ServerSchalter?> GetSchalterAsync(CancellationToken ct = default)
    {
        var dto = await GetAsync<SchalterHuelleDto>("api/admin/schalter", ct);
        // Null is returned both when the request yields nothing and when the wrapper lacks
        // Settings.
        return dto?.Settings == null ? null : ZuSchalter(dto.Settings);
    }

    /// <summary>Admin-Schalter speichern und danach neu laden.</summary>
    public async Task<(AdminAntwort Antwort, ServerSchalter? Schalter)> SchalterSetzenAsync(ServerSchalter s, CancellationToken ct = default)
    {
        // Sent as PUT. Null text fields go out as "" so the server always receives strings for
        // maintenanceText and maintenanceAt.
        var serverAntwort = await AdminSendenAsync("api/admin/schalter", new
        {
            registrationOpen = s.RegistrationOpen,
            foundingOpen = s.FoundingOpen,
            maintenance = s.Maintenance,
            maintenanceText = s.MaintenanceText ?? "",
            maintenanceAt = s.MaintenanceAt ?? "",
        }, ct, HttpMethod.Put);
        // On failure nothing is reloaded and the second element is null.
        if (!serverAntwort.Success) return (serverAntwort, null);
        // After a successful save the switches are read back from the server. The second element
        // can still be null if that reload yields nothing, even though the save succeeded.
        return (serverAntwort, await GetSchalterAsync(ct));
    }

    /// <summary>
    /// Null texts become "" so callers can bind them without null checks.
    /// </summary>
    private static ServerSchalter ZuSchalter(SchalterDto s) => new(s.RegistrationOpen, s.FoundingOpen, s.Maintenance, s.MaintenanceText ?? "", s.MaintenanceAt ?? "");

    /// <summary>Alle Spieler, nach Anzeigename sortiert und seitenweise geladen.</summary>
    public async Task<IReadOnlyList<AdminSpieler>> GetAdminSpielerAsync(string? suche, bool nurGesperrt = false, CancellationToken ct = default)
    {
        // Each page requests up to 200 users. q is always sent, empty when there is no search, and
        // banned=true is added only when nurGesperrt is set.
        var url = "api/admin/users?limit=200&q=" + Uri.EscapeDataString(suche ?? "") + (nurGesperrt ? "&banned=true" : "");
        var result = new List<AdminSpieler>();
        // A null cursor means the first page. The loop ends when the server stops returning a
        // cursor.
        string? cursor = null;
        var seen = new HashSet<string>();
        do
        {
            // The cursor is escaped before it is appended. For example, page one has no cursor,
            // and page two adds &cursor= with the value from page one.
            var dto = await GetAsync<SpielerListeDto>(url + (cursor == null ? "" : "&cursor=" + Uri.EscapeDataString(cursor)), ct);
            result.AddRange((dto?.Users ?? new()).Select(ZuSpieler));
            cursor = dto?.NextCursor;
            // seen catches a server that hands back a cursor it already gave. With cursors A, B,
            // A, the third Add fails and the method throws instead of looping forever. This is the
            // one failure in this path that is thrown rather than returned.
            if (cursor != null && !seen.Add(cursor))
                throw new InvalidOperationException(UiText.T("Die Spielerliste konnte nicht vollständig geladen werden."));
        }
        while (cursor != null);
        // DistinctBy keeps the first occurrence of each Id across pages. Players are sorted by
        // display name ignoring case in the current culture, with Username as the tie-breaker.
        return result.DistinctBy(s => s.Id).OrderBy(s => s.DisplayName, StringComparer.CurrentCultureIgnoreCase)
                     .ThenBy(s => s.Username).ToList();
    }

    /// <summary>Konto sperren. Mit Tagen ist die Sperre befristet.</summary>
    public Task<AdminAntwort> SperrenAsync(string userId, string grund, int? tage = null, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/ban", tage == null ? new
        {
            reason = grund ?? "",
        } : new
        {
            reason = grund ?? "",
            days = tage.Value,
        }, ct);

    /// <summary>
    /// Sends an empty JSON object because AdminSendenAsync always attaches a JSON body.
    /// </summary>
    public Task<AdminAntwort> EntsperrenAsync(string userId, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/unban", new { }, ct);

    /// <summary>Admin-Rechte ein- oder ausschalten.</summary>
    public Task<AdminAntwort> AdminRechteSetzenAsync(string userId, bool isAdmin, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/admin", new { isAdmin }, ct);

    /// <summary>Moderator-Rechte ein- oder ausschalten.</summary>
    public Task<AdminAntwort> ModeratorSetzenAsync(string userId, bool isModerator, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/moderator", new { isModerator }, ct);

    /// <summary>Eine Kurzsperre aufheben.</summary>
    public Task<AdminAntwort> KurzsperreAufhebenAdminAsync(string userId, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/kurzsperre-aufheben", new { }, ct);

    /// <summary>Einen Moderationseintrag als geprüft markieren.</summary>
    public Task<AdminAntwort> ModerationGeprueftAsync(string eintragId, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/moderation/{eintragId}/geprueft", new { }, ct);

    // ── Firmen und Tickets ───────────────────────────────────────

    /// <summary>Alle Firmen, nach Name sortiert.</summary>
    public async Task<IReadOnlyList<AdminFirma>> GetAdminFirmenAsync(string? suche, CancellationToken ct = default)
    {
        // Raw DTOs are collected first, so deduplication works on the server's Id before any
        // mapping.
        var result = new List<FirmaDto>();
        string? cursor = null;
        var seen = new HashSet<string>();
        do
        {
            // Same cursor paging as the player list: 200 per page, with the search term always
            // present and escaped.
            var dto = await GetAsync<FirmenListeDto>("api/admin/companies?limit=200&q=" + Uri.EscapeDataString(suche ?? "") + (cursor == null ? "" : "&cursor=" + Uri.EscapeDataString(cursor)), ct);
            result.AddRange(dto?.Companies ?? new());
            cursor = dto?.NextCursor;
            // A repeated cursor throws to stop an endless paging loop.
            if (cursor != null && !seen.Add(cursor))
                throw new InvalidOperationException(UiText.T("Die Firmenliste konnte nicht vollständig geladen werden."));
        }
        while (cursor != null);
        // DistinctBy runs on the nullable Id, so all companies without an Id collapse into one
        // entry. A missing name shows as "?" and sorts by its null key ahead of named companies.
        return result.DistinctBy(c => c.Id).OrderBy(c => c.Name, StringComparer.CurrentCultureIgnoreCase).Select(c => new AdminFirma(c.Id ?? "", c.Name ?? "?", c.Tag,
            c.HomeCity, c.CreatedAt, c.Members, c.Humans, c.Jobs, c.Balance,
            c.OwnerName, c.OwnerId, c.Npc)).ToList();
    }

    public async Task<IReadOnlyList<TicketInfo>> GetAdminTicketsAsync(bool alle, CancellationToken ct = default)
    {
        // Without alle, the query string is left off and the server decides which tickets to
        // return.
        var dto = await GetAsync<TicketListeDto>("api/admin/tickets" + (alle ? "?all=true" : ""), ct);
        return (dto?.Tickets ?? new()).Select(ZuTicket).ToList();
    }

    public async Task<TicketInfo?> GetAdminTicketAsync(string id, CancellationToken ct = default)
    {
        // Null is returned when nothing comes back or the response holds no Ticket.
        var dto = await GetAsync<TicketEinzelDto>("api/admin/tickets/" + id, ct);
        return dto?.Ticket == null ? null : ZuTicket(dto.Ticket);
    }

    public Task<AdminAntwort> AdminTicketAntwortenAsync(string id, string text, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/tickets/{id}/messages", new { text }, ct);

    public Task<AdminAntwort> AdminTicketStatusAsync(string id, string status, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/tickets/{id}/status", new { status }, ct);

    /// <summary>Ob der eingeloggte Spieler Admin ist.</summary>
    public async Task<bool?> BinIchAdminAsync(CancellationToken ct = default)
    {
        // Returns null, not false, when the request yields nothing or the response has no User.
        // Callers can tell "unknown" from "not admin".
        var dto = await GetAsync<MeResponse>("api/auth/me", ct);
        return dto?.User?.IsAdmin;
    }

    // ── Admin-Schreibaktionen ────────────────────────────────────────────

    /// <summary>POST/PUT/PATCH mit Admin-Prüfung; gibt eine lesbare Meldung zurück.</summary>
    private async Task<AdminAntwort> AdminSendenAsync(string url, object body, CancellationToken ct, HttpMethod? method = null, bool financialResult = false)
    {
        // Every exception, including cancellation through ct, ends as a failed AdminAntwort
        // carrying the exception message. Callers never see a throw from here.
        try
        {
            // Without a method, the request is a POST.
            using var request = new HttpRequestMessage(method ?? HttpMethod.Post, url)
            {
                Content = JsonContent.Create(body, options: Json),
            };
            using var response = await _http.SendAsync(request, ct);
            // 401 is checked before the general failure so an expired login raises TokenRejected
            // and gets its own message instead of the server's error text.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                TokenRejected?.Invoke();
                return new AdminAntwort(false, UiText.T("Die Anmeldung ist abgelaufen."));
            }
            if (!response.IsSuccessStatusCode)
            {
                // Any other non-success status returns the error text that ReadErrorAsync extracts
                // from the response.
                var meldung = await ReadErrorAsync(response, ct);
                return new AdminAntwort(false, meldung);
            }
            // Plain actions succeed on any 2xx status without reading the body.
            if (!financialResult) return new AdminAntwort(true);
            // Financial actions also need a body with Ok set to true. A 2xx with a missing or
            // false Ok counts as unconfirmed.
            var result = await response.Content.ReadFromJsonAsync<AdminResultDto>(Json, ct);
            if (result?.Ok != true)
                return new AdminAntwort(false, UiText.T("Der Server hat die Änderung nicht bestätigt."));
            // The figures from the server are passed through so the caller can show counts, sums
            // and the new balance.
            return new AdminAntwort(true, "", result.Count, result.Sum, result.ArchivedCount, result.Balance);
        }
        catch (Exception e) { return new AdminAntwort(false, e.Message); }
    }

    /// <summary>Setzt den [ADMIN]-Präfix vor den Namen, wenn er noch fehlt.</summary>
    internal static string MitAdminKennung(string? name, bool isAdmin) =>
        isAdmin && !string.IsNullOrEmpty(name) && !name.StartsWith("[ADMIN]", StringComparison.Ordinal)
            ? "[ADMIN] " + name
            : name ?? "";

    /// <summary>DELETE mit Admin-Prüfung.</summary>
    private async Task<AdminAntwort> AdminLoeschenAsync(string url, CancellationToken ct)
    {
        // Same outcome rules as AdminSendenAsync, but for DELETE without a body. Any 2xx counts as
        // success and the body is never read.
        try
        {
            using var response = await _http.DeleteAsync(url, ct);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                TokenRejected?.Invoke();
                return new AdminAntwort(false, UiText.T("Die Anmeldung ist abgelaufen."));
            }
            if (!response.IsSuccessStatusCode)
            {
                var meldung = await ReadErrorAsync(response, ct);
                return new AdminAntwort(false, meldung);
            }
            return new AdminAntwort(true);
        }
        catch (Exception e) { return new AdminAntwort(false, e.Message); }
    }
    /// <summary>
    /// A missing role defaults to "DRIVER". The two numeric Membership fields are always 0 here
    /// because the user list does not supply them.
    /// </summary>
    private static AdminSpieler ZuSpieler(SpielerDto u) => new(
        u.Id ?? "", u.Username ?? "", u.DisplayName ?? "", u.Email ?? "",
        u.CreatedAt, u.IsAdmin, u.BannedAt, u.BanReason, u.Jobs,
        (u.Companies ?? new()).Select(c => new Membership(
            c.Id ?? "", c.Name ?? "?", c.Tag, c.Role ?? "DRIVER", 0, 0, c.Substitute)).ToList(),
        u.IsModerator, u.SuspendedUntil, u.SuspendReason, u.BannedUntil);

    /// <summary>
    /// Shared by admin and non-admin ticket reads. Missing values default to category "SONSTIGES",
    /// status "OPEN" and the current local time for both timestamps.
    /// </summary>
    internal static TicketInfo ZuTicket(TicketDto t) => new(
        t.Id ?? "", t.UserId ?? "", t.UserName ?? "", t.UserIsAdmin,
        t.Category ?? "SONSTIGES", t.Subject ?? "", t.Status ?? "OPEN",
        t.CreatedAt ?? DateTimeOffset.Now, t.UpdatedAt ?? DateTimeOffset.Now,
        t.Unread,
        (t.Messages ?? new()).Select(m => new TicketNachricht(
            m.Id ?? "", m.FromAdmin, m.AuthorName ?? "",
            m.Body ?? "", m.CreatedAt ?? DateTimeOffset.Now)).ToList(),
        t.HasLogs, t.BundleId);

    public async Task<SupportPaket?> GetSupportPaketAsync(string bundleId, CancellationToken ct = default)
    {
        var dto = await GetAsync<SupportPaketDto>("api/admin/support-bundles/" + bundleId, ct);
        // A bundle without its own Id keeps the requested bundleId, so the result still points to
        // what was asked for.
        return dto == null
            ? null
            : new SupportPaket(
                dto.Id ?? bundleId,
                dto.UserName ?? "?",
                dto.Version ?? "",
                dto.Machine ?? "",
                dto.Note ?? "",
                dto.Logs ?? new(),
                dto.CreatedAt ?? DateTimeOffset.Now);
    }

    // ── Touren ───────────────────────────────────────────────────────────

    /// <summary>Touren, wahlweise nur die auffälligen.</summary>
    public async Task<IReadOnlyList<AdminTour>> GetAdminTourenAsync(string? suche, bool nurAuffaellig, CancellationToken ct = default)
    {
        // Only one request with limit=150 is made, with no cursor loop, so at most one page of
        // jobs is returned.
        var url = "api/admin/jobs?limit=150&q=" + Uri.EscapeDataString(suche ?? "") + (nurAuffaellig ? "&auffaellig=true" : "");
        var dto = await GetAsync<TourenListeDto>(url, ct);
        return (dto?.Jobs ?? new()).Select(ZuTour).ToList();
    }

    /// <summary>Tour neu bewerten.</summary>
    public async Task<AdminNeubewertung> TourNeuBewertenAsync(string jobId, CancellationToken ct = default)
    {
        // Handles 401, error statuses and exceptions like AdminSendenAsync, but returns an
        // AdminNeubewertung with zeros and false on failure.
        try
        {
            using var response = await _http.PostAsJsonAsync($"api/admin/jobs/{jobId}/neu-bewerten", new { }, Json, ct);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                TokenRejected?.Invoke();
                return new AdminNeubewertung(false, UiText.T("Die Anmeldung ist abgelaufen."), 0, 0, false);
            }
            if (!response.IsSuccessStatusCode)
            {
                var meldung = await ReadErrorAsync(response, ct);
                return new AdminNeubewertung(false, meldung, 0, 0, false);
            }
            // When the body gives no DTO, the success result falls back to Before 0, After 0 and
            // Changed false.
            var dto = await ReadBodyOrNullAsync<NeubewertungDto>(response, ct);
            return new AdminNeubewertung(true, "", dto?.Before ?? 0, dto?.After ?? 0, dto?.Changed ?? false);
        }
        catch (Exception e) { return new AdminNeubewertung(false, e.Message, 0, 0, false); }
    }

    /// <summary>Eine Tour wirklich löschen.</summary>
    public Task<AdminAntwort> TourLoeschenAsync(string jobId, CancellationToken ct = default) =>
        AdminLoeschenAsync("api/admin/jobs/" + jobId, ct);


    /// <summary>Firmenkasse korrigieren.</summary>
    public Task<AdminAntwort> KasseKorrigierenAsync(string companyId, long amount, string note, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/companies/{companyId}/kasse", new { amount, note = note ?? "" }, ct, financialResult: true);


    /// <summary>Kontostand EINER Fahrerin gutschreiben/fordern.</summary>
    public Task<AdminAntwort> KontoKorrigierenAsync(string userId, long amount, string note, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/konto", new { amount, note = note ?? "" }, ct, financialResult: true);

    /// <summary>Passwort neu setzen.</summary>
    public Task<AdminAntwort> PasswortSetzenAsync(string userId, string password, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/passwort", new { password }, ct);

    /// <summary>Anzeigenamen ändern.</summary>
    public Task<AdminAntwort> SpielerUmbenennenAsync(string userId, string displayName, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/name", new { displayName }, ct);

    public Task<AdminAntwort> FahrverbotAufhebenAsync(string userId, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/fahrverbot-aufheben", new { }, ct);

    public Task<AdminAntwort> PunkteLoeschenAsync(string userId, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/punkte-loeschen", new { }, ct);

    public Task<AdminAntwort> AkteLoeschenAsync(string userId, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/akte-loeschen", new { }, ct);

    /// <summary>Alle offenen Forderungen erlassen.</summary>
    public Task<AdminAntwort> ForderungenErlassenAsync(string userId, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/forderungen-erlassen", new { }, ct, financialResult: true);

    public Task<AdminAntwort> FirmenForderungenErlassenAsync(string companyId, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/companies/{companyId}/forderungen-erlassen", new { }, ct, financialResult: true);

    /// <summary>Fahrer aus der Spedition holen.</summary>
    public Task<AdminAntwort> AusSpeditionEntfernenAsync(string userId, string companyId, CancellationToken ct = default) =>
        AdminSendenAsync($"api/admin/users/{userId}/entfernen", new { companyId }, ct);

    public Task<AdminAntwort> RundschreibenAsync(string subject, string body, CancellationToken ct = default) =>
        AdminSendenAsync("api/admin/rundschreiben", new { subject, body }, ct);

    // ── Aktionen (Fracht-Events) ─────────────────────────────────────────

    /// <summary>Alle Aktionen.</summary>
    public async Task<IReadOnlyList<WeltEvent>> GetAdminAktionenAsync(CancellationToken ct = default)
    {
        var dto = await GetAsync<AktionenListeDto>("api/admin/events", ct);
        // Each event is mapped with false as the second argument to ZuEvent.
        return (dto?.Events ?? new()).Select(e => ZuEvent(e, false)).ToList();
    }

    /// <summary>Eine Aktion anlegen, die angegebene Anzahl Tage lang.</summary>
    public Task<AdminAntwort> AktionAnlegenAsync(string title, string description, string cargoMatch,
        double multiplier, int days, CancellationToken ct = default) =>
        AdminSendenAsync("api/admin/events", new
        {
            title, description, cargoMatch, multiplier, days,
        }, ct);

    /// <summary>Eine Aktion jetzt beenden.</summary>
    public Task<AdminAntwort> AktionBeendenAsync(string eventId, CancellationToken ct = default) =>
        AdminLoeschenAsync($"api/admin/events/{eventId}", ct);

    /// <summary>
    /// Missing strings become "" so the table never shows null. The numeric fields and Suspicious
    /// are passed through as they are.
    /// </summary>
    private static AdminTour ZuTour(TourDto j) => new(
        j.Id ?? "", j.CompanyId ?? "", j.CompanyName ?? "", j.CompanyTag,
        j.DriverId ?? "", j.DriverName ?? "", j.Source ?? "", j.Game ?? "",
        j.FromCity ?? "", j.ToCity ?? "", j.Cargo ?? "",
        j.WeightKg, j.DistanceKm, j.DamagePercent, j.Revenue, j.GameRevenue,
        j.PerKm, j.TariffRevenue, j.TariffClass ?? "", j.FinishedAt, j.Note, j.Suspicious);

    // ── Hintergrundbilder ────────────────────────────────────────────────

    /// <summary>Die Dekorationsbilder eines Spielers; zu große Bilder werden übergangen.</summary>
    public async Task<Dictionary<string, byte[]>> GetDecorationsAsync(string userId, AppearanceDesign? design, CancellationToken ct = default)
    {
        var assets = new Dictionary<string, byte[]>();
        // Asset ids come from the sanitized design and are deduplicated, so each image is fetched
        // at most once. A null design gives an empty dictionary without any request.
        var ids = (design?.Sanitize().Decorations ?? Array.Empty<DecorationPlacement>())
            .Select(d => d.AssetId).Distinct();
        foreach (var id in ids)
        {
            try
            {
                // One request is made per asset. Any failure here leaves that id out of the
                // dictionary rather than failing the whole call.
                using var response = await _http.GetAsync($"api/users/{Uri.EscapeDataString(userId)}/decorations/{id}", ct);
                if (!response.IsSuccessStatusCode) continue;
                var bytes = await response.Content.ReadAsByteArrayAsync(ct);
                // The limit is 384 × 1024 = 393,216 bytes. A larger image is downloaded and then
                // dropped.
                if (bytes.Length <= 384 * 1024)
                    assets[id] = bytes;
            }
            catch (HttpRequestException) { }
        }
        return assets;
    }

    public async Task<ApiResult> UploadBackdropAsync(byte[] bytes, CancellationToken ct = default)
    {
        try
        {
            using var content = new ByteArrayContent(bytes);
            // The content type is always sent as image/jpeg, whatever the bytes are.
            content.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
            using var response = await _http.PutAsync("api/users/me/backdrop", content, ct);
            // Unlike the admin paths, a 401 raises TokenRejected and still continues, so the
            // returned failure carries the server's error text.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                TokenRejected?.Invoke();
            // Returns an empty success message on any 2xx.
            return response.IsSuccessStatusCode
                ? ApiResult.Ok("")
                : ApiResult.Fail(await ReadErrorAsync(response, ct));
        }
        catch (Exception e) { return ApiResult.Fail(e.Message); }
    }
    public Task<ApiResult> RemoveBackdropAsync(CancellationToken ct = default) =>
        SendAsync(HttpMethod.Delete, "api/users/me/backdrop", null, ct);
    /// <summary>
    /// Returns null for any non-success status.
    /// </summary>
    public async Task<byte[]?> GetBackdropAsync(string userId, CancellationToken ct = default)
    {
        try
        {
            // The user id is escaped before it goes into the URL.
            using var response = await _http.GetAsync($"api/users/{Uri.EscapeDataString(userId)}/backdrop", ct);
            return response.IsSuccessStatusCode
                ? await response.Content.ReadAsByteArrayAsync(ct)
                : null;
        }
        catch { return null; /* der Abruf scheitert ohne Meldung */ }
    }
}
