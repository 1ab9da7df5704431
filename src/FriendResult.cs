namespace SyvaVex;

/// <summary>
/// Ergebnis von einem verbund Hinzufuegen oder entfernen
/// </summary>
public sealed record FriendResult(bool Success, string? Message, bool Accepted = false);
