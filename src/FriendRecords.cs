using System;
using System.Collections.Generic;

namespace SyvaVex;

// One friend request.
public sealed record FriendRequestInfo(string FriendshipId, string UserId, string Name,
    int Tier, DateTimeOffset CreatedAt,
    bool HasAvatar = false, DateTime? AvatarUpdatedAt = null);

// A custom group and the saved people in it.
public sealed record FriendGroupInfo(string Id, string Name, IReadOnlyList<string> PersonIds);
