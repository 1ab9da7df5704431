/*
 * Describes a time-limited money bonus on certain cargo and builds its display texts: the bonus
 * percentage, which cargo it covers, and the time left until it ends.
 */
namespace SyvaVex;

/// <summary>
/// Welt-Event: zeitlich begrenzter Geldbonus auf bestimmte Frachten.
/// </summary>
public sealed record WeltEvent(
    string Id,
    string Title,
    string Description,
    string CargoMatch,
    double Multiplier,
    DateTime StartsAt,
    DateTime EndsAt,
    // Komma-Liste der Frachten. Leer = jede Fracht.
    string CargoNames = "")
{
    /// <summary>
    /// Multiplier is a factor, so 1.25 becomes "+25 %".
    /// </summary>
    public string BonusText => $"+{Math.Round((Multiplier - 1) * 100)} %";

    /// <summary>
    /// CargoNames takes precedence; when it is blank, CargoMatch is used, and if both are blank the
    /// bonus covers every cargo.
    /// </summary>
    public string FrachtText => string.IsNullOrWhiteSpace(CargoNames)
        ? (string.IsNullOrWhiteSpace(CargoMatch) ? UiText.T("auf jede Fracht") : UiText.F("auf {0}", CargoMatch))
        : CargoNames == "jede Fracht" || CargoNames == UiText.T("jede Fracht")
            ? UiText.T("auf jede Fracht")
            : UiText.F("Frachten: {0}", CargoNames);

    public string RestText
    {
        get
        {
            // EndsAt is converted to local time so it compares with the local DateTime.Now.
            var rest = EndsAt.ToLocalTime() - DateTime.Now;
            if (rest <= TimeSpan.Zero)
            {
                return UiText.T("läuft aus");
            }
            if (rest.TotalHours < 1)
            {
                // Under an hour shows at least one minute, so 30 seconds left reads "noch 1 Min.".
                return UiText.F("noch {0} Min.", Math.Max(1, (int)rest.TotalMinutes));
            }
            // Days round up, so 1.2 days left shows 2 days.
            return rest.TotalDays < 1
                ? UiText.F("noch {0} Std.", (int)rest.TotalHours)
                : UiText.F("noch {0} Tage", (int)Math.Ceiling(rest.TotalDays));
        }
    }
}
