namespace SyvaVex;

/// <summary>Stand des Zwei-Faktor-Schutzes.</summary>
public sealed record ZweiFaktorStand(bool Enabled, DateTimeOffset? EnabledAt, int RecoveryLeft);

/// <summary>Beginn der Zwei-Faktor-Einrichtung: Geheimnis und Otpauth-Adresse.</summary>
public sealed record ZweiFaktorStart(string Secret, string Otpauth);

/// <summary>Ein Twitch-Kanal.</summary>
public sealed record TwitchKanal(string Login, string Name, bool Live, int Viewers, int Followers, string Title,
    string Game);

/// <summary>Ergebnis der Twitch-Abfrage; Hint erklärt einen fehlenden Kanal.</summary>
public sealed record TwitchAntwort(bool Configured, TwitchKanal? Channel, string? Hint);
