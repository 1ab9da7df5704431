/*
 * Holds one member's profile, statistics, wage contract and status dates, and derives display
 * texts from them through UiText. Each text property returns an empty string when its condition
 * does not hold.
 */
namespace SyvaVex;

/// <summary>
/// As a positional record, instances compare by value, and changes are made with `with` copies.
/// </summary>
public sealed record MemberInfo(
    string UserId,
    string DisplayName,
    string Role,
    int Jobs,
    int DistanceKm,
    long Revenue,
    string RankName = "",
    RankInfo? Rank = null,
    MemberLive? Live = null,
    string Motto = "",
    string Accent = AppearanceDesign.StandardAkzent,
    bool HasAvatar = false,
    DateTime? AvatarUpdatedAt = null,
    bool Substitute = false,
    DateTime? SubstituteUntil = null,
    bool IsAdmin = false,
    int SupporterTier = 0,
    string? WageMode = null,
    double WageValue = 0,
    int WageMonthly = 0,
    DateTime? ProbationUntil = null,
    DateTime? AbsentUntil = null,
    CompanyRankInfo? CompanyRank = null)
{
    /// <summary>
    /// Only checks that a date exists, so a past end date is still shown, unlike the probation
    /// text.
    /// </summary>
    public string AbwesendText => AbsentUntil is { } a
        ? UiText.F("Im Urlaub bis {0:dd.MM.yyyy}", a.ToLocalTime())
        : "";

    /// <summary>Wahr, solange die Probezeit (80 % Lohn) noch laeuft.</summary>
    public bool InProbezeit => ProbationUntil is { } x && x > DateTime.UtcNow;
    /// <summary>
    /// Reads InProbezeit first, so the null-forgiving access to ProbationUntil never sees null.
    /// </summary>
    public string ProbezeitText => InProbezeit
        ? UiText.F("Probezeit bis {0:dd.MM.yyyy} · 80 % Lohn", ProbationUntil!.Value.ToLocalTime())
        : "";

    /// <summary>Eigener Vertrag oder Festgehalt; "" fuer den Betriebslohn.</summary>
    public string VertragText => WageMode switch
    {
        "PERCENT" => UiText.F("Eigener Vertrag: {0:0.#} % vom Verdienst", WageValue),
        "PER_KM"  => UiText.F("Eigener Vertrag: {0:0.#} € je km", WageValue),
        "FIXED"   => UiText.F("Festgehalt: {0:N0} € je Spielmonat", WageMonthly),
        _ => "",
    };
    /// <summary>
    /// Any WageMode other than the three known values counts as no contract, whatever WageValue or
    /// WageMonthly hold.
    /// </summary>
    public bool HatVertrag => !string.IsNullOrEmpty(VertragText);

    public bool IsLive => Live is not null;

    /// <summary>
    /// Tiers outside 1 to 3, including the default 0, give an empty name.
    /// </summary>
    public string SupporterName => SupporterTier switch { 1 => "Supporter", 2 => "Premium Member", 3 => "Super Member", _ => "" };

    /// <summary>
    /// The Substitute flag decides. SubstituteUntil is ignored while the flag is false, and without
    /// an end date a plain label is shown.
    /// </summary>
    public string SubstituteText => Substitute
        ? SubstituteUntil is { } u
            ? UiText.F("Ersatzfahrer bis {0:dd.MM.yyyy}", u.ToLocalTime())
            : UiText.T("Ersatzfahrer")
        : "";
}
