/*
 * Immutable records nest into one snapshot: CompanyGoals holds a time zone name, the current
 * CompanyWeekGoal and a list of earlier weeks, each carrying per-user CompanyContribution entries.
 */
namespace SyvaVex;

// Firmenziel: Wochenfortschritt der Mitglieder.
public sealed record CompanyContribution(string UserId, string Name, int Trips, long Km);

public sealed record CompanyWeekGoal(
    string Week, DateTimeOffset StartsAt, DateTimeOffset EndsAt,
    int Target, int MembersAtStart, DateTimeOffset? CompletedAt,
    int Trips, long Km, IReadOnlyList<CompanyContribution> Contributors);

public sealed record CompanyGoals(
    string TimeZone, CompanyWeekGoal Current, IReadOnlyList<CompanyWeekGoal> History);
