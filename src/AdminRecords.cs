namespace SyvaVex;

/// <summary>Kennzahlen der Admin-Übersicht mit dem Verlauf je Tag.</summary>
public sealed record AdminUeberblick(int Players, int Banned, int Companies, int Jobs, int JobsToday,
    int TicketsOpen, int TicketsTotal, int Online, IReadOnlyList<TagWert> Days);

/// <summary>Ein Tag der Admin-Übersicht: Anmeldungen und Touren.</summary>
public sealed record TagWert(string Day, int Registrations, int Jobs);

/// <summary>Ein gerade aktiver Fahrer in der Admin-Liveliste.</summary>
public sealed record AdminLiveFahrer(string UserId, string Name, string Username, string Company, string? Truck,
    bool Parked, bool OnJob, string? From, string? To, string? Cargo, double SpeedKmh, double RouteKm,
    DateTimeOffset SeenAt);

/// <summary>Die Server-Schalter: Neuanmeldung, Gründung und Wartung.</summary>
public sealed record ServerSchalter(bool RegistrationOpen, bool FoundingOpen, bool Maintenance,
    string MaintenanceText, string MaintenanceAt);

/// <summary>Ein Spieler in der Admin-Liste, mit seinen Firmen und Sperren.</summary>
public sealed record AdminSpieler(string Id, string Username, string DisplayName, string Email,
    DateTimeOffset? CreatedAt, bool IsAdmin, DateTimeOffset? BannedAt, string? BanReason, int Jobs,
    IReadOnlyList<Membership> Companies, bool IsModerator, DateTimeOffset? SuspendedUntil,
    string? SuspendReason, DateTimeOffset? BannedUntil);

/// <summary>Eine Firma in der Admin-Liste.</summary>
public sealed record AdminFirma(string Id, string Name, string? Tag, string? HomeCity, DateTimeOffset? CreatedAt,
    int Members, int Humans, int Jobs, long Balance, string? OwnerName, string? OwnerId, bool Npc);
