/*
 * An immutable appointment record whose Day and StartsAt may each be null.
 */
namespace SyvaVex;

public sealed record PersonalAppointment
    (string Id, string Title, string Note, DateOnly? Day, DateTimeOffset? StartsAt);
