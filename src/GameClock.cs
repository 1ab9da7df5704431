/*
 * Immutable snapshot of the in-game time, with month, day, hour, minute and display text;
 * WithTimeOfDay returns a copy set to another time of day.
 */
namespace SyvaVex;

public sealed record GameClock(
    int GameMinutes,
    int Month,
    string MonthName,
    int Day,
    int Hour,
    int Minute,
    string Text,
    DrivingTime? Driving = null)
{
    public static readonly GameClock Unknown = new(0, 0, "", 1, 0, 0, "—");

    public string DateText => DateTime.Now.ToString("dd.MM.yyyy");
    public string TimeText => $"{Hour:00}:{Minute:00}";
    public GameClock WithTimeOfDay(int minutesOfDay)
    {
        // Wraps any minute count, negative included, into 0–1439, e.g. -30 gives 1410, which is
        // 23:30.
        var safe = ((minutesOfDay % 1440) + 1440) % 1440;
        return this with { Hour = safe / 60, Minute = safe % 60 };
    }
}
