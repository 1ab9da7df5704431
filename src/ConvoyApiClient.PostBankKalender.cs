/*
 * Wraps the Spedition server's REST endpoints for the assistant, statistics, awards, mail, bank,
 * daily tasks, weekly goals, convoys, calendar, directory, applications, invites and memberships,
 * turning each response into the app's own records. Reads go through GetAsync and map its DTO,
 * replacing missing strings and lists with defaults such as "", "?" or empty lists. Mostly, a null
 * result from GetAsync becomes null, an empty list or Auswertung.Leer; GetCompanyGoalsAsync and
 * GetDriverStoryAsync throw InvalidOperationException instead. Writes go through SendAsync with a
 * method, a path and an optional body. The assistant and invite calls post directly, map status
 * codes themselves, raise TokenRejected on 401 and turn any exception into a failed result.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace SyvaVex;

/// <summary>
/// REST-Aufrufe an den Spedition-Server.
/// </summary>
public sealed partial class ConvoyApiClient : IDisposable
{
    public async Task<AssistentAntwort> AssistentFragenAsync(
        string frage, IReadOnlyList<AssistentBeitrag> verlauf, string wissen,
        CancellationToken ct = default)
    {
        // Every exception, including cancellation through ct, ends in the catch and comes back as
        // a failed answer carrying the exception message, so callers never see a throw from this
        // method.
        try
        {
            // The history is projected to plain rolle/text pairs and materialised with ToList so
            // it serialises as a JSON array; a null verlauf throws here and is reported as a
            // failure by the catch.
            var daten = new
            {
                frage,
                verlauf = verlauf.Select(v => new { rolle = v.Rolle, text = v.Text }).ToList(),
                wissen,
            };
            // Unlike RedeemInviteAsync, this request goes through _httpGeduldig rather than _http.
            using var response = await _httpGeduldig.PostAsJsonAsync(
                "api/me/assistent/fragen", daten, Json, ct);

            // A 401 raises TokenRejected before returning, so subscribers can react to the expired
            // login while the caller still gets a failed answer.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                TokenRejected?.Invoke();
                return new AssistentAntwort(false,
                    UiText.T("Die Anmeldung ist abgelaufen."), false);
            }
            // 429 is checked before the generic success test so the user gets the wait hint
            // instead of whatever ReadErrorAsync would extract.
            if (response.StatusCode == HttpStatusCode.TooManyRequests)
                return new AssistentAntwort(false,
                    UiText.T("Zu viele Fragen auf einmal. Warte ein paar Minuten, dann geht es weiter."),
                    false);

            if (!response.IsSuccessStatusCode)
            {
                var fehler = await ReadErrorAsync(response, ct);
                return new AssistentAntwort(false, fehler, false);
            }
            // A success without a readable body still counts as ok, with an empty answer text and
            // the Ki flag false.
            var antwort = await ReadBodyOrNullAsync<AssistentDto>(response, ct);
            return new AssistentAntwort(true, antwort?.Antwort ?? "", antwort?.Ki ?? false);
        }
        catch (Exception e) { return new AssistentAntwort(false, e.Message, false); }
    }

    /// <summary>Die Ertragsstatistik: Monat, Fahrzeuge, Fahrer, Verlauf. <c>Auswertung.Leer</c>,
    /// wenn der Server nichts liefert.</summary>
    public async Task<Auswertung?> GetAuswertungAsync(
        string companyId, int? month = null, CancellationToken ct = default)
    {
        // Without a month no query is appended; month 3 yields "?month=3".
        var query = month is null ? "" : $"?month={month}";
        var d = await GetAsync<AuswertungDto>(
            $"api/companies/{companyId}/stats/auswertung{query}", ct);
        // Every null list from the DTO becomes an empty list, and the month name comes from
        // ReportCalendar.MonthName with the server's name as a fallback string.
        return d is null ? Auswertung.Leer : new Auswertung(
            d.Month, ReportCalendar.MonthName(d.Month, d.MonthName ?? ""),
            d.Income, d.Cost, d.Profit, d.Entries, (d.Buckets ?? []).Select(b =>
                new Auswertungstopf(b.Id ?? "", b.Name ?? "", b.Income, b.Cost, b.Amount)).ToList(),
            (d.Trucks ?? []).Select(Zeile).ToList(),
            (d.Drivers ?? []).Select(Zeile).ToList(),
            (d.Months ?? []).Select(m => new Auswertungsmonat(m.Month, m.Name ?? "")).ToList());
    }

    /// <summary>
    /// Shared mapper for truck and driver rows; a missing name shows as "?" while missing id and
    /// plate become "".
    /// </summary>
    private static Auswertungszeile Zeile(AuswertungszeileDto z) => new(
        z.Id ?? "", z.Name ?? "?", z.Plate ?? "",
        z.Income, z.Cost, z.Profit, z.DistanceKm, z.Jobs, z.ProfitPerKm);

    /// <summary>Die Auszeichnungen eines Fahrers; ohne Angabe die eigenen.</summary>
    public async Task<IReadOnlyList<Auszeichnung>> GetAuszeichnungenAsync(
        string? userId = null, CancellationToken ct = default)
    {
        // A blank or whitespace userId asks for the caller's own awards through "me"; any other id
        // is URL-escaped, so "a b" becomes "a%20b".
        var wer = string.IsNullOrWhiteSpace(userId) ? "me" : Uri.EscapeDataString(userId);
        var list = await GetAsync<AuszeichnungenResponse>($"api/users/{wer}/auszeichnungen", ct);
        // Name and hint are passed through UiText.T, and an award without progress reports 0 of 0.
        return (list?.Awards ?? []).Select(a => new Auszeichnung(
            a.Kind ?? "", UiText.T(a.Name ?? ""), UiText.T(a.Hint ?? ""), a.Icon ?? "",
            a.Earned, a.Progress?.Value ?? 0L, a.Progress?.Target ?? 0L)).ToList();
    }

    // ------------------------------------------------------------------ Post

    /// <summary>Die Post der Spedition.</summary>
    public async Task<MailBox?> GetMailAsync(string companyId, CancellationToken ct = default)
    {
        // Returns null when GetAsync yields nothing, so callers can tell a failed load from an
        // empty mailbox.
        var d = await GetAsync<MailResponse>($"api/companies/{companyId}/mail", ct);
        return d is null ? null : new MailBox(
            (d.Mail ?? []).Select(ZuBrief).ToList(), d.Unread, d.Outstanding);
    }

    /// <summary>Die eigene Post des Fahrers.</summary>
    public async Task<MailBox?> GetMyMailAsync(CancellationToken ct = default)
    {
        // Same mapping as GetMailAsync, but for the driver's own mail.
        var d = await GetAsync<MailResponse>("api/me/mail", ct);
        return d is null ? null : new MailBox(
            (d.Mail ?? []).Select(ZuBrief).ToList(), d.Unread, d.Outstanding);
    }

    /// <summary>
    /// Company mail has matching pay, read, installment and delete calls further down; these
    /// variants address the driver's own mail under api/me.
    /// </summary>
    public Task<ApiResult> PayMyMailAsync(string mailId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Post, $"api/me/mail/{mailId}/pay", null, ct);

    public Task<ApiResult> MarkMyMailReadAsync(string mailId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Post, $"api/me/mail/{mailId}/read", null, ct);

    public Task<ApiResult> RequestMyInstallmentsAsync(string mailId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Post, $"api/me/mail/{mailId}/installments", null, ct);

    public Task<ApiResult> RequestInstallmentsAsync(
        string companyId, string mailId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Post, $"api/companies/{companyId}/mail/{mailId}/installments", null, ct);

    /// <summary>
    /// Missing fields fall back to kind INFO, status UNREAD, payer COMPANY and the current local
    /// time as creation time, so a letter without a date sorts as brand new.
    /// </summary>
    private static MailInfo ZuBrief(MailDto m) => new(
        m.Id ?? "", m.Kind ?? "INFO", m.Status ?? "UNREAD", m.Sender ?? "",
        m.Subject ?? "", m.Body ?? "", m.Fine, m.DueGame, m.IsOpen, m.IsOverdue,
        m.CreatedAt ?? DateTimeOffset.Now, m.UserId, m.Payer ?? "COMPANY",
        m.Installments, m.InstallmentsPaid, m.Remaining, m.HasPlan, m.CanInstallments,
        m.CompanyName);

    public Task<ApiResult> MarkMailReadAsync(
        string companyId, string mailId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Post, $"api/companies/{companyId}/mail/{mailId}/read", null, ct);

    public Task<ApiResult> PayMailAsync(
        string companyId, string mailId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Post, $"api/companies/{companyId}/mail/{mailId}/pay", null, ct);

    public Task<ApiResult> DeleteMailAsync(
        string companyId, string mailId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Delete, $"api/companies/{companyId}/mail/{mailId}", null, ct);

    /// <summary>
    /// Sends DELETE to the mail collection path with no mail id; DeleteMyDoneMailAsync does the
    /// same for the driver's own mail.
    /// </summary>
    public Task<ApiResult> DeleteDoneMailAsync(string companyId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Delete, $"api/companies/{companyId}/mail", null, ct);

    public Task<ApiResult> DeleteMyMailAsync(string mailId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Delete, $"api/me/mail/{mailId}", null, ct);

    public Task<ApiResult> DeleteMyDoneMailAsync(CancellationToken ct = default) =>
        SendAsync(HttpMethod.Delete, "api/me/mail", null, ct);

    // ------------------------------------------------------------------ Bank

    /// <summary>Das Konto mit Karten und Buchungen; mit Spedition deren Konto.</summary>
    public async Task<BankInfo?> GetBankAsync(string? companyId = null, CancellationToken ct = default)
    {
        // With no company id the caller's own account is loaded; otherwise the id is escaped into
        // the companyId query parameter.
        var pfad = string.IsNullOrEmpty(companyId)
            ? "api/bank"
            : "api/bank?companyId=" + Uri.EscapeDataString(companyId);
        var d = await GetAsync<BankResponse>(pfad, ct);
        // Both a null response and a response without Account give null. Missing card fields
        // default to DEBIT, ACTIVE, Mastercard and last four digits "0000", and transactions
        // default to type ADJUSTMENT and the current time.
        return d?.Account is null ? null : new BankInfo(
            d.Account.Iban ?? "", d.Account.Holder ?? "", d.Balance, d.CreditLimit, d.Available,
            (d.Cards ?? []).Select(c => new CardInfo(
                c.Id ?? "", c.Kind ?? "DEBIT", c.Status ?? "ACTIVE", c.Brand ?? "Mastercard",
                c.Holder ?? "", c.Last4 ?? "0000", c.ValidThru ?? "", c.CreditLimit,
                c.Reason, c.DecideAt)).ToList(),
            (d.Transactions ?? []).Select(t => new BankTx(
                t.Id ?? "", t.Amount, t.Type ?? "ADJUSTMENT", t.Note, t.Counterparty,
                t.CounterIban, t.CreatedAt ?? DateTimeOffset.Now)).ToList());
    }

    public async Task<CreditCheck?> CheckCreditAsync(CancellationToken ct = default)
    {
        // Null when GetAsync yields nothing; a missing reason becomes "".
        var d = await GetAsync<CreditCheckResponse>("api/bank/credit-check", ct);
        return d is null ? null : new CreditCheck(d.Approved, d.Limit, d.Income, d.Reason ?? "");
    }

    /// <summary>
    /// Blocking a card is a DELETE on the card resource.
    /// </summary>
    public Task<ApiResult> BlockCardAsync(string cardId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Delete, $"api/bank/cards/{cardId}", null, ct);

    /// <summary>
    /// Die Tagesaufgaben von heute.
    /// </summary>
    public async Task<Tagesaufgaben?> GetTagesaufgabenAsync(CancellationToken ct = default)
    {
        var d = await GetAsync<TagesaufgabenDto>("api/life/tagesaufgaben", ct);
        // Task text and unit are passed through UiText.T; a missing day becomes "".
        return d is null ? null : new Tagesaufgaben(
            d.Day ?? "",
            (d.Tasks ?? []).Select(t => new TagesaufgabeInfo(
                t.Key ?? "", UiText.T(t.Text ?? ""), UiText.T(t.Unit ?? ""),
                t.Target, t.Progress, t.Reward, t.Done)).ToList());
    }

    public async Task<WeeklyGoalInfo?> GetGoalAsync(CancellationToken ct = default)
    {
        var d = await GetAsync<GoalResponse>("api/life/goal", ct);
        // Null unless both the response and its Goal are present; the goal text goes through
        // UiSystemText.Goal while the unit goes through UiText.T.
        return d?.Goal is null ? null : new WeeklyGoalInfo(
            d.Goal.Week, d.Goal.Kind ?? "", d.Goal.Target, d.Goal.Reward,
            d.Goal.Progress, d.Goal.Done, UiSystemText.Goal(d.Goal.Text ?? ""),
            UiText.T(d.Goal.Unit ?? ""));
    }

    // ------------------------------------------------------------------ Convoys

    /// <summary>Die Convoys der Spedition.</summary>
    public async Task<IReadOnlyList<ConvoyEventInfo>> GetConvoysAsync(
        string companyId, CancellationToken ct = default)
    {
        var list = await GetAsync<ConvoyListResponse>($"api/companies/{companyId}/convoys", ct);
        // An event without StartsAt is shown at the current time. The casts on Yes and No let the
        // ?? fall back to an empty IReadOnlyList<string>.
        return (list?.Events ?? []).Select(e => new ConvoyEventInfo(
            e.Id ?? "", e.Title ?? "", e.MeetPoint ?? "", e.Route, e.Note,
            e.StartsAt ?? DateTimeOffset.Now, e.CreatedBy ?? "",
            (IReadOnlyList<string>?)e.Yes ?? [], (IReadOnlyList<string>?)e.No ?? [],
            e.MyAnswer)).ToList();
    }

    public Task<ApiResult> CreateConvoyAsync(
        string companyId, string title, string meetPoint, string? route,
        string? note, DateTimeOffset startsAt, CancellationToken ct = default)
    {
        // A dictionary is used so that route and note can be left out of the JSON entirely rather
        // than sent as null.
        var body = new Dictionary<string, object?>
        {
            ["title"] = title,
            ["meetPoint"] = meetPoint,
            // UTC, auch wenn das Handy in anderer Zeitzone steht.
            ["startsAt"] = startsAt.ToUniversalTime().ToString("o"),
        };
        // Route and note are trimmed and only sent when they contain more than whitespace.
        if (!string.IsNullOrWhiteSpace(route)) body["route"] = route.Trim();
        if (!string.IsNullOrWhiteSpace(note)) body["note"] = note.Trim();
        return SendAsync(HttpMethod.Post, $"api/companies/{companyId}/convoys", body, ct);
    }

    /// <summary>
    /// The body is just {"going": true|false}.
    /// </summary>
    public Task<ApiResult> RsvpConvoyAsync(
        string companyId, string eventId, bool going, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Post, $"api/companies/{companyId}/convoys/{eventId}/rsvp",
            new { going }, ct);

    public Task<ApiResult> CancelConvoyAsync(
        string companyId, string eventId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Delete, $"api/companies/{companyId}/convoys/{eventId}", null, ct);

    // ------------------------------------------------------------------ Kalender

    /// <summary>Die persönlichen Termine eines Datumsbereichs.</summary>
    public async Task<IReadOnlyList<PersonalAppointment>> GetPersonalCalendarAsync(
        DateOnly from, DateOnly until, TimeZoneInfo zone, CancellationToken ct = default)
    {
        // Sends the range twice: as plain yyyy-MM-dd days and as ISO instants for the start of
        // each day in the given zone, computed by CalendarTime.DayStart and escaped because "o"
        // output contains "+" and ":".
        var query = $"fromDay={from:yyyy-MM-dd}&untilDay={until:yyyy-MM-dd}" +
            $"&from={Uri.EscapeDataString(CalendarTime.DayStart(from, zone).ToString("o"))}" +
            $"&until={Uri.EscapeDataString(CalendarTime.DayStart(until, zone).ToString("o"))}";
        // A missing response or missing Entries gives an empty list; entries are returned as the
        // server sent them.
        return (await GetAsync<PersonalCalendarResponse>(
            $"api/me/calendar?{query}", ct))?.Entries ?? [];
    }

    public async Task<IReadOnlyList<ConvoyEventInfo>> GetCalendarConvoysAsync(
        string companyId, DateOnly from, DateOnly until, TimeZoneInfo zone, CancellationToken ct = default)
    {
        // Only the instant bounds are sent here; unlike GetConvoysAsync, the company id is
        // escaped.
        var query = $"from={Uri.EscapeDataString(CalendarTime.DayStart(from, zone).ToString("o"))}" +
            $"&until={Uri.EscapeDataString(CalendarTime.DayStart(until, zone).ToString("o"))}";
        var list = await GetAsync<ConvoyListResponse>($"api/companies/{Uri.EscapeDataString(companyId)}/convoys?{query}", ct);
        // Events without StartsAt are dropped instead of defaulting to now, so they do not appear
        // at the current moment in the calendar.
        return (list?.Events ?? []).Where(e => e.StartsAt.HasValue).Select(e => new ConvoyEventInfo(
            e.Id ?? "", e.Title ?? "", e.MeetPoint ?? "", e.Route, e.Note,
            e.StartsAt!.Value, e.CreatedBy ?? "", (IReadOnlyList<string>?)e.Yes ?? [],
            (IReadOnlyList<string>?)e.No ?? [], e.MyAnswer)).ToList();
    }

    public Task<ApiResult> SavePersonalAppointmentAsync(
        string? id, string title, string? note, DateOnly? day,
        DateTimeOffset? startsAt, CancellationToken ct = default)
    {
        // Note is always sent, even as null. A day wins over startsAt, which is converted to UTC;
        // with neither, the body carries only title and note.
        var body = new Dictionary<string, object?> { ["title"] = title, ["note"] = note };
        if (day is not null) body["day"] = day.Value.ToString("yyyy-MM-dd");
        else if (startsAt is not null) body["startsAt"] = startsAt.Value.ToUniversalTime().ToString("o");
        // A null id creates with POST on api/me/calendar; any other id updates with PUT on the
        // escaped id path.
        return SendAsync(id is null ? HttpMethod.Post : HttpMethod.Put,
            "api/me/calendar" + (id is null ? "" : $"/{Uri.EscapeDataString(id)}"), body, ct);
    }

    /// <summary>
    /// The id is escaped into the path, as in SavePersonalAppointmentAsync.
    /// </summary>
    public Task<ApiResult> DeletePersonalAppointmentAsync(string id, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Delete, $"api/me/calendar/{Uri.EscapeDataString(id)}", null, ct);

    /// <summary>
    /// When GetAsync yields null this throws InvalidOperationException rather than returning null,
    /// so callers must handle the exception.
    /// </summary>
    public async Task<CompanyGoals> GetCompanyGoalsAsync(
        string companyId, CancellationToken ct = default) =>
        await GetAsync<CompanyGoals>($"api/companies/{Uri.EscapeDataString(companyId)}/weekly-goal", ct)
        ?? throw new InvalidOperationException();

    /// <summary>Die eigene Geschichte.</summary>
    public async Task<DriverStory> GetDriverStoryAsync(CancellationToken ct = default) =>
        await GetAsync<DriverStory>("api/me/story", ct) ?? throw new InvalidOperationException();

    // ------------------------------------------------------------------ Verzeichnis

    /// <summary>
    /// Das Verzeichnis und die eigene laufende Bewerbung (für den Bewerben-Schutz).
    /// </summary>
    public async Task<DirectoryResult> GetDirectoryFullAsync(CancellationToken ct = default)
    {
        // Any exception from GetDirectoryAsync gives a result with two empty lists, so the
        // directory page still renders.
        try { return await GetDirectoryAsync(ct); }
        catch { return new DirectoryResult([], []); }
    }

    /// <summary>
    /// Bewirbt sich bei einer Spedition, optional mit Notiz und unter einer Stelle.
    /// </summary>
    public Task<ApiResult> ApplyAsync(
        string companyId, string? note = null, string? postingId = null,
        CancellationToken ct = default)
    {
        // An empty dictionary is still sent, so the request carries {} when neither note nor
        // posting id is set.
        var body = new Dictionary<string, object?>();
        // The note is trimmed; the posting id is sent as given.
        if (!string.IsNullOrWhiteSpace(note)) body["note"] = note.Trim();
        if (!string.IsNullOrWhiteSpace(postingId)) body["postingId"] = postingId;
        return SendAsync(HttpMethod.Post, $"api/companies/{companyId}/apply", body, ct);
    }

    // ------------------------------------------------------------------ Bewerbungen

    /// <summary>Die offenen Bewerbungen der Firma.</summary>
    public async Task<IReadOnlyList<ApplicationInfo>> GetApplicationsAsync(
        string companyId, CancellationToken ct = default)
    {
        // Missing user fields give an empty id and "?" as name; a missing rank gives "" and 0 km.
        var list = await GetAsync<ApplicationListResponse>($"api/companies/{companyId}/applications", ct);
        return (list?.Applications ?? []).Select(a => new ApplicationInfo(
            a.Id ?? "", a.User?.Id ?? "", a.User?.DisplayName ?? "?",
            a.Note, a.CreatedAt ?? DateTimeOffset.Now,
            a.Rank?.Name ?? "", a.Rank?.DistanceKm ?? 0)).ToList();
    }

    /// <summary>Nimmt eine Bewerbung an oder lehnt sie ab.</summary>
    public Task<ApiResult> DecideApplicationAsync(
        string companyId, string applicationId, bool accept,
        CancellationToken ct = default) =>
        SendAsync(HttpMethod.Post,
            $"api/companies/{companyId}/applications/{applicationId}/decide",
            new { accept }, ct);

    /// <summary>
    /// Verlässt eine Spedition freiwillig.
    /// </summary>
    public Task<ApiResult> LeaveCompanyAsync(
        string companyId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Post, $"api/companies/{companyId}/leave", null, ct);

    /// <summary>
    /// Löscht die eigene Spedition.
    /// </summary>
    public Task<ApiResult> CloseCompanyAsync(string companyId, CancellationToken ct = default) =>
        SendAsync(HttpMethod.Delete, $"api/companies/{companyId}", null, ct);

    /// <summary>
    /// Löst einen Einladungscode ein.
    /// </summary>
    public async Task<(bool Ok, string Error, string? Company)> RedeemInviteAsync(
        string code, CancellationToken ct = default)
    {
        try
        {
            // Posts directly with _http rather than SendAsync so the company name can be read from
            // the response; the code is trimmed, and a null code throws and is returned as an
            // error by the catch.
            using var response = await _http.PostAsJsonAsync(
                "api/invites/redeem", new { code = code.Trim() }, Json, ct);

            // As in AssistentFragenAsync, a 401 raises TokenRejected before the failure is
            // returned.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                TokenRejected?.Invoke();
                return (false, UiText.T("Die Anmeldung ist abgelaufen."), null);
            }
            if (!response.IsSuccessStatusCode)
            {
                var error = await ReadErrorAsync(response, ct);
                return (false, error, null);
            }

            // The company name is null whenever the membership or company is missing from the
            // body, even though the call still reports success.
            var result = await response.Content.ReadFromJsonAsync<RedeemResponse>(Json, ct);
            return (true, "", result?.Membership?.Company?.Name);
        }
        catch (Exception e)
        {
            return (false, e.Message, null);
        }
    }

    // ------------------------------------------------------------------ Speditionen

    /// <summary>
    /// Alle Speditionen des Fahrers.
    /// </summary>
    public async Task<IReadOnlyList<Membership>> GetMembershipsAsync(CancellationToken ct = default)
    {
        // A missing role defaults to DRIVER, and the tenth Membership argument is always false for
        // every entry from this call.
        var list = await GetAsync<SpeditionListResponse>("api/companies", ct);
        return (list?.Companies ?? []).Select(c => new Membership(
            c.Id ?? "", c.Name ?? "", c.Tag, c.Role ?? "DRIVER",
            c.MemberCount, c.JobCount, c.Substitute, c.SubstituteUntil, c.SubstitutePenalty,
            false,
            c.CompanyRank, c.Permissions)).ToList();
    }
}
