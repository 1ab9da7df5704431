namespace SyvaVex;

/// <summary>
/// Ein Fahrer-Saisonrang. <see cref="Place"/> ist null, wenn noch kein gewerteter
/// Lauf vorliegt.
/// </summary>
public sealed record SeasonStanding(
    string Name, bool Started, int DaysLeft, int? Place, int DistanceKm, int Jobs)
{
    public string Text => Started
        ? (Place is int place
            ? UiText.F("Platz {0} · {1:N0} km", place, DistanceKm)
            : UiText.T("noch keine Tour"))
        : UiText.T("Saison beginnt bald");

    /// <summary>
    /// Only exactly 1 day gets the singular text; 0 or negative values still print "noch N Tage".
    /// </summary>
    public string RestText => DaysLeft == 1
        ? UiText.T("letzter Tag")
        : UiText.F("noch {0} Tage", DaysLeft);
}
