/*
 * Chooses the intro video: the seasonal trailer only while the campaign window is active and its
 * file exists, otherwise the standard startup video.
 */
namespace SyvaVex;

public static class HalloweenCampaign
{
    public static readonly DateTimeOffset StartsAt = new(2026, 10, 11, 0, 0, 0, TimeSpan.FromHours(2));
    public static readonly DateTimeOffset EndsAt = new(2026, 11, 2, 0, 0, 0, TimeSpan.FromHours(1));

    /// <summary>
    /// The window is half-open, so StartsAt counts as active and EndsAt does not; DateTimeOffset
    /// compares instants, so the two offsets are honoured.
    /// </summary>
    public static bool IsActive(DateTimeOffset now) => now >= StartsAt && now < EndsAt;

    public static string TrailerPath(string baseDirectory, DateTimeOffset now)
    {
        var directory = Path.Combine(baseDirectory, "Assets", "Intro");
        var halloween = Path.Combine(directory, "convoycore-halloween-2026.mp4");
        return IsActive(now) && File.Exists(halloween) ? halloween : Path.Combine(directory, "convoycore-startup.mp4");
    }
}
