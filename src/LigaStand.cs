namespace SyvaVex;

/// <summary>Ein Liga-Platz.</summary>
public sealed record LigaFirma(
    int Place,
    string Id,
    string Name,
    string Tag,
    int DistanceKm,
    int Jobs,
    int Drivers,
    IReadOnlyList<LigaAbzeichen> Awards);

/// <summary>Ein Sieger einer früheren Saison.</summary>
public sealed record LigaSieger(
    int Place,
    string Medal,
    string Name,
    string Tag,
    int DistanceKm,
    int Jobs,
    int Drivers);

/// <summary>Eine Saison: Name, Zeitraum und verbleibende Tage.</summary>
public sealed record SaisonInfo(string Name, DateTime StartsAt, DateTime EndsAt, int DaysLeft, bool Started);

/// <summary>Ein Fahrer unter den Siegern einer früheren Saison.</summary>
public sealed record SaisonSieger(int Place, string Medal, string Name, int DistanceKm, int Jobs);

/// <summary>Die laufende Saison und die Fahrer-Sieger der letzten.</summary>
public sealed record SaisonStand(SaisonInfo Current, string? LastName, IReadOnlyList<SaisonSieger> LastWinners);

/// <summary>Aktuelle Saison plus die zuletzt ausgelaufene Saison mit ihren Siegern.</summary>
public sealed record LigaStand(
    SaisonInfo Current,
    IReadOnlyList<LigaFirma> Standings,
    string LastName,
    IReadOnlyList<LigaSieger> LastWinners);
