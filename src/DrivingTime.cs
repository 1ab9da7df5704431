namespace SyvaVex;

/// <summary>Lenk- und Ruhezeit des Fahrers, wie der Server sie meldet (Minuten).</summary>
public sealed record DrivingTime(
    int DrivingMinutes,
    int DayMinutes,
    int UntilBreak,
    int MaxMinutes,
    int DayMaxMinutes,
    bool Warning,
    bool Over,
    bool DayOver,
    string Text,
    bool Resting,
    int? RestMinutes = null,
    int? RestDriving = null,
    DateTimeOffset? RestStartedAt = null,
    DateTimeOffset? RestEndsAt = null)
{
    /// <summary>Keine Lenkzeit gemeldet: nichts gefahren, nichts überschritten.</summary>
    public static readonly DrivingTime None = new(0, 0, 0, 0, 0, false, false, false, "", false);
}
