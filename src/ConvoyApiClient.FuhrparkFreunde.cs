/*
 * Wraps HTTP endpoints for announcements, email confirmation, company obligations, the fleet with
 * its trucks, trailers, loans and financing, the supporter offer, driver photos, driver-card
 * sharing and friends, as one part of ConvoyApiClient. Read methods fetch a DTO through GetAsync
 * and map it to UI records. Missing strings become fixed defaults and most missing lists become
 * empty ones. A null DTO turns into null or an Empty value, depending on the method. Write methods
 * hand a URL and an optional anonymous body to SendAsync, AdminSendenAsync or FreundeAktionAsync
 * and return their result unchanged. Downloaded photos are cached in the shared _fotoSpeicher
 * dictionary, which is guarded by a lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Serialization;

namespace SyvaVex
{
    public sealed partial class ConvoyApiClient : IDisposable
    {
        /// <summary>
        /// Fetches the announcements for the current user, optionally only those after seit. A null
        /// response from GetAsync yields an empty list, not null.
        /// </summary>
        public async System.Threading.Tasks.Task<IReadOnlyList<Durchsage>> GetDurchsagenAsync(string? seit, System.Threading.CancellationToken ct = default)
        {
            var url = "api/me/durchsagen";
            // A blank or whitespace seit sends no query parameter at all. Any other value is
            // escaped, so a timestamp such as 2024-01-01T10:00:00+01:00 keeps its colons and plus
            // sign intact in the URL.
            if (!string.IsNullOrWhiteSpace(seit))
                url += "?seit=" + System.Uri.EscapeDataString(seit);
            var antwort = await GetAsync<DurchsagenAntwort>(url, ct);
            // Every field gets a fallback. A missing id becomes "", a missing title becomes
            // UiText.T("Durchsage"), and a missing CreatedAt becomes DateTimeOffset.Now, which is
            // the time of mapping rather than of the announcement.
            return (antwort?.Durchsagen ?? new List<DurchsageDto>())
                .Select(d => new Durchsage(d.Id ?? "", d.Title ?? UiText.T("Durchsage"), d.Text ?? "", d.Author, d.CreatedAt ?? DateTimeOffset.Now))
                .ToList();
        }

        /// <summary>
        /// Posts a new announcement. Failures, including thrown exceptions and cancellation, come
        /// back as ApiResult.Fail rather than as an exception.
        /// </summary>
        public async System.Threading.Tasks.Task<ApiResult> DurchsageAbsetzenAsync(string text, string? titel = null, System.Threading.CancellationToken ct = default)
        {
            try
            {
                var body = new Dictionary<string, string> { ["text"] = text };
                // The title field is only sent when it is non-blank, and it is trimmed. The text
                // is sent as given, without trimming.
                if (!string.IsNullOrWhiteSpace(titel)) body["title"] = titel.Trim();
                using var antwort = await _http.PostAsJsonAsync("api/admin/durchsagen", body, Json, ct);
                // On a non-success status the error text is read from the response by
                // ReadErrorAsync. On success the message is the fixed "Durchgesagt.".
                return antwort.IsSuccessStatusCode ? ApiResult.Ok("Durchgesagt.") : ApiResult.Fail(await ReadErrorAsync(antwort, ct));
            }
            catch (Exception ex) { return ApiResult.Fail(ex.Message); }
        }

        /// <summary>
        /// Reads the admin list of announcements from the same path that DurchsageAbsetzenAsync
        /// posts to. It uses the same mapping and fallbacks as GetDurchsagenAsync.
        /// </summary>
        public async System.Threading.Tasks.Task<IReadOnlyList<Durchsage>> GetLetzteDurchsagenAsync(System.Threading.CancellationToken ct = default)
        {
            var antwort = await GetAsync<DurchsagenAntwort>("api/admin/durchsagen", ct);
            return (antwort?.Durchsagen ?? new List<DurchsageDto>())
                .Select(d => new Durchsage(d.Id ?? "", d.Title ?? UiText.T("Durchsage"), d.Text ?? "", d.Author, d.CreatedAt ?? DateTimeOffset.Now))
                .ToList();
        }

        /// <summary>
        /// The code is trimmed before sending, so a code pasted with surrounding spaces still
        /// matches.
        /// </summary>
        public System.Threading.Tasks.Task<AdminAntwort> EmailBestaetigenAsync(string code, System.Threading.CancellationToken ct = default) =>
            AdminSendenAsync("api/auth/email/bestaetigen", new { code = code.Trim() }, ct);

        /// <summary>
        /// Sends an empty JSON object as the body, because the request needs no fields.
        /// </summary>
        public System.Threading.Tasks.Task<AdminAntwort> EmailCodeErneutAsync(System.Threading.CancellationToken ct = default) =>
            AdminSendenAsync("api/auth/email/erneut", new { }, ct);

        /// <summary>
        /// A null response maps to Obligations.Empty rather than null, so callers can always read
        /// both groups and the total.
        /// </summary>
        public async System.Threading.Tasks.Task<Obligations> GetObligationsAsync(string companyId, System.Threading.CancellationToken ct = default)
        {
            var dto = await GetAsync<ObligationsResponse>($"api/companies/{companyId}/obligations", ct);
            if (dto == null) return Obligations.Empty;
            return new Obligations(ToGroup(dto.Week), ToGroup(dto.Month), dto.Total);
        }

        /// <summary>
        /// A missing group becomes ObligationGroup.Empty. A group without items keeps its Total but
        /// gets an empty list.
        /// </summary>
        private static ObligationGroup ToGroup(GroupDto? g) => g == null
            ? ObligationGroup.Empty
            : new ObligationGroup((g.Items ?? new List<ObligationDto>()).Select(ToObligation).ToList(), g.Total);

        /// <summary>
        /// A missing Kind defaults to "MAIL" and missing texts default to "". Numeric fields pass
        /// through unchanged.
        /// </summary>
        private static Obligation ToObligation(ObligationDto o) => new(
            o.Kind ?? "MAIL", o.Label ?? "", o.Detail ?? "",
            o.Amount, o.DueGame, o.DueText ?? "", o.DaysLeft, o.Estimated);

        /// <summary>
        /// Unlike obligations, a null fleet response returns null. Every list inside a response is
        /// defaulted to empty before mapping.
        /// </summary>
        public async System.Threading.Tasks.Task<Fleet?> GetFleetAsync(string companyId, System.Threading.CancellationToken ct = default)
        {
            var dto = await GetAsync<FleetResponse>($"api/companies/{companyId}/fleet", ct);
            if (dto == null) return null;
            return new Fleet(
                (dto.Trucks ?? new List<TruckDto>()).Select(ToTruck).ToList(),
                (dto.Trailers ?? new List<TrailerDto>()).Select(ToTrailer).ToList(),
                (dto.Catalog ?? new List<CatalogDto>()).Select(c => new TruckModel(
                    c.Id ?? "", c.Brand ?? "", c.Model ?? "", c.Price, c.WeightClass, c.Condition, c.OdometerKm, c.Hint ?? "",
                    c.Series ?? "", c.Gen, c.Hp, c.Image ?? "", c.Consumption)).ToList(),
                (dto.TrailerCatalog ?? new List<TrailerCatalogDto>()).Select(c => new TrailerModel(
                    c.Id ?? "", c.Kind ?? "CURTAIN", c.Name ?? "", c.Price, c.CapacityKg, c.Hint ?? "", c.Brand ?? "", c.Image ?? "")).ToList(),
                (dto.OnTheRoad ?? new List<RigDto>()).Select(r =>
                {
                    // A rig's truck model is mapped field by field, the same way as catalog
                    // entries. A rig without a model keeps null, and a missing driver gives an
                    // empty name.
                    var m = r.TruckModel == null ? null : new TruckModel(r.TruckModel.Id ?? "", r.TruckModel.Brand ?? "", r.TruckModel.Model ?? "", r.TruckModel.Price, r.TruckModel.WeightClass, r.TruckModel.Condition, r.TruckModel.OdometerKm, r.TruckModel.Hint ?? "", r.TruckModel.Series ?? "", r.TruckModel.Gen, r.TruckModel.Hp, r.TruckModel.Image ?? "", r.TruckModel.Consumption);
                    return new RigOnTheRoad(r.Driver?.DisplayName ?? "", r.Truck, r.Trailer, m);
                }).ToList(),
                dto.Balance, dto.MonthlyFixed,
                (dto.Loans ?? new List<LoanDto>()).Select(l => new LoanInfo(
                    l.Id ?? "", l.Note ?? "", l.TruckPlate, l.Principal, l.Remaining, l.MonthlyRate, l.Months, l.PaidMonths,
                    l.Status ?? "OPEN", l.NextDueAt, l.IntervalHours == 0 ? 56 : l.IntervalHours, l.DurationDays ?? 0)).ToList(),
                (dto.Financing ?? new List<FinancingDto>()).SelectMany(f => (f.Offers ?? new List<FinancingOfferDto>()).Select(o =>
                    new FinancingOffer(o.ModelId ?? "", o.DownPayment, o.Financed, o.Total, o.MonthlyRate, f.Months, o.DurationDays ?? 0))).ToList(),
                dto.PlatePrefix ?? "");
        }

        /// <summary>
        /// The cast to object lets both anonymous types share one conditional expression. A blank
        /// plate omits the field entirely, while any other plate is trimmed and sent.
        /// </summary>
        public System.Threading.Tasks.Task<ApiResult> BuyTruckAsync(string companyId, string modelId, string? plate = null, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Post, $"api/companies/{companyId}/fleet",
                string.IsNullOrWhiteSpace(plate) ? (object)new { modelId } : new { modelId, plate = plate.Trim() }, ct);

        /// <summary>
        /// Repair, service and part-repair requests send no body. Only the ids in the path select
        /// the target.
        /// </summary>
        public System.Threading.Tasks.Task<ApiResult> RepairTruckAsync(string companyId, string truckId, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Post, $"api/companies/{companyId}/fleet/{truckId}/repair", null, ct);

        public System.Threading.Tasks.Task<ApiResult> ServiceTruckAsync(string companyId, string truckId, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Post, $"api/companies/{companyId}/fleet/{truckId}/service", null, ct);

        /// <summary>Einzelteil-Reparatur.</summary>
        public System.Threading.Tasks.Task<ApiResult> RepairTruckPartAsync(string companyId, string truckId, string teil, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Post, $"api/companies/{companyId}/fleet/{truckId}/repair/{teil}", null, ct);

        /// <summary>
        /// Follows the same plate rule as BuyTruckAsync. months is always sent.
        /// </summary>
        public System.Threading.Tasks.Task<ApiResult> FinanceTruckAsync(string companyId, string modelId, int months, string? plate = null, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Post, $"api/companies/{companyId}/fleet/finance",
                string.IsNullOrWhiteSpace(plate) ? (object)new { modelId, months } : new { modelId, months, plate = plate.Trim() }, ct);

        /// <summary>Restschuld auf einmal tilgen.</summary>
        public System.Threading.Tasks.Task<ApiResult> PayoffLoanAsync(string companyId, string loanId, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Post, $"api/companies/{companyId}/fleet/loans/{loanId}/payoff", null, ct);

        /// <summary>Truck einem Fahrer zuweisen; driverId leer = Truck abstellen.</summary>
        public System.Threading.Tasks.Task<ApiResult> AssignTruckAsync(string companyId, string truckId, string? driverId, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Post, $"api/companies/{companyId}/fleet/{truckId}/assign",
                string.IsNullOrEmpty(driverId) ? (object)new { } : new { driverId }, ct);

        /// <summary>Truck verkaufen.</summary>
        public System.Threading.Tasks.Task<ApiResult> SellTruckAsync(string companyId, string truckId, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Delete, $"api/companies/{companyId}/fleet/{truckId}", null, ct);

        /// <summary>
        /// Builds the trailer purchase body the same way as a truck purchase: modelId alone, or
        /// with a trimmed plate.
        /// </summary>
        public System.Threading.Tasks.Task<ApiResult> BuyTrailerAsync(string companyId, string modelId, string? plate = null, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Post, $"api/companies/{companyId}/fleet/trailers",
                string.IsNullOrWhiteSpace(plate) ? (object)new { modelId } : new { modelId, plate = plate.Trim() }, ct);

        /// <summary>
        /// A null or empty truckId sends an empty JSON object instead of a truckId field. Unlike
        /// the plate check, this check is not whitespace-aware.
        /// </summary>
        public System.Threading.Tasks.Task<ApiResult> HitchTrailerAsync(string companyId, string trailerId, string? truckId, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Post, $"api/companies/{companyId}/fleet/trailers/{trailerId}/hitch",
                string.IsNullOrEmpty(truckId) ? (object)new { } : new { truckId }, ct);

        /// <summary>
        /// Trailer repair, like truck repair, carries no body.
        /// </summary>
        public System.Threading.Tasks.Task<ApiResult> RepairTrailerAsync(string companyId, string trailerId, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Post, $"api/companies/{companyId}/fleet/trailers/{trailerId}/repair", null, ct);

        /// <summary>
        /// Selling a trailer is a DELETE on the trailer's own path.
        /// </summary>
        public System.Threading.Tasks.Task<ApiResult> SellTrailerAsync(string companyId, string trailerId, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Delete, $"api/companies/{companyId}/fleet/trailers/{trailerId}", null, ct);

        /// <summary>
        /// Activation is a body-less POST on the truck's path.
        /// </summary>
        public System.Threading.Tasks.Task<ApiResult> ActivateTruckAsync(string companyId, string truckId, System.Threading.CancellationToken ct = default) =>
            SendAsync(HttpMethod.Post, $"api/companies/{companyId}/fleet/{truckId}/activate", null, ct);

        /// <summary>
        /// A missing Kind defaults to "CURTAIN", the same default used for trailer catalog entries.
        /// </summary>
        private static TrailerInfo ToTrailer(TrailerDto t) => new(
            t.Id ?? "", t.Kind ?? "CURTAIN", t.KindName ?? "", t.Name ?? "", t.Plate ?? "",
            t.Price, t.CapacityKg, t.OdometerKm, t.Condition, t.TruckId, t.RepairCost,
            t.ResaleValue, t.Insurance, t.NeedsWorkshop, t.Image ?? "");

        /// <summary>
        /// A missing Status defaults to "ACTIVE". Teile uses a null-conditional, so a missing parts
        /// list stays null instead of becoming empty, unlike the other lists in this file.
        /// </summary>
        private static TruckInfo ToTruck(TruckDto t) => new(
            t.Id ?? "", t.Brand ?? "", t.Model ?? "", t.Plate ?? "", t.Price,
            t.WeightClass, t.OdometerKm, t.Condition, t.Status ?? "ACTIVE", t.Driver?.Id, t.Driver?.DisplayName,
            t.RepairCost, t.ResaleValue, t.Insurance, t.VehicleTax, t.NeedsWorkshop, t.Consumption, t.IsActive,
            t.NextServiceKm, t.ServiceInKm, t.ServiceOverdue, t.ServiceCost, t.MeasuredConsumption, t.Image ?? "", t.Hp,
            t.Teile?.Select(x => new TeilInfo(x.Key ?? "", x.Name ?? "", x.Condition, x.Word ?? "", x.RepairCost, x.Share, x.Diagnoses)).ToList());

        /// <summary>
        /// Uses its own HttpRequestMessage so the channel header applies only to this request and
        /// not to the shared client. Network, timeout and JSON errors return FoerderAngebot.Zu.
        /// </summary>
        public async System.Threading.Tasks.Task<FoerderAngebot> GetAngebotAsync(bool steam = false, System.Threading.CancellationToken ct = default)
        {
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Get, "api/foerderer/angebot");
                if (steam) request.Headers.Add("X-ConvoyCore-Channel", "steam");
                using var response = await _http.SendAsync(request, ct);
                // Any non-success status is treated the same as a closed offer.
                if (!response.IsSuccessStatusCode) return FoerderAngebot.Zu;
                var dto = await response.Content.ReadFromJsonAsync<AngebotDto>(Json, ct);
                if (dto == null) return FoerderAngebot.Zu;
                // Tiers get empty-string defaults, with "TextDim" as the color key. The provider
                // defaults to a fixed string when absent.
                var stufen = (dto.Tiers ?? new List<StufeDto>()).Select(t =>
                    new FoerderStufe(t.Tier, t.Name ?? "", t.Text ?? "", t.ColorKey ?? "TextDim", t.Cent, t.Price ?? "")).ToList();
                return new FoerderAngebot(dto.Open, stufen, dto.Provider ?? "stripe");
            }
            // Jedes Netz-/Decode-Problem heißt schlicht: zu.
            catch (OperationCanceledException) when (ct.IsCancellationRequested) { throw; }
            catch (HttpRequestException) { return FoerderAngebot.Zu; }
            catch (OperationCanceledException) { return FoerderAngebot.Zu; }
            catch (System.Text.Json.JsonException) { return FoerderAngebot.Zu; }
        }

        /// <summary>
        /// Fahrerfoto laden; null bei jedem Fehler — der Pool ohne Foto ist kein Defekt.
        /// </summary>
        public async System.Threading.Tasks.Task<byte[]?> GetFotoAsync(string name, System.Threading.CancellationToken ct = default)
        {
            // Rejects blank names and any name containing ".." or '/'. This keeps the name a
            // single segment under fotos/. The escaping on the request line then handles the
            // remaining characters.
            if (string.IsNullOrWhiteSpace(name) || name.Contains("..") || name.Contains('/')) return null;
            // Speicher
            lock (_fotoSpeicher) { if (_fotoSpeicher.TryGetValue(name, out var hit)) return hit; }
            // The lock is released during the download because await is not allowed inside lock.
            // Two concurrent calls for the same uncached name therefore both fetch, and the last
            // one to finish writes the entry.
            byte[]? bytes = null;
            // Every failure leaves bytes null, including a non-success status, a network error and
            // cancellation.
            try
            {
                using var antwort = await _http.GetAsync("fotos/" + System.Uri.EscapeDataString(name), ct);
                if (antwort.IsSuccessStatusCode) bytes = await antwort.Content.ReadAsByteArrayAsync(ct);
            }
            catch { bytes = null; }
            // A null result is cached too, so a failed name is not requested again until the cache
            // is cleared.
            lock (_fotoSpeicher)
            {
                // When the cache already holds more than 300 entries it is emptied completely
                // before the insert, so it never holds more than 301.
                if (_fotoSpeicher.Count > 300) _fotoSpeicher.Clear();
                _fotoSpeicher[name] = bytes;
            }
            return bytes;
        }

        /// <summary>
        /// Fahrerkarte teilen — das fertig gerenderte JPEG hochladen.
        /// </summary>
        public async System.Threading.Tasks.Task<TeilenErgebnis> FahrerkarteTeilenAsync(byte[] jpeg, string companyId, System.Threading.CancellationToken ct = default)
        {
            // Uploads the JPEG with PUT. The result reports the upload outcome, the server's
            // Posted flag, and an error text that is empty on success.
            try
            {
                // An empty companyId omits the query parameter. Any other value is escaped.
                var url = "api/users/me/fahrerkarte" + (string.IsNullOrEmpty(companyId) ? "" : "?companyId=" + System.Uri.EscapeDataString(companyId));
                using var inhalt = new ByteArrayContent(jpeg);
                inhalt.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpeg");
                using var antwort = await _http.PutAsync(url, inhalt, ct);
                if (!antwort.IsSuccessStatusCode)
                {
                    // On a non-success status both flags are false and the error text comes from
                    // ReadErrorAsync.
                    var fehler = await ReadErrorAsync(antwort, ct);
                    return new TeilenErgebnis(false, false, fehler);
                }
                var dto = await antwort.Content.ReadFromJsonAsync<TeilenDto>(Json, ct);
                // A successful upload whose body lacks Posted, or has no body at all, counts as
                // uploaded but not posted.
                return new TeilenErgebnis(true, dto?.Posted ?? false, "");
            }
            catch (Exception ex) { return new TeilenErgebnis(false, false, ex.Message); }
        }

        /// <summary>
        /// A null response gives null. Each of the five lists defaults to empty, and group member
        /// ids default to an empty list.
        /// </summary>
        public async System.Threading.Tasks.Task<FriendList?> GetFriendsAsync(System.Threading.CancellationToken ct = default)
        {
            var dto = await GetAsync<FriendsResponse>("api/friends", ct);
            if (dto == null) return null;
            return new FriendList(
                (dto.Friends ?? new List<FriendDto>()).Select(ToInfo).ToList(),
                (dto.RequestsIn ?? new List<FriendRequestDto>()).Select(ZuAnfrage).ToList(),
                (dto.RequestsOut ?? new List<FriendRequestDto>()).Select(ZuAnfrage).ToList(),
                (dto.Members ?? new List<FriendDto>()).Select(ToInfo).ToList(),
                (dto.Groups ?? new List<FriendGroupDto>()).Select(g => new FriendGroupInfo(g.Id ?? "", g.Name ?? "", g.PersonIds ?? new List<string>())).ToList(),
                dto.Company?.Name, dto.Company?.Tag,
                (dto.Blocked ?? new List<FriendDto>()).Select(ToInfo).ToList());
        }

        /// <summary>Nutzer blockieren.</summary>
        public System.Threading.Tasks.Task<FriendResult> BlockUserAsync(string userId, System.Threading.CancellationToken ct = default) =>
            FreundeAktionAsync(HttpMethod.Post, $"api/friends/block/{userId}", null, ct);

        /// <summary>Nutzer entblocken.</summary>
        public System.Threading.Tasks.Task<FriendResult> UnblockUserAsync(string userId, System.Threading.CancellationToken ct = default) =>
            FreundeAktionAsync(HttpMethod.Delete, $"api/friends/block/{userId}", null, ct);

        /// <summary>
        /// Sends no body. The path alone carries the action.
        /// </summary>
        public System.Threading.Tasks.Task<FriendResult> GoOfflineAsync(System.Threading.CancellationToken ct = default) =>
            FreundeAktionAsync(HttpMethod.Post, "api/friends/offline", null, ct);

        /// <summary>Freunde-Gruppe anlegen.</summary>
        public System.Threading.Tasks.Task<FriendResult> CreateFriendGroupAsync(string name, System.Threading.CancellationToken ct = default) =>
            FreundeAktionAsync(HttpMethod.Post, "api/friends/groups", new { name }, ct);

        /// <summary>Freunde-Gruppe umbenennen.</summary>
        public System.Threading.Tasks.Task<FriendResult> RenameFriendGroupAsync(string groupId, string name, System.Threading.CancellationToken ct = default) =>
            FreundeAktionAsync(HttpMethod.Patch, $"api/friends/groups/{groupId}", new { name }, ct);
    }
}
