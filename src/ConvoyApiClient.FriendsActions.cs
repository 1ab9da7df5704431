/*
 * Sends friend and friend-group actions to the server. Every public method hands its HTTP method,
 * URL and optional JSON body to FreundeAktionAsync. That helper turns every outcome, including
 * exceptions, into a FriendResult, so callers never see a throw from these calls.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;

namespace SyvaVex;

public sealed partial class ConvoyApiClient
{
    /// <summary>Freundes-Gruppe löschen.</summary>
    public Task<FriendResult> DeleteFriendGroupAsync(string groupId, CancellationToken ct = default)
        => FreundeAktionAsync(HttpMethod.Delete, $"api/friends/groups/{groupId}", null, ct);

    /// <summary>Fahrer einer Gruppe zuordnen oder, mit null als groupId, entfernen.</summary>
    public Task<FriendResult> AssignFriendGroupAsync(string userId, string? groupId, CancellationToken ct = default)
        => groupId is null
            ? FreundeAktionAsync(HttpMethod.Delete, $"api/friends/groups/members/{userId}", null, ct)
            : FreundeAktionAsync(HttpMethod.Put, $"api/friends/groups/{groupId}/members/{userId}", null, ct);

    // === Fahrer-Freunde: senden, annehmen, ablehnen, entfernen ===

    /// <summary>Fahrer-Freundschaft anfragen. "Accepted" heisst: der Fahrer hatte schon angefragt und es ist nun beidseitig.</summary>
    public Task<FriendResult> SendFriendRequestAsync(string userId, CancellationToken ct = default)
        => FreundeAktionAsync(HttpMethod.Post, "api/friends/request", new { userId }, ct);

    /// <summary>
    /// Takes the id of the friendship, not the user; the same holds for decline and remove.
    /// </summary>
    public Task<FriendResult> AcceptFriendAsync(string friendshipId, CancellationToken ct = default)
        => FreundeAktionAsync(HttpMethod.Post, $"api/friends/{friendshipId}/accept", null, ct);

    public Task<FriendResult> DeclineFriendAsync(string friendshipId, CancellationToken ct = default)
        => FreundeAktionAsync(HttpMethod.Post, $"api/friends/{friendshipId}/decline", null, ct);

    public Task<FriendResult> RemoveFriendAsync(string friendshipId, CancellationToken ct = default)
        => FreundeAktionAsync(HttpMethod.Delete, $"api/friends/{friendshipId}", null, ct);

    /// <summary>
    /// The request is built by hand so that any HttpMethod (POST, PUT, DELETE) can carry an
    /// optional body. A null body sends no content at all.
    /// </summary>
    private async Task<FriendResult> FreundeAktionAsync(HttpMethod method, string url, object? body, CancellationToken ct)
    {
        try
        {
            using var request = new HttpRequestMessage(method, url);
            if (body is not null) request.Content = JsonContent.Create(body, options: Json);
            using var response = await _http.SendAsync(request, ct);
            // A 401 is handled before the general failure branch so that TokenRejected subscribers
            // learn the login is gone. The caller still gets a failed result with a fixed message.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                TokenRejected?.Invoke();
                return new FriendResult(false, UiText.T("Die Anmeldung ist abgelaufen."), false);
            }
            // For any other non-success status, the error text comes from the shared
            // ReadErrorAsync.
            if (!response.IsSuccessStatusCode)
            {
                var fail = await ReadErrorAsync(response, ct);
                return new FriendResult(false, fail, false);
            }
            // An empty or absent body is allowed. Accepted then defaults to false, so a plain
            // success reads as "request sent" rather than "now mutual".
            var antwort = await ReadBodyOrNullAsync<FriendActionResponse>(response, ct);
            return new FriendResult(true, "", antwort?.Accepted ?? false);
        }
        catch (Exception ex)
        {
            // Catching Exception also catches OperationCanceledException, so a cancelled call
            // comes back as a failed result carrying the exception message.
            return new FriendResult(false, ex.Message, false);
        }
    }

    /// <summary>
    /// Missing fields get defaults: ids become "", the name becomes "?", and a missing CreatedAt
    /// becomes the current local time.
    /// </summary>
    private static FriendRequestInfo ZuAnfrage(FriendRequestDto r)
        => new(r.FriendshipId ?? "", r.UserId ?? "", r.Name ?? "?", r.Tier, r.CreatedAt ?? DateTimeOffset.Now, r.HasAvatar, r.AvatarUpdatedAt);
}
