namespace SyvaVex;

/// <summary>Ergebnis eines Login-Versuchs.</summary>
public sealed record LoginResult(
    bool Success,
    string Message,
    string DisplayName,
    IReadOnlyList<Membership> Companies,
    string? AccessToken = null,
    string? AccessTokenId = null,
    string? UserId = null,
    bool IsAdmin = false,
    int SupporterTier = 0,
    string SupporterName = "",
    bool IsModerator = false,
    bool EmailVerified = true,
    bool TotpRequired = false,
    string? SteamId = null,
    bool SteamNotLinked = false,
    bool SteamPending = false);
