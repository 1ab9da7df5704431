/*
 * Maps the platform's event endpoints onto the UI's event and calendar records. GetAktionenAsync
 * fetches the current event slots, and GetKalenderAsync fetches one month of weekly events and
 * single event days. Title, description and cargo-name text from both endpoints goes through
 * UiText.T.
 */
using System.Net.Http.Headers;

namespace SyvaVex;

public sealed partial class ConvoyApiClient
{
    // === Aktionen-Fahrplan (weltweiter Aktionskalender der Plattform) ===

    /// <summary>Die gerade geltenden Aktionen, übersetzt für die Oberfläche.</summary>
    public async Task<Aktionen> GetAktionenAsync(CancellationToken ct = default)
    {
        var dto = await GetAsync<AktionenResponse>("api/global/event", ct);
        // Each of the four slots becomes null on its own when the response or that field is
        // missing, because of the null-conditional access and ZuEvent's null check.
        return new Aktionen(ZuEvent(dto?.Event, true), ZuEvent(dto?.Day, true),
            ZuEvent(dto?.ConvoyDay, true), ZuEvent(dto?.Special, true));
    }

    /// <summary>
    /// Der Aktionskalender eines Monats: die Wochen-Aktionen und die
    /// einzelnen Aktionstage.
    /// </summary>
    public async Task<KalenderMonat?> GetKalenderAsync(int jahr, int monat, CancellationToken ct = default)
    {
        var dto = await GetAsync<KalenderDto>($"api/global/kalender?jahr={jahr}&monat={monat}", ct);
        if (dto is null) return null;
        // The server's own "today" is used when it parses; otherwise the local date is used. The
        // same value is later the fallback date for days whose date string fails to parse.
        var heute = DateOnly.TryParse(dto.Today, out var h) ? h : DateOnly.FromDateTime(DateTime.Today);
        return new KalenderMonat(
            dto.Year, dto.Month, heute,
            (dto.Weeks ?? new()).Select(w => new KalenderWoche(w.Kw, w.StartsAt, w.EndsAt,
                UiText.T(w.Title ?? ""), UiText.T(w.Description ?? ""), UiText.T(w.CargoNames ?? ""), w.Multiplier, w.Current)).ToList(),
            (dto.Days ?? new()).Select(d => new KalenderTag(
                DateOnly.TryParse(d.Date, out var dt) ? dt : heute,
                UiText.T(d.Title ?? ""), UiText.T(d.Description ?? ""), UiText.T(d.CargoNames ?? ""), d.Multiplier)).ToList());
    }

    /// <summary>
    /// The localize flag decides whether title, description and cargo names go through UiText.T or
    /// are kept as sent. Id and cargo match are never passed through it, and missing strings become
    /// "".
    /// </summary>
    private static WeltEvent? ZuEvent(EventDto? e, bool localize = false) => e is null ? null : new WeltEvent(
        e.Id ?? "",
        localize ? UiText.T(e.Title ?? "") : (e.Title ?? ""),
        localize ? UiText.T(e.Description ?? "") : (e.Description ?? ""),
        e.CargoMatch ?? "", e.Multiplier, e.StartsAt, e.EndsAt,
        localize ? UiText.T(e.CargoNames ?? "") : (e.CargoNames ?? ""));
}
