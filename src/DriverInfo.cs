/*
 * Immutable records describing a driver account, its company memberships and a backend maintenance
 * window; AccountInfo joins one DriverInfo to its membership list.
 */
using System;
using System.Collections.Generic;

namespace SyvaVex;

/// <summary>
/// Omitted optional values give a non-admin, non-moderator driver with verified email and supporter
/// tier 0.
/// </summary>
public sealed record DriverInfo(
    string Id, string DisplayName, string Username, string Email,
    bool IsAdmin = false, int SupporterTier = 0, string SupporterName = "",
    bool IsModerator = false, bool EmailVerified = true);

public sealed record MembershipInfo(string CompanyId, string CompanyName, string Tag, string Role);

public sealed record AccountInfo(DriverInfo Driver, IReadOnlyList<MembershipInfo> Memberships);

/// <summary>API-Wartungsfenster (Maintenance-Mode aus dem Backend).</summary>
public sealed record WartungInfo(DateTimeOffset? Ab, string Text, bool Active);
