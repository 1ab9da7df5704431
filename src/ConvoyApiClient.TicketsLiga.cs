/*
 * Wraps the backend's REST routes for job postings, tenders with bids, support tickets and log
 * uploads, a Twitch channel lookup, company and personal insurance, global leaderboards, seasons,
 * the company league, events, shift reports, weekly history and two-factor login. Reads go through
 * GetAsync, and static converters map the nullable DTOs into records, replacing missing strings
 * with "" or "?" and missing lists with empty lists. Writes build a dictionary or anonymous object
 * and add optional keys only when a value is present. TicketSendenAsync and
 * VersicherungSendenAsync share one pattern: a 401 fires TokenRejected, and any exception becomes
 * a failed result. All raw calls share the _http client and the Json serializer options.
 */
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SyvaVex;

public sealed partial class ConvoyApiClient : IDisposable
{
    /// <summary>
    /// Posts a job opening for the company. The title is trimmed, and slots are clamped to at least
    /// one, so 0 or -3 both send "slots": 1.
    /// </summary>
    public Task<ApiResult> StelleAusschreibenAsync(string companyId, string title, string text, int slots, CancellationToken ct = default)
    {
        var body = new Dictionary<string, object?> { ["title"] = title.Trim(), ["slots"] = Math.Max(1, slots) };
        // A blank or whitespace-only text leaves out the "text" key entirely rather than sending
        // an empty string.
        if (!string.IsNullOrWhiteSpace(text)) body["text"] = text.Trim();
        return SendAsync(HttpMethod.Post, $"api/companies/{companyId}/stellen", body, ct);
    }

    /// <summary>
    /// Closes a posting with a DELETE on the posting's own path, with no request body.
    /// </summary>
    public Task<ApiResult> StelleSchliessenAsync(string companyId, string postingId, CancellationToken ct = default)
        => SendAsync(HttpMethod.Delete, $"api/companies/{companyId}/stellen/{postingId}", null, ct);

    // ---------------- Ausschreibungen (Gebotsverfahren je Firma) ----------------

    public async Task<IReadOnlyList<Ausschreibung>> GetAusschreibungenAsync(string companyId, bool eigene = false, CancellationToken ct = default)
    {
        // With eigene set, "/meine" is appended, so company 42 queries
        // api/companies/42/ausschreibungen/meine; otherwise it queries the full tender list.
        var url = $"api/companies/{companyId}/ausschreibungen" + (eigene ? "/meine" : "");
        var antwort = await GetAsync<AusschreibungAntwort>(url, ct);
        // A null response or a missing list yields an empty list, so callers never receive null.
        return (antwort?.Ausschreibungen ?? new()).Select(ToAusschreibung).ToList();
    }

    public Task<ApiResult> AusschreibenAsync(string companyId, string fromCity, string toCity, string cargo,
        int weightKg, int distanceKm, string note, int hours, CancellationToken ct = default)
    {
        // The three city and cargo strings are trimmed. Weight and distance are sent exactly as
        // given, with no range check on the client.
        var body = new Dictionary<string, object?>
        {
            ["fromCity"] = fromCity.Trim(), ["toCity"] = toCity.Trim(), ["cargo"] = cargo.Trim(),
            ["weightKg"] = weightKg, ["distanceKm"] = distanceKm,
        };
        if (!string.IsNullOrWhiteSpace(note)) body["note"] = note.Trim();
        // A zero or negative hours value leaves out "deadlineHours", so only positive deadlines
        // reach the server.
        if (hours > 0) body["deadlineHours"] = hours;
        return SendAsync(HttpMethod.Post, $"api/companies/{companyId}/ausschreibungen", body, ct);
    }

    /// <summary>
    /// Places a bid on a tender. The amount is sent unchanged, and a note is added only when it is
    /// not blank.
    /// </summary>
    public Task<ApiResult> BietenAsync(string companyId, string tenderId, long amount, string? note = null, CancellationToken ct = default)
    {
        var body = new Dictionary<string, object?> { ["amount"] = amount };
        if (!string.IsNullOrWhiteSpace(note)) body["note"] = note.Trim();
        return SendAsync(HttpMethod.Post, $"api/companies/{companyId}/ausschreibungen/{tenderId}/gebot", body, ct);
    }

    /// <summary>
    /// Withdraws the caller's bid by sending a DELETE to the same /gebot path that BietenAsync
    /// posts to.
    /// </summary>
    public Task<ApiResult> GebotZurueckziehenAsync(string companyId, string tenderId, CancellationToken ct = default)
        => SendAsync(HttpMethod.Delete, $"api/companies/{companyId}/ausschreibungen/{tenderId}/gebot", null, ct);

    /// <summary>
    /// Awards the tender to one bid, whose id goes in the body as "bidId".
    /// </summary>
    public Task<ApiResult> VergebenAsync(string companyId, string tenderId, string bidId, CancellationToken ct = default)
        => SendAsync(HttpMethod.Post, $"api/companies/{companyId}/ausschreibungen/{tenderId}/vergeben",
            new Dictionary<string, object?> { ["bidId"] = bidId }, ct);

    /// <summary>
    /// Withdraws the whole tender. This differs from GebotZurueckziehenAsync, which removes only a
    /// bid.
    /// </summary>
    public Task<ApiResult> AusschreibungZurueckziehenAsync(string companyId, string tenderId, CancellationToken ct = default)
        => SendAsync(HttpMethod.Delete, $"api/companies/{companyId}/ausschreibungen/{tenderId}", null, ct);

    /// <summary>
    /// Missing id, company id and title become ""; the remaining fields pass through as they are,
    /// including nullable ones.
    /// </summary>
    private static Stellenanzeige ToStelle(StelleDto s)
        => new(s.Id ?? "", s.CompanyId ?? "", s.Title ?? "", s.Text,
               s.Slots, s.Open, s.CompanyName, s.CompanyTag, s.HomeCity, s.Pay, s.HasApplied);

    /// <summary>
    /// A missing status defaults to "OPEN", and a missing bid list becomes empty. Each bid's id and
    /// company id fall back to "", while its name, amount and note pass through.
    /// </summary>
    private static Ausschreibung ToAusschreibung(AusschreibungDto a)
        => new(a.Id ?? "", a.CompanyId ?? "", a.CompanyName, a.FromCity ?? "", a.ToCity ?? "",
               a.Cargo ?? "", a.WeightKg, a.DistanceKm, a.Note, a.Status ?? "OPEN", a.Bids,
               a.MyBid, a.IsMine, a.WinnerName, a.AwardAmount,
               (a.Gebote ?? new()).Select(g => new Gebot(g.Id ?? "", g.CompanyId ?? "", g.CompanyName, g.Amount, g.Note)).ToList());

    // ---------------- Support-Tickets (App-Postfach) ----------------

    /// <summary>Die eigenen Support-Tickets.</summary>
    public async Task<IReadOnlyList<TicketInfo>> GetMeineTicketsAsync(System.Threading.CancellationToken ct = default)
    {
        // Either a null response or a null Tickets list returns an empty list.
        var liste = await GetAsync<TicketListeDto>("api/support/tickets", ct);
        return (liste?.Tickets ?? new()).Select(ZuTicket).ToList();
    }

    public async Task<TicketInfo?> GetMeinTicketAsync(string id, System.Threading.CancellationToken ct = default)
    {
        // The id is concatenated into the path without escaping. A response without a ticket gives
        // null, just as a failed GET does.
        var einzel = await GetAsync<TicketEinzelDto>("api/support/tickets/" + id, ct);
        return einzel?.Ticket == null ? null : ZuTicket(einzel.Ticket);
    }

    public Task<TicketAntwort> TicketEroeffnenAsync(string category, string subject, string body,
        string? companyId, string? bundleId = null, System.Threading.CancellationToken ct = default)
    {
        // Category, subject and body are always sent, untrimmed, unlike the posting and tender
        // methods, which trim their input.
        var daten = new Dictionary<string, object?> { ["category"] = category, ["subject"] = subject, ["body"] = body };
        // companyId and bundleId are added only when non-empty, so null and "" produce the same
        // request.
        if (!string.IsNullOrEmpty(companyId)) daten["companyId"] = companyId;
        if (!string.IsNullOrEmpty(bundleId)) daten["bundleId"] = bundleId;
        return TicketSendenAsync("api/support/tickets", daten, ct);
    }

    /// <summary>Laedt ein Protokoll-Paket hoch. Ergibt die Paket-Kennung.</summary>
    public async Task<string?> SupportPaketAsync(string version, string machine, string note,
        IReadOnlyDictionary<string, string> logs, System.Threading.CancellationToken ct = default)
    {
        // Every failure collapses to null: a non-success status, an unreadable body or any
        // exception, including cancellation. The caller cannot tell these cases apart.
        try
        {
            using var response = await _http.PostAsJsonAsync("api/support/logs",
                new { version, machine, note, logs }, Json, ct);
            if (!response.IsSuccessStatusCode) return null;
            var daten = await response.Content.ReadFromJsonAsync<SupportPaketAntwortDto>(Json, ct);
            return daten?.Id;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Appends a reply to a ticket. The result carries the ticket as the server returns it after
    /// the reply.
    /// </summary>
    public Task<TicketAntwort> TicketAntwortenAsync(string id, string body, System.Threading.CancellationToken ct = default)
        => TicketSendenAsync("api/support/tickets/" + id + "/messages", new { body }, ct);

    /// <summary>
    /// Closes a ticket by posting an empty JSON object "{}" rather than a request with no content.
    /// </summary>
    public Task<TicketAntwort> TicketSchliessenAsync(string id, System.Threading.CancellationToken ct = default)
        => TicketSendenAsync("api/support/tickets/" + id + "/close", new { }, ct);

    /// <summary>
    /// Shared sender for the ticket routes. It always returns a TicketAntwort and never throws,
    /// reporting success, an error text and the ticket when one comes back.
    /// </summary>
    private async Task<TicketAntwort> TicketSendenAsync(string url, object body, System.Threading.CancellationToken ct)
    {
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = JsonContent.Create(body, options: Json),
            };
            using var response = await _http.SendAsync(request, ct);
            // The 401 check must come before the generic success test. Otherwise an expired login
            // would fall into the error-text branch and TokenRejected would never fire.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                TokenRejected?.Invoke();
                return new TicketAntwort(false, UiText.T("Die Anmeldung ist abgelaufen."), null);
            }
            if (!response.IsSuccessStatusCode)
            {
                // Any other failed status takes its message from ReadErrorAsync and returns no
                // ticket.
                var text = await ReadErrorAsync(response, ct);
                return new TicketAntwort(false, text, null);
            }
            var daten = await response.Content.ReadFromJsonAsync<TicketEinzelDto>(Json, ct);
            // On success the message is "". The ticket is null when the response body has none, so
            // a successful call can still return no ticket.
            return new TicketAntwort(true, "", daten?.Ticket == null ? null : ZuTicket(daten.Ticket));
        }
        catch (Exception exc)
        {
            // Network errors, JSON errors and cancellation all become a failed result that carries
            // the exception message.
            return new TicketAntwort(false, exc.Message, null);
        }
    }

    // ---------------- Twitch ----------------

    public async Task<TwitchAntwort?> GetTwitchKanalAsync(string login, System.Threading.CancellationToken ct = default)
    {
        // The login is URI-escaped, so "a b" is sent as login=a%20b.
        var daten = await GetAsync<TwitchDto>("api/twitch/kanal?login=" + System.Uri.EscapeDataString(login), ct);
        // Only a null response gives null. A response without a channel still returns a
        // TwitchAntwort with Configured and Hint, but with a null channel.
        if (daten == null) return null;
        var kanal = daten.Channel == null
            ? null
            : new TwitchKanal(daten.Channel.Login ?? "", daten.Channel.Name ?? "",
                daten.Channel.Live, daten.Channel.Viewers, daten.Channel.Followers,
                daten.Channel.Title ?? "", daten.Channel.Game ?? "");
        return new TwitchAntwort(daten.Configured, kanal, daten.Hint);
    }

    // ---------------- Policen (Fuhrparkversicherung) ----------------

    public async Task<IReadOnlyList<VersicherungInfo>> GetCompanyInsuranceAsync(string companyId, System.Threading.CancellationToken ct = default)
        => ((await GetAsync<PolicenResponse>("api/companies/" + companyId + "/insurance", ct))?.Policies
            ?? new List<PoliceDto>()).Select(ZuPolice).ToList();

    /// <summary>
    /// Applies for a company policy. The policy kind is the only body field, and the same shape is
    /// used for cancelling.
    /// </summary>
    public Task<VersicherungAntwort> ApplyCompanyInsuranceAsync(string companyId, string kind, System.Threading.CancellationToken ct = default)
        => VersicherungSendenAsync("api/companies/" + companyId + "/insurance/apply", new { kind }, ct);

    public Task<VersicherungAntwort> CancelCompanyInsuranceAsync(string companyId, string kind, System.Threading.CancellationToken ct = default)
        => VersicherungSendenAsync("api/companies/" + companyId + "/insurance/cancel", new { kind }, ct);

    /// <summary>Die eigenen Policen (persoenliche Versicherung).</summary>
    public async Task<IReadOnlyList<VersicherungInfo>> GetMyInsuranceAsync(System.Threading.CancellationToken ct = default)
        => ((await GetAsync<PolicenResponse>("api/me/insurance", ct))?.Policies
            ?? new List<PoliceDto>()).Select(ZuPolice).ToList();

    /// <summary>
    /// companyId is added only when non-empty. The cast to object is needed because the two
    /// anonymous types differ, and the conditional operator needs one common type.
    /// </summary>
    public Task<VersicherungAntwort> ApplyMyInsuranceAsync(string kind, string? companyId, System.Threading.CancellationToken ct = default)
        => VersicherungSendenAsync("api/me/insurance/apply",
            string.IsNullOrEmpty(companyId) ? (object)new { kind } : new { kind, companyId }, ct);

    public Task<VersicherungAntwort> CancelMyInsuranceAsync(string kind, System.Threading.CancellationToken ct = default)
        => VersicherungSendenAsync("api/me/insurance/cancel", new { kind }, ct);

    /// <summary>
    /// Mirrors TicketSendenAsync but posts through PostAsJsonAsync. A successful result carries the
    /// policy list from the response, and every failure carries an empty array instead of null.
    /// </summary>
    private async Task<VersicherungAntwort> VersicherungSendenAsync(string url, object body, System.Threading.CancellationToken ct)
    {
        try
        {
            using var response = await _http.PostAsJsonAsync(url, body, Json, ct);
            // Checked first so that an expired login raises TokenRejected rather than reaching the
            // generic error branch.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                TokenRejected?.Invoke();
                return new VersicherungAntwort(false, UiText.T("Die Anmeldung ist abgelaufen."),
                    System.Array.Empty<VersicherungInfo>());
            }
            if (!response.IsSuccessStatusCode)
            {
                var text = await ReadErrorAsync(response, ct);
                return new VersicherungAntwort(false, text, System.Array.Empty<VersicherungInfo>());
            }
            var daten = await response.Content.ReadFromJsonAsync<PolicenResponse>(Json, ct);
            return new VersicherungAntwort(true, "",
                (daten?.Policies ?? new List<PoliceDto>()).Select(ZuPolice).ToList());
        }
        catch (Exception exc)
        {
            return new VersicherungAntwort(false, exc.Message, System.Array.Empty<VersicherungInfo>());
        }
    }

    /// <summary>
    /// Name and text pass through UiText.T, as the fixed error messages do. Kind stays raw, and
    /// missing strings become "" before the lookup.
    /// </summary>
    private static VersicherungInfo ZuPolice(PoliceDto p)
        => new(p.Kind ?? "", UiText.T(p.Name ?? ""), p.Premium, p.Cover, UiText.T(p.Text ?? ""), p.Active, p.Since, p.NextDueAt);

    /// <summary>Weltweite Fahrer-Bestenliste (gesamt oder Monat).</summary>
    public async Task<IReadOnlyList<GlobalFahrer>> GetGlobalDriversAsync(bool monat, CancellationToken ct = default)
        => (await GetGlobalDriversAsync(monat ? "monat" : "gesamt", ct)).Fahrer;

    /// <summary>Fahrer-Rangliste je nach Zeitraum (gesamt/monat/woche) mit Saison-Info.</summary>
    public Task<GlobalFahrerListe> GetGlobalDriversAsync(string zeitraum, CancellationToken ct = default)
        => GetGlobalDriversAsync(zeitraum, false, ct);

    /// <summary>Optional nur Freunde – für die Freundes-Rangliste des Fahrers.</summary>
    public Task<GlobalFahrerListe> GetGlobalDriversAsync(string zeitraum, bool nurFreunde, CancellationToken ct = default)
        => GetGlobalDriversAsync(zeitraum, nurFreunde, null, ct);

    /// <summary>Dazu nach Fahrart (truck/car/pawn) filterbar.</summary>
    public async Task<GlobalFahrerListe> GetGlobalDriversAsync(string zeitraum, bool nurFreunde, string? fahrart, CancellationToken ct = default)
    {
        // Builds the query from its parts. For example, "monat" with friends only and fahrart
        // "truck" gives api/global/drivers?zeitraum=monat&freunde=true&fahrart=truck. Parameters
        // that are off or empty are simply left out.
        var daten = await GetAsync<GlobalDriversResponse>(
            "api/global/drivers?zeitraum=" + Uri.EscapeDataString(zeitraum) + (nurFreunde ? "&freunde=true" : "")
            + (string.IsNullOrEmpty(fahrart) ? "" : "&fahrart=" + Uri.EscapeDataString(fahrart)), ct);
        // A missing name becomes "?" and is passed through MitAdminKennung together with IsAdmin.
        // A missing accent falls back to AppearanceDesign.StandardAkzent.
        var fahrer = (daten?.Drivers ?? new List<GlobalDriverDto>())
            .Select(d => new GlobalFahrer(d.Place, d.UserId ?? "", MitAdminKennung(d.Name ?? "?", d.IsAdmin), d.Npc,
                d.Company ?? "", d.CompanyTag, d.Accent ?? AppearanceDesign.StandardAkzent, d.Motto ?? "",
                d.HasAvatar, d.AvatarUpdatedAt, d.Rank, d.ShowcaseAward ?? "", d.ShowcaseIcon ?? "",
                d.ShowcaseName ?? "", d.Jobs, d.DistanceKm, d.Revenue, d.IsAdmin, d.SupporterTier))
            .ToList();
        // With no season in the response, the list is still returned, and only the season info is
        // null.
        var saison = daten?.Season;
        var info = saison == null
            ? null
            : new SaisonInfo(saison.Name ?? "", saison.StartsAt, saison.EndsAt, saison.DaysLeft, saison.Started);
        return new GlobalFahrerListe(fahrer, info);
    }

    /// <summary>Saison-Stand: die laufende Saison und der letzte Saisonsieger.</summary>
    public async Task<SaisonStand?> GetSaisonAsync(CancellationToken ct = default)
    {
        // Returns the current season together with the winners of the previous one.
        var daten = await GetAsync<SaisonResponse>("api/global/saison", ct);
        var aktuell = daten?.Current;
        // Without a current season the method returns null, even when a previous season with
        // winners is present.
        if (aktuell == null) return null;
        // The null-forgiving operator is justified here, because a non-null aktuell was read from
        // daten, so daten cannot be null at this point.
        var sieger = (daten!.Last?.Winners ?? new List<SaisonSiegerDto>())
            .Select(w => new SaisonSieger(w.Place, w.Medal ?? "", w.Name ?? "?", w.DistanceKm, w.Jobs))
            .ToList();
        return new SaisonStand(
            new SaisonInfo(aktuell.Name ?? "", aktuell.StartsAt, aktuell.EndsAt, aktuell.DaysLeft, aktuell.Started),
            daten.Last?.Name, sieger);
    }

    /// <summary>Weltweite Firmen-Bestenliste mit Ligastufe.</summary>
    public async Task<IReadOnlyList<GlobalFirma>> GetGlobalCompaniesAsync(CancellationToken ct = default)
    {
        // Each company's award list is converted through Abzeichen, so a missing list becomes an
        // empty medal row.
        var daten = await GetAsync<GlobalCompaniesResponse>("api/global/companies", ct);
        return (daten?.Companies ?? new List<GlobalCompanyDto>())
            .Select(f => new GlobalFirma(f.Place, f.Id ?? "", f.Name ?? "?", f.Tag, f.Members,
                f.Jobs, f.DistanceKm, f.Revenue, f.Level, f.LevelName ?? "", f.LevelProgress,
                f.NextLevelName, f.NextLevelKm, Abzeichen(f.Awards), f.FahrArt))
            .ToList();
    }

    // Die früheren Saisonsiege der Liga als Medaillen-Reihe.
    private static List<LigaAbzeichen> Abzeichen(List<LigaAbzeichenDto>? liste)
        => (liste ?? new()).Select(a => new LigaAbzeichen(a.Medal ?? "", a.SeasonName ?? "")).ToList();

    /// <summary>Firmen-Liga: Stand der laufenden Saison und letztes Saisonergebnis.
    /// Optional eine Fahrart (truck/car/pawn).</summary>
    public Task<LigaStand?> GetLigaAsync(CancellationToken ct = default)
        => GetLigaAsync(null, ct);

    public async Task<LigaStand?> GetLigaAsync(string? fahrart, CancellationToken ct = default)
    {
        // The fahrart filter is appended only when set. For example, "car" gives
        // api/global/liga?fahrart=car.
        var daten = await GetAsync<LigaResponse>(
            "api/global/liga" + (string.IsNullOrEmpty(fahrart) ? "" : "?fahrart=" + Uri.EscapeDataString(fahrart)), ct);
        var aktuell = daten?.Current;
        // A response without a current season returns null, so no standings or previous winners
        // are returned either.
        if (aktuell == null) return null;
        var stand = (aktuell.Standings ?? new List<LigaZeileDto>())
            .Select(s => new LigaFirma(s.Place, s.Id ?? "", s.Name ?? "?", s.Tag,
                s.DistanceKm, s.Jobs, s.Drivers, Abzeichen(s.Awards)))
            .ToList();
        // As in GetSaisonAsync, daten is known to be non-null here, because aktuell came from it.
        var sieger = (daten!.Last?.Winners ?? new List<LigaSiegerDto>())
            .Select(w => new LigaSieger(w.Place, w.Medal ?? "", w.Name ?? "?", w.Tag,
                w.DistanceKm, w.Jobs, w.Drivers))
            .ToList();
        return new LigaStand(
            new SaisonInfo(aktuell.Name ?? "", aktuell.StartsAt, aktuell.EndsAt, aktuell.DaysLeft, aktuell.Started),
            stand, daten.Last?.Name, sieger);
    }

    /// <summary>Zeitlich begrenztes Ereignis, oder null wenn keins laeuft.</summary>
    public async Task<WeltEvent?> GetEventAsync(CancellationToken ct = default)
    {
        // A null response or a missing event returns null. Otherwise the event DTO is converted by
        // ZuEvent.
        var daten = await GetAsync<EventResponse>("api/global/event", ct);
        var e = daten?.Event;
        if (e == null) return null;
        return ZuEvent(e, true);
    }

    /// <summary>Schichtbericht der Firma. Mit posten = true wird der Bericht per POST abgerufen.</summary>
    public async Task<Schichtbericht?> GetShiftReportAsync(string companyId, bool posten = false, CancellationToken ct = default)
    {
        // The default path is a GET, and any failure handling is whatever GetAsync does. The POST
        // path below catches every error itself and returns null.
        if (!posten)
            return ToBericht((await GetAsync<ShiftResponse>("api/companies/" + companyId + "/shift-report", ct))?.Report);
        try
        {
            // The POST sends no content; the report is read from the response exactly as on the
            // GET path.
            using var response = await _http.PostAsync("api/companies/" + companyId + "/shift-report", null, ct);
            if (!response.IsSuccessStatusCode) return null;
            var daten = await response.Content.ReadFromJsonAsync<ShiftResponse>(Json, ct);
            return ToBericht(daten?.Report);
        }
        catch { return null; }
    }

    /// <summary>Wochenverlauf der Firma für den Verlaufs-Sparkline.</summary>
    public async Task<IReadOnlyList<VerlaufsWoche>> GetVerlaufAsync(string companyId, CancellationToken ct = default)
    {
        var antwort = await GetAsync<VerlaufResponse>("api/companies/" + companyId + "/verlauf", ct);
        return (antwort?.Weeks ?? new List<VerlaufDto>())
            .Select(w => new VerlaufsWoche(w.Label ?? "", w.Jobs, w.DistanceKm, w.Revenue))
            .ToList();
    }

    /// <summary>Support-Protokoll hochladen; ergibt die kurze Fall-Kennung (oder null).</summary>
    public async Task<string?> SendSupportLogsAsync(string version, string machine, string note,
        IReadOnlyDictionary<string, string> logs, CancellationToken ct = default)
    {
        try
        {
            // Posts to the same route with the same body as SupportPaketAsync, and likewise
            // returns null on any failure.
            using var response = await _http.PostAsJsonAsync("api/support/logs",
                new { version, machine, note, logs }, Json, ct);
            if (!response.IsSuccessStatusCode) return null;
            // Reads the Kennung field of SupportResponse, whereas SupportPaketAsync reads Id from
            // SupportPaketAntwortDto on the same route.
            var daten = await response.Content.ReadFromJsonAsync<SupportResponse>(Json, ct);
            return daten?.Kennung;
        }
        catch { return null; }
    }

    /// <summary>
    /// A null report stays null; otherwise five figures are copied into the Schichtbericht.
    /// </summary>
    private static Schichtbericht? ToBericht(ShiftDto? r)
        => r == null ? null : new Schichtbericht(r.Jobs, r.DistanceKm, r.Revenue, r.Wage, r.AvgDamage);

    // ---- 2FA ----

    /// <summary>Stand des Zwei-Faktor-Schutzes (eigene optionale Route).</summary>
    public async Task<ZweiFaktorStand?> GetZweiFaktorAsync(CancellationToken ct = default)
    {
        // A null response returns null. Otherwise the enabled flag, its timestamp and the count of
        // recovery codes left are copied.
        var daten = await GetAsync<ZweiFaktorDto>("api/auth/2fa", ct);
        return daten == null ? null : new ZweiFaktorStand(daten.Enabled, daten.EnabledAt, daten.RecoveryLeft);
    }

    /// <summary>Einrichtung beginnen: ein frisches Geheimnis (noch nicht aktiv).
    /// Passwortbestaetigung noetig; ergibt den Schlüssel und die Otpauth-Adresse.</summary>
    public async Task<(AdminAntwort Antwort, ZweiFaktorStart? Start)> ZweiFaktorEinrichtenAsync(
        string password, CancellationToken ct = default)
    {
        // SendenMitAntwortAsync returns the outcome and the decoded data as a pair. The start info
        // is built only when data came back, with a missing secret or address becoming "".
        var (antwort, daten) = await SendenMitAntwortAsync<ZweiFaktorStartDto>(
            "api/auth/2fa/einrichten", new { password }, ct);
        return (antwort, daten == null ? null : new ZweiFaktorStart(daten.Secret ?? "", daten.Otpauth ?? ""));
    }

    /// <summary>Aktivieren: der erste aus dem Einrichtungs-Geheimnis errechnete Code; ergibt die Sicherungscodes.</summary>
    public async Task<(AdminAntwort Antwort, IReadOnlyList<string> SicherungsCodes)> ZweiFaktorAktivierenAsync(
        string code, CancellationToken ct = default)
    {
        // The code is trimmed before sending, so " 123456 " is sent as "123456".
        var (antwort, daten) = await SendenMitAntwortAsync<ZweiFaktorAktivDto>(
            "api/auth/2fa/aktivieren", new { code = code.Trim() }, ct);
        // A missing code list becomes an empty list, which also happens when activation fails.
        return (antwort, daten?.RecoveryCodes ?? new List<string>());
    }

    /// <summary>Abschalten: Passwort noetig, und einen aktuellen Code oder einen Sicherungscode.</summary>
    public Task<AdminAntwort> ZweiFaktorAbschaltenAsync(string password, string code, CancellationToken ct = default)
        => AdminSendenAsync("api/auth/2fa/abschalten", new { password, code = code.Trim() }, ct);
}
