/*
 * Holds a driver's profile as an immutable record. Parameters from Substitute onward have
 * defaults, so callers may leave them out. Leer fills in empty texts, no dates and no avatar, plus
 * banner "haupt" and the standard accent from AppearanceDesign.
 */
namespace SyvaVex;

/// <summary>
/// The timestamps are nullable. Leer leaves CreatedAt and AvatarUpdatedAt null and sets HasAvatar
/// false.
/// </summary>
public sealed record DriverProfile(
    string UserId,
    string DisplayName,
    string Username,
    DateTime? CreatedAt,
    string Banner,
    string Accent,
    string Motto,
    string About,
    string Country,
    string FavoriteTruck,
    string Twitch,
    string Discord,
    string Youtube,
    bool HasAvatar,
    DateTime? AvatarUpdatedAt,
    bool Substitute = false,
    string ShowcaseAward = "",
    string ShowcaseIcon = "",
    string ShowcaseName = "",
    bool HasBannerImage = false,
    DateTime? BannerUpdatedAt = null,
    AppearanceDesign? Appearance = null,
    bool HasBackdrop = false,
    DateTime? BackdropUpdatedAt = null)
{
    /// <summary>Platzhalter, solange noch kein Profil geladen ist.</summary>
    public static DriverProfile Leer(string userId, string name) => new(
        userId, name, "", null, "haupt", AppearanceDesign.StandardAkzent,
        "", "", "", "", "", "", "", false, null);
}
