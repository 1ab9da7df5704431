namespace SyvaVex;

/// <summary>Eine Spedition im Verzeichnis, mit ihren offenen Stellen.</summary>
public sealed record DirectoryEntry(int Rank, string Id, string Name, string Tag, string HomeCity, string Purpose,
    int Members, int Jobs, int DistanceKm, long Revenue, bool IsMember, bool HasApplied, string Kind,
    string OwnerName, string LevelName, bool? CanApply, string OwnerId, bool Hiring, string Spielstil,
    IReadOnlyList<JobPosting>? Postings = null);

/// <summary>Eine offene Stelle im Verzeichnis, mit ihren Anforderungen.</summary>
public sealed record JobPosting(string Id, string Position, string? Detail, int MinGames, int MinKm,
    bool RequireVerified, string? Note, int Applicants);

/// <summary>Ein Ersatzfahrer im Verzeichnis.</summary>
public sealed record SubstituteDriver(string UserId, string Name, string Discord, string Twitch, string Country,
    int DistanceKm, int Jobs, IReadOnlyList<string> Companies, bool IsMe, bool HasAvatar, DateTime? AvatarUpdatedAt);

/// <summary>
/// Das Verzeichnis samt Ersatzfahrern; ab HasOwnApplication die eigene laufende Bewerbung
/// (Jobs und die Prüfschwellen -1 = unbekannt).
/// </summary>
public sealed record DirectoryResult(IReadOnlyList<DirectoryEntry> Companies, IReadOnlyList<SubstituteDriver> Substitutes,
    bool HasOwnApplication = false, string? CompanyId = null, bool CompanyDone = false, bool DriverRead = false,
    string? Note = null, bool NoteRead = false, bool NoteReplyRead = false, string? PostingId = null,
    string? FirstName = null, string? CompanyName = null, int Jobs = -1, int VerificationMinJobs = -1,
    int VerificationMinKm = -1);
