using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace SyvaVex;

/// <summary>
/// HTTP-Client des Telemetriedienstes für das MIRALIO-Backend; der API-Key geht als Bearer-Token
/// mit. Wirft nie, außer bei abgebrochenem Token: Netz- und Serverfehler werden zu Ergebnissen und
/// Protokollzeilen. Die Ereignisse kommen aus den Antworten des Servers.
/// </summary>
public sealed class BackendClient : IDisposable
{
    /// <summary>ConvoyApiClient's conventions: camelCase out, any case in, null properties left out.</summary>
    private static readonly JsonSerializerOptions Json = ConvoyApiClient.Json;

    private readonly HttpClient _http;
    private readonly Action<string> _log;

    public BackendClient(string baseUrl, string apiKey, Action<string> log, HttpMessageHandler? handler = null)
    {
        _log = log;
        // A handler passed in belongs to the caller and outlives this client.
        _http = handler is null ? new HttpClient() : new HttpClient(handler, disposeHandler: false);
        _http.BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/");
        _http.Timeout = TimeSpan.FromSeconds(20);
        _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
        _http.DefaultRequestHeaders.UserAgent.ParseAdd("ConvoyCore/1.0");
    }

    public event Action<IReadOnlyList<string>>? AwardsEarned;
    public event Action<string>? PromotionEarned;
    public event Action<TourAbrechnung>? AbrechnungErhalten;
    public event Action<IncidentNotice>? IncidentFiled;
    public event Action<BreakdownNotice>? BrokeDown;

    /// <summary>Ausgang des letzten Tour-Uploads; null, solange keine Tour gesendet wurde.</summary>
    public JobUploadDiagnostic? LastJobUpload { get; private set; }

    /// <summary>
    /// 401/403 mean a wrong key; any other failure (network, timeout, 5xx, an unknown path or an
    /// unreadable answer) counts as unreachable.
    /// </summary>
    public async Task<ConnectivityResult> CheckAsync(CancellationToken ct)
    {
        var antwort = await SendAsync(HttpMethod.Get, "api/telemetry/me", null, ct);
        if (antwort.Status is 401 or 403)
            return new ConnectivityResult(ConnectivityStatus.InvalidKey, null, antwort.Fehler);
        var id = antwort.Ok ? Lesen<IdentityDto>(antwort.Text) : null;
        return id is null
            ? new ConnectivityResult(ConnectivityStatus.Unreachable, null,
                antwort.Ok ? UiText.T("Unlesbare Antwort des Servers.") : antwort.Fehler)
            : new ConnectivityResult(ConnectivityStatus.Ok,
                new BackendIdentity(id.Driver ?? "", id.Company ?? "", id.Role ?? "DRIVER", id.KeyName ?? ""),
                UiText.T("Verbunden"));
    }

    /// <summary>Das Bild zur Ablieferung, vor der Tour selbst gesendet und über die Auftrags-ID zugeordnet.</summary>
    public async Task UploadJobPhotoAsync(string externalId, byte[] jpeg, CancellationToken ct)
    {
        var bild = new ByteArrayContent(jpeg) { Headers = { ContentType = new MediaTypeHeaderValue("image/jpeg") } };
        var antwort = await SendAsync(HttpMethod.Post,
            "api/telemetry/jobs/photo?externalId=" + Uri.EscapeDataString(externalId), bild, ct);
        if (!antwort.Ok)
            _log(UiText.F("Foto der Ablieferung nicht gesendet: {0}", antwort.Fehler));
    }

    /// <summary>
    /// Sets LastJobUpload on every call. On acceptance the settlement, awards and promotion in the
    /// answer are raised; an accepted job whose answer cannot be read stays accepted.
    /// </summary>
    public async Task<UploadResult> UploadJobAsync(CompletedJob job, CancellationToken ct)
    {
        // The route goes out checked and thinned; a bad trace is sent as no route at all.
        var antwort = await SendAsync(HttpMethod.Post, "api/telemetry/jobs",
            JsonContent.Create(job with { Route = JourneyTrace.Prepare(job.Route) }, options: Json), ct);
        var ergebnis = Einordnen(antwort.Status);
        LastJobUpload = new JobUploadDiagnostic(
            antwort.Status is null ? "network" : ergebnis switch
            {
                UploadResult.Accepted => "accepted",
                UploadResult.Rejected => "rejected",
                _ => "server",
            },
            antwort.Status, antwort.Ok ? null : antwort.Fehler);

        if (ergebnis == UploadResult.Rejected)
            _log(UiText.F("Tour {0} → {1} wurde abgelehnt: {2}", job.FromCity, job.ToCity, antwort.Fehler));
        else if (ergebnis == UploadResult.Retry)
            _log(UiText.F("Tour {0} → {1} nicht gesendet ({2}); sie wird später erneut versucht.",
                job.FromCity, job.ToCity, antwort.Fehler));
        else
        {
            _log(UiText.F("Tour {0} → {1} gemeldet.", job.FromCity, job.ToCity));
            var daten = Lesen<JobAntwort>(antwort.Text);
            if (daten?.Abrechnung is { } abrechnung)
                AbrechnungErhalten?.Invoke(abrechnung);
            if (daten?.Awards is { Count: > 0 } awards)
                AwardsEarned?.Invoke(awards);
            if (!string.IsNullOrEmpty(daten?.Promotion))
                PromotionEarned?.Invoke(daten.Promotion);
        }
        return ergebnis;
    }

    /// <summary>Ein Tankvorgang für die <see cref="TankQueue"/>; die Ergebnisse wie beim Tour-Upload.</summary>
    public async Task<UploadResult> UploadRefuelAsync(Tankvorgang vorgang, CancellationToken ct)
    {
        var antwort = await SendAsync(HttpMethod.Post, "api/telemetry/refuels", JsonContent.Create(vorgang, options: Json), ct);
        if (!antwort.Ok)
            _log(UiText.F("Tankvorgang nicht gesendet: {0}", antwort.Fehler));
        return Einordnen(antwort.Status);
    }

    public async Task ReportOffenceAsync(TrafficOffence offence, CancellationToken ct)
    {
        var antwort = await SendAsync(HttpMethod.Post, "api/telemetry/offences",
            JsonContent.Create(new { offence.ExternalId, offence.Offence, offence.Fine }, options: Json), ct);
        if (!antwort.Ok)
            _log(UiText.F("Strafe nicht gemeldet: {0}", antwort.Fehler));
    }

    /// <summary>Raises IncidentFiled when the answer holds a case.</summary>
    public async Task ReportIncidentAsync(TrafficIncident incident, CancellationToken ct)
    {
        var antwort = await SendAsync(HttpMethod.Post, "api/telemetry/incidents", JsonContent.Create(incident, options: Json), ct);
        if (!antwort.Ok)
            _log(UiText.F("Unfall nicht gemeldet: {0}", antwort.Fehler));
        else if (Lesen<VorfallAntwort>(antwort.Text)?.Case is { } fall)
            IncidentFiled?.Invoke(fall);
    }

    /// <summary>
    /// Spielzeit, Spielart und Standort für die Live-Karte. Sie geht alle paar Sekunden hinaus,
    /// daher bleibt ein Fehler ohne Protokollzeile. Raises BrokeDown when the answer holds a
    /// breakdown.
    /// </summary>
    public async Task SyncClockAsync(uint gameMinutes, float timeScale, string truck, GameMode mode, bool parked,
        bool refueling, bool standing, double? x, double? z, float speedKmh, CancellationToken ct, bool onJob,
        string cityStart, string cityTarget, string cargoGeladen, float routeKm, double routeMinuten,
        TelemetrySnapshot snapshot)
    {
        var antwort = await SendAsync(HttpMethod.Post, "api/telemetry/clock", JsonContent.Create(new
        {
            gameMinutes, timeScale, truck, mode = GameModeDetector.ToApi(mode), parked, refueling, standing,
            x, z, speedKmh, onJob, cityStart, cityTarget, cargo = cargoGeladen, routeKm, routeMinutes = routeMinuten,
            game = snapshot.Game, paused = snapshot.Paused, odometerKm = snapshot.TruckOdometerKm,
            fuelLiters = snapshot.FuelLiters,
        }, options: Json), ct);
        if (antwort.Ok && Lesen<UhrAntwort>(antwort.Text)?.Breakdown is { } panne)
            BrokeDown?.Invoke(panne);
    }

    private static UploadResult Einordnen(int? status) => status switch
    {
        >= 200 and < 300 => UploadResult.Accepted,
        // A request timeout or throttling is worth another try, unlike the other client errors.
        408 or 429 => UploadResult.Retry,
        >= 400 and < 500 => UploadResult.Rejected,
        _ => UploadResult.Retry,
    };

    /// <summary>
    /// Sends one request. Network errors and the 20 s timeout give an answer without status and
    /// the exception text; only a cancelled token gets through.
    /// </summary>
    private async Task<Antwort> SendAsync(HttpMethod method, string url, HttpContent? body, CancellationToken ct)
    {
        try
        {
            using var request = new HttpRequestMessage(method, url) { Content = body };
            using var response = await _http.SendAsync(request, ct);
            var text = await response.Content.ReadAsStringAsync(ct);
            var status = (int)response.StatusCode;
            return new Antwort(status, text, response.IsSuccessStatusCode ? "" : await ConvoyApiClient.ReadErrorAsync(response, ct));
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            return new Antwort(null, "", ex.Message);
        }
    }

    private static T? Lesen<T>(string text) where T : class
    {
        try { return JsonSerializer.Deserialize<T>(text, Json); }
        catch (JsonException) { return null; }
    }

    public void Dispose() => _http.Dispose();

    /// <summary>Status null: the server was not reached.</summary>
    private sealed record Antwort(int? Status, string Text, string Fehler)
    {
        public bool Ok => Status is >= 200 and < 300;
    }

    private sealed record IdentityDto(string? Driver, string? Company, string? Role, string? KeyName);
    private sealed record JobAntwort(string? JobId, TourAbrechnung? Abrechnung, List<string>? Awards, string? Promotion);
    private sealed record VorfallAntwort(IncidentNotice? Case);
    private sealed record UhrAntwort(BreakdownNotice? Breakdown);
}
