namespace SyvaVex;

// ein abgeschlossener Auftrag für den Reisebericht
public sealed record StoryTrip(string Id, string FromCity, string ToCity,
    DateTimeOffset FinishedAt, int DistanceKm, string? Game);
