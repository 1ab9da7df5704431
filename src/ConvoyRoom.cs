using System.Text.Json;
using System.Text.Json.Serialization;

namespace SyvaVex;

/// <summary>
/// A member's live position within an event convoy.
/// </summary>
public sealed record ConvoyRoomLive(
    DateTimeOffset SeenAt,
    string? Truck,
    double? SpeedKmh,
    bool Parked);

/// <summary>
/// One convoy participant: their ready response and signal, plus live position when known.
/// </summary>
public sealed record ConvoyRoomParticipant(
    string UserId,
    string Name,
    DateTimeOffset? ReadyUntil,
    string? Signal,
    DateTimeOffset? SignalAt,
    ConvoyRoomLive? Live);

/// <summary>The current room state for one event convoy, as broadcast to its members.</summary>
public sealed record ConvoyRoomInfo(
    string EventId,
    DateTimeOffset ServerTime,
    int ReadyMinutes,
    int SignalMinutes,
    string MyUserId,
    IReadOnlyList<ConvoyRoomParticipant> Participants);
