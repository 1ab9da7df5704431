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

/// <summary>Aktuelle Saison plus die zuletzt ausgelaufene Saison mit ihren Siegern.</summary>
public sealed record LigaStand(
    SaisonInfo Current,
    IReadOnlyList<LigaFirma> Standings,
    string LastName,
    IReadOnlyList<LigaSieger> LastWinners);
