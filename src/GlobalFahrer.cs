namespace SyvaVex;

/// <summary>
/// Ein Fahrer in der globalen Rangliste (entsprechend Host.GlobalFahrerInfo).
/// <see cref="Npc"/> kennzeichnet KI-Mitfahrer aus dem Seeding.
/// <see cref="IsAdmin"/> markiert einen Website-Administrator,
/// <see cref="SupporterTier"/> die Foerderstufe (0 keine, 1 bis 3).
/// </summary>
public sealed record GlobalFahrer(int Place, string UserId, string Name, bool Npc, string Company,
                                  string CompanyTag, string Accent, string Motto, bool HasAvatar,
                                  DateTime? AvatarUpdatedAt, string Rank, string ShowcaseAward,
                                  string ShowcaseIcon, string ShowcaseName, int Jobs, int DistanceKm,
                                  long Revenue, bool IsAdmin = false, int SupporterTier = 0)
{
    /// <summary>
    /// Derived from SupporterTier on every read, so it has no backing field of its own, and a
    /// with-copy that changes the tier also changes the name. Tier 0, the default for
    /// non-supporters, and any value outside 1 to 3, including negatives, give an empty string
    /// rather than an exception.
    /// </summary>
    public string SupporterName => SupporterTier switch
    {
        1 => "Supporter",
        2 => "Premium Member",
        3 => "Super Member",
        _ => ""
    };
}

/// <summary>Die Fahrer-Rangliste mit der laufenden Saison, falls gemeldet.</summary>
public sealed record GlobalFahrerListe(IReadOnlyList<GlobalFahrer> Fahrer, SaisonInfo? Saison);

/// <summary>
/// Ein Liga-Saison-Abzeichen an einer Firma in der globalen Firmenrangliste
/// (Host.GlobalFirmaInfo.LigaAwards): die Medaille ("🥇"/"🥈"/"🥉"/"🏅")
/// mit dem Saisonnamen.
/// </summary>
public sealed record LigaAbzeichen(string Medal, string SeasonName);

/// <summary>
/// Ein Eintrag in der globalen Firmenrangliste (Host.GlobalFirmaInfo):
/// Platz, Firmenkuerzel, Mitglieder, Jobs samt Distanz und Umsatz,
/// Level mit Fortschritt zum naechsten Level, Liga-Saison-Abzeichen und Fahrart.
/// </summary>
public sealed record GlobalFirma(int Place, string Id, string Name, string Tag, int Members, int Jobs,
                                 int DistanceKm, long Revenue, int Level, string LevelName,
                                 double LevelProgress, string NextLevelName, int? NextLevelKm,
                                 IReadOnlyList<LigaAbzeichen>? Awards = null, string? FahrArt = null);
