using System;
using System.Net.Http;
using System.Text.Json;
using System.Web;

namespace SyvaVex;

/// <summary>
/// Einladung — Code, Rolle, Nutzungen und Ablauf.
/// </summary>
public sealed partial record InviteInfo(string Id, string Code, string Role,
    int MaxUses, int Uses, DateTimeOffset? ExpiresAt, DateTimeOffset? RevokedAt)
{
    public bool Revoked => RevokedAt.HasValue;
    public bool Expired => ExpiresAt.HasValue && ExpiresAt.Value < DateTimeOffset.Now;
    /// <summary>
    /// Zero or negative MaxUses means unlimited; with MaxUses 5, the link counts as exhausted once
    /// Uses reaches 5.
    /// </summary>
    public bool Exhausted => MaxUses > 0 && Uses >= MaxUses;
    /// <summary>Ein Link, der gerade noch funktioniert.</summary>
    public bool Usable => !Revoked && !Expired && !Exhausted;
}
