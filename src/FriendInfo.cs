/*
 * Immutable snapshot of one friend or company member, covering identity, company, presence, truck,
 * job and speed, with optional avatar and role.
 */
using System;
namespace SyvaVex;

// One friend / company member.
public sealed record FriendInfo(
    string FriendshipId,       // "" for team members
    string UserId,
    string Name,
    int Tier,
    string CompanyName,
    string CompanyTag,
    bool Online,
    DateTimeOffset? LastSeenAt,
    bool Driving,
    string Truck,
    bool OnJob,
    string JobFrom,
    string JobTo,
    string Cargo,
    double? SpeedKmh,
    bool HasAvatar = false,
    DateTime? AvatarUpdatedAt = null,
    string? Role = null)
{
    /// <summary>
    /// Null counts the same as empty, so either marks a member rather than a friend.
    /// </summary>
    public bool IsMember => string.IsNullOrEmpty(FriendshipId);
}
