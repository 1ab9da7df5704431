/*
 * Wraps five server calls on the shared HTTP client: applying for a bank card, starting a
 * supporter checkout, loading the company directory, loading one job's detail and saving the
 * player's own card. The three write calls catch every exception and report the outcome as an
 * ApiResult. On failure they return neutral default values, and for a non-success status they read
 * the server's error text. The two read calls go through GetAsync and turn possibly null DTOs into
 * records, filling gaps with fallbacks such as "", "?", 0 or -1, so callers need no null checks.
 */
using System.Net.Http;
using System.Net.Http.Json;

namespace SyvaVex;

public sealed partial class ConvoyApiClient : IDisposable
{
    /// Applies for a bank card, for the player or, with a company id, for that company.
    public async Task<(ApiResult Result, bool Pending, bool Approved, string Reason)> ApplyForCardAsync(
        string kind, string? companyId, CancellationToken ct = default)
    {
        try
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, "api/bank/cards");
            object body;
            // An empty companyId counts the same as null, so the body is then just the kind and
            // the card is requested for the player.
            if (!string.IsNullOrEmpty(companyId))
                body = new { kind, companyId };
            else
                body = new { kind };
            // Declaring the payload as object makes System.Text.Json serialise it by its runtime
            // anonymous type, so either field set is written.
            req.Content = JsonContent.Create<object>(body, null, Json);

            using var resp = await _http.SendAsync(req, ct);
            if (!resp.IsSuccessStatusCode)
                return (ApiResult.Fail(await ReadErrorAsync(resp, ct)), false, false, "");

            var d = await resp.Content.ReadFromJsonAsync<CardApplyResponse>(Json, ct);
            // A null or partial response body still counts as success, and the missing flags
            // become false and the missing reason becomes "".
            return (ApiResult.Ok(""), d?.Pending ?? false, d?.Approved ?? false, d?.Reason ?? "");
        }
        catch (Exception ex)
        {
            // Cancellation through ct also ends up here and is reported as a failed ApiResult
            // rather than thrown.
            return (ApiResult.Fail(ex.Message), false, false, "");
        }
    }

    /// Starts the supporter checkout for a tier; returns the checkout URL.
    public async Task<(ApiResult Result, string Url)> StartCheckoutAsync(
        int tier, bool bedingungen, bool steam, CancellationToken ct = default)
    {
        try
        {
            using var req = new HttpRequestMessage(HttpMethod.Post, "api/foerderer/checkout");
            req.Content = JsonContent.Create(new { tier, bedingungen }, null, Json);
            // The channel header is sent only for the steam path, so other checkouts carry no
            // channel header at all.
            if (steam) req.Headers.Add("X-ConvoyCore-Channel", "steam");

            using var resp = await _http.SendAsync(req, ct);
            if (!resp.IsSuccessStatusCode)
                return (ApiResult.Fail(await ReadErrorAsync(resp, ct)), "");

            var d = await resp.Content.ReadFromJsonAsync<CheckoutDto>(Json, ct);
            // A 2xx reply without a usable URL is still treated as a failure with a translated
            // message, and the Url is "" on every failure path.
            return string.IsNullOrWhiteSpace(d?.Url)
                ? (ApiResult.Fail(UiText.T("Der Server hat keine Kasse geschickt.")), "")
                : (ApiResult.Ok(""), d.Url);
        }
        catch (Exception ex)
        {
            return (ApiResult.Fail(ex.Message), "");
        }
    }

    /// Company directory together with the substitute drivers, the open postings and the own
    /// running application.
    public async Task<DirectoryResult> GetDirectoryAsync(CancellationToken ct = default)
    {
        var r = await GetAsync<DirectoryResponse>("api/companies/directory", ct);
        // Missing directory fields get fallbacks, for example Kind becomes "FIRMA", a posting's
        // Position becomes "?" and a missing posting list becomes empty.
        var companies = (r?.Companies ?? new List<DirectoryDto>())
            .Select(f => new DirectoryEntry(f.Rank, f.Id ?? "", f.Name ?? "", f.Tag, f.HomeCity, f.Purpose,
                f.Members, f.Jobs, f.DistanceKm, f.Revenue, f.IsMember, f.HasApplied, f.Kind ?? "FIRMA",
                f.OwnerName, f.LevelName, f.CanApply, f.OwnerId, f.Hiring, f.Spielstil ?? "",
                (f.OpenPostings ?? []).Select(p => new JobPosting(
                    p.Id ?? "", p.Position ?? "?", p.Detail,
                    p.MinGames, p.MinKm, p.RequireVerified, p.Note, p.Applicants)).ToList()))
            .ToList();
        var substitutes = (r?.Substitutes ?? new List<SubstituteDto>())
            .Select(e => new SubstituteDriver(e.UserId ?? "", e.Name ?? "?", e.Discord ?? "", e.Twitch ?? "",
                e.Country ?? "", e.DistanceKm, e.Jobs,
                (e.Companies ?? new List<SubstituteCompanyDto>())
                    .Select(c => !string.IsNullOrEmpty(c.Tag) ? "[" + c.Tag + "] " + c.Name : c.Name ?? "")
                    .ToList(),
                e.IsMe, e.HasAvatar, e.AvatarUpdatedAt))
            .ToList();
        var own = r?.OwnApplication;
        // The own-application flag is true only when the server sent one, and -1 marks the job
        // count and the verification thresholds as not provided.
        return new DirectoryResult(companies, substitutes, own is not null,
            own?.CompanyId, own?.CompanyDone ?? false, own?.DriverRead ?? false, own?.Note,
            own?.NoteRead ?? false, own?.NoteReplyRead ?? false, own?.Stellenid, own?.Vorname,
            own?.CompanyName, own?.Jobs ?? -1, r?.VerificationMinJobs ?? -1, r?.VerificationMinKm ?? -1);
    }

    /// Booking breakdown of a job and the route actually driven.
    public async Task<(JobBreakdown Breakdown, DrivenRoute? Route)> GetJobDetailAsync(
        string companyId, string jobId, CancellationToken ct = default)
    {
        var d = await GetAsync<JobDetailResponse>("api/companies/" + companyId + "/jobs/" + jobId, ct);
        // A null response yields an empty breakdown and no route rather than an error.
        if (d == null) return (JobBreakdown.Empty, null);

        var b = d.Breakdown;
        var breakdown = b != null
            ? new JobBreakdown(
                (b.Company?.Lines ?? new List<LineDto>()).Select(ToLine).ToList(),
                b.Company?.Income ?? 0L, b.Company?.Cost ?? 0L, b.Company?.Net ?? 0L,
                (b.Driver?.Lines ?? new List<LineDto>()).Select(ToLine).ToList(),
                b.Driver?.Net ?? 0L)
            : JobBreakdown.Empty;

        // The route is dropped when it has fewer than two points, and missing bounds default to 0
        // on each axis.
        var route = d.Route?.Points == null || d.Route.Points.Count < 2
            ? null
            : new DrivenRoute(d.Route.Points,
                d.Route.Bounds?.MinX ?? 0d, d.Route.Bounds?.MaxX ?? 0d,
                d.Route.Bounds?.MinZ ?? 0d, d.Route.Bounds?.MaxZ ?? 0d,
                d.Route.TracedMeters);
        return (breakdown, route);
    }

    /// Saves the player's own card.
    public async Task<(ApiResult Result, MeineKarte Karte)> SaveMeineKarteAsync(object body, CancellationToken ct = default)
    {
        try
        {
            // The body goes out as a PUT and is serialised with the shared Json options.
            using var resp = await _http.PutAsJsonAsync<object>("api/users/me/karte", body, Json, ct);
            if (!resp.IsSuccessStatusCode)
                return (ApiResult.Fail(await ReadErrorAsync(resp, ct)), MeineKarte.Leer);

            var d = await resp.Content.ReadFromJsonAsync<KarteDto>(Json, ct);
            // ZuKarte receives the parsed body even when it is null.
            return (ApiResult.Ok(""), ZuKarte(d));
        }
        catch (Exception ex)
        {
            return (ApiResult.Fail(ex.Message), MeineKarte.Leer);
        }
    }
}
