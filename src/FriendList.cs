namespace SyvaVex;

/// <summary>
/// Eine Freundesliste, also alles nicht vom Spieler abhaengige.
/// </summary>
/// <param name="CompanyName">Kann <c>null</c> sein</param>
/// <param name="CompanyTag">Kann <c>null</c> sein</param>
public sealed record FriendList(
	IReadOnlyList<FriendInfo> Friends,
	IReadOnlyList<FriendRequestInfo> RequestsIn,
	IReadOnlyList<FriendRequestInfo> RequestsOut,
	IReadOnlyList<FriendInfo> Members,
	IReadOnlyList<FriendGroupInfo> Groups,
	string? CompanyName = null,
	string? CompanyTag = null,
	IReadOnlyList<FriendInfo>? Blocked = null
);
