/*
 * Reads live vehicle positions and company branches, and reads and writes the company wallet and
 * salary settings. The GET methods return null when GetAsync yields no response. Both the wallet
 * and the salary-settings reads map their settings through the shared ToSettings. Saving builds a
 * PATCH body by hand and sends it through the shared SendAsync.
 */
using System.Net.Http.Headers;

namespace SyvaVex;

public sealed partial class ConvoyApiClient
{
    // === Live-Stand der Fahrzeuge (Servermod-Telemetrie) ===

    public async Task<LiveStand?> GetLiveAsync(string companyId, CancellationToken ct = default)
    {
        var dto = await GetAsync<LiveDto>($"api/companies/{companyId}/map/live", ct);
        if (dto is null) return null;
        // A driver without an accent colour gets AppearanceDesign.StandardAkzent, and a missing
        // name becomes "?". All position, job and avatar fields are copied as received.
        var fahrer = (dto.Drivers ?? new()).Select(d => new LiveFahrer(
            d.UserId ?? "", d.Name ?? "?", d.Accent ?? AppearanceDesign.StandardAkzent, d.Truck, d.Trailer,
            d.SpeedKmh, d.Parked, d.Refueling, d.City, d.OnJob,
            d.JobFrom, d.JobTo, d.Cargo, d.RouteKm, d.RouteMinutes, d.SeenAt, d.Lat, d.Lon,
            d.Exact, d.HasAvatar, d.AvatarUpdatedAt)).ToList();
        // Branches without id, city or country get "" for each.
        var hallen = (dto.Branches ?? new()).Select(h =>
            new LiveHalle(h.Id ?? "", h.City ?? "", h.Country ?? "", h.Lat, h.Lon)).ToList();
        // FreshMinutes is passed along unchanged next to the drivers and branches.
        return new LiveStand(fahrer, dto.FreshMinutes, hallen);
    }

    // === Firmenkonto & Löhne ===

    /// <summary>Firmenkonto samt Buchungshistorie und Lohn-Einstellungen (MANAGER+).</summary>
    public async Task<WalletInfo?> GetWalletAsync(string companyId, CancellationToken ct = default)
    {
        var dto = await GetAsync<WalletResponse>($"api/companies/{companyId}/wallet", ct);
        if (dto is null) return null;
        var history = (dto.Transactions ?? new()).Select(t => new WalletEntry(
            t.Id ?? "", t.Amount, t.Type ?? "ADJUSTMENT", t.JobId, t.Note,
            t.CreatedAt ?? DateTimeOffset.Now)).ToList();
        // Members without a role count as "DRIVER". Missing transaction types become "ADJUSTMENT",
        // matching the statement mappers.
        return new WalletInfo(dto.Balance, history, ToSettings(dto.Settings),
            (dto.Members ?? new()).Select(m => new MemberBalance(
                m.UserId ?? "", m.DisplayName ?? "", m.Role ?? "DRIVER", m.Balance)).ToList());
    }

    /// <summary>Lohn-Einstellungen der Firma (MANAGER+).</summary>
    public async Task<SalarySettings?> GetSalarySettingsAsync(string companyId, CancellationToken ct = default)
    {
        var dto = await GetAsync<SalarySettingsResponse>($"api/companies/{companyId}/salary-settings", ct);
        // This returns null when either the whole response or its Settings block is missing.
        return dto?.Settings is null ? null : ToSettings(dto.Settings);
    }

    /// <summary>Lohn-Einstellungen ändern (MANAGER+).</summary>
    public Task<ApiResult> SaveSalarySettingsAsync(string companyId, SalarySettings settings, CancellationToken ct = default)
    {
        // The local function gives every role's rate the same two-field object shape.
        object Rate(SalaryRate r) => new { percentRate = r.PercentRate, perKmRate = r.PerKmRate };
        // A dictionary is used so the keys go out literally: the camelCase mode and deduction
        // fields sit beside the uppercase role keys DRIVER, MANAGER and OWNER.
        var body = new Dictionary<string, object>
        {
            ["salaryMode"] = settings.Mode,
            ["damageDeduction"] = settings.DamageDeduction,
            ["DRIVER"] = Rate(settings.Driver),
            ["MANAGER"] = Rate(settings.Manager),
            ["OWNER"] = Rate(settings.Owner)
        };
        // Only the fields listed above are sent, as a PATCH.
        return SendAsync(HttpMethod.Patch, $"api/companies/{companyId}/salary-settings", body, ct);
    }
}
