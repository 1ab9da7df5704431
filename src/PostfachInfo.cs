using System;
using System.Collections.Generic;

namespace SyvaVex;

/// <summary>
/// Eine Nachricht am Client.
/// </summary>
public sealed record MessageInfo(
    string Id,
    string FromUserId,
    string ToUserId,
    string FromName,
    string ToName,
    bool Mine,
    string Kind, // "CHAT" oder "OFFER"
    string Body,
    string? CompanyId,
    string? CompanyName,
    string? CompanyTag,
    string? OfferStatus,
    DateTimeOffset? DecidedAt,
    DateTimeOffset? ReadAt,
    DateTimeOffset CreatedAt,
    bool CanDecide,
    bool AsSubstitute = true,
    int? Days = null,
    long? Penalty = null)
{
    /// <summary>
    /// Only an exact, case-sensitive "OFFER" counts as an offer. Any other Kind makes OfferKind
    /// empty. A substitute offer without Days shows the bare label and ignores Penalty, and a
    /// Penalty of zero or less adds no penalty clause.
    /// </summary>
    public bool IsOffer => Kind == "OFFER";

    /// <summary>
    /// Draft offers (Ersatzfahrer) carry days + penalty; regular employment offers don't.
    /// The localised label is derived client-side via <see cref="UiText"/>.
    /// </summary>
    public string OfferKind => IsOffer
        ? (AsSubstitute
            ? (Days is { } d
                ? UiText.F("Ersatzfahrer, {0} Tage", d) +
                  (Penalty is { } p && p > 0 ? UiText.F(", {0:N0} € Vertragsstrafe bei Abbruch", p) : "")
                : UiText.T("Ersatzfahrer"))
            : UiText.T("Festanstellung"))
        : "";

    /// <summary>
    /// Matching is exact and case-sensitive, and does not check IsOffer. A null or unknown status
    /// gives an empty label.
    /// </summary>
    public string OfferStatusName => OfferStatus switch
    {
        "PENDING" => UiText.T("offen"),
        "ACCEPTED" => UiText.T("angenommen"),
        "DECLINED" => UiText.T("abgelehnt"),
        "WITHDRAWN" => UiText.T("zurückgezogen"),
        _ => ""
    };
}


/// <summary>
/// Postfach-Eintrag in der Konversationsliste. <see cref="HasAvatar"/>
/// signalisiert ob der Gegenüber ein eigenes Profilbild hat;
/// <see cref="AvatarUpdatedAt"/> ist der Cache-Buster.
/// </summary>
public sealed record ConversationInfo(
    string UserId,
    string Name,
    MessageInfo Last,
    int Unread,
    int PendingOffers,
    bool IsAdmin = false,
    bool HasAvatar = false,
    DateTime? AvatarUpdatedAt = null);

/// <summary>
/// These totals are passed in, not summed from Conversations. Channels may be null.
/// </summary>
public sealed record ConversationList(
    IReadOnlyList<ConversationInfo> Conversations,
    int Unread,
    int PendingOffers,
    int FriendRequests = 0,
    IReadOnlyList<KanalInfo>? Channels = null,
    int ChannelUnread = 0);

/// <summary>Der Firmenkanal in der Konversationsliste, mit seinen ungelesenen Beiträgen.</summary>
public sealed record KanalInfo(string CompanyId, string CompanyName, string? CompanyTag, int Unread);
