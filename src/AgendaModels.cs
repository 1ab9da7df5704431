/*
 * Declares two enumerations, one of announcement categories and one of agenda entry kinds, both
 * numbered from zero.
 */
namespace SyvaVex;

public enum AnnouncementKind
{
    JobStarted, Delivery, DrivingBreaks, Thirst, Hunger, Fatigue, Breakdown,
    ReturnFreight, DailyTasks, WeeklyGoals, Awards, Promotion, ConvoyReminder,
    ShiftReport, WeeklyReview, Events, CompanyRole, CompanyMessages, TeamMessages,
    Court, Maintenance, Account, CrashRecovery
}

public enum AgendaKind { Convoy, Personal, Absence, Action }
