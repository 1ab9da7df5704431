/*
 * Support tickets and their messages, with display strings derived from them: localized category
 * and status names, local-time timestamps and a short preview of the newest message.
 */
namespace SyvaVex;

/// <summary>Eine Nachricht im Ticket.</summary>
public sealed record TicketNachricht(string Id, bool FromAdmin, string AuthorName, string Body, DateTimeOffset CreatedAt)
{
    public string When => CreatedAt.ToLocalTime().ToString("dd.MM. HH:mm");
}

/// <summary>Ein Ticket.</summary>
public sealed record TicketInfo(
    string Id, string UserId, string UserName, bool UserIsAdmin,
    string Category, string Subject, string Status,
    DateTimeOffset CreatedAt, DateTimeOffset UpdatedAt, bool Unread,
    IReadOnlyList<TicketNachricht> Messages, bool HasLogs = false, string? BundleId = null)
{
    /// <summary>
    /// Any unknown category code falls back to the "Sonstiges" label.
    /// </summary>
    public string CategoryName => Category switch { "BUG" => UiText.T("Fehler"), "FRAGE" => UiText.T("Frage"), "BESCHWERDE" => UiText.T("Beschwerde"), "KONTO" => UiText.T("Konto"), _ => UiText.T("Sonstiges") };
    /// <summary>
    /// An unknown status is shown as its raw code, not a fallback label.
    /// </summary>
    public string StatusName => Status switch { "OPEN" => UiText.T("Offen"), "ANSWERED" => UiText.T("Beantwortet"), "CLOSED" => UiText.T("Geschlossen"), _ => Status };
    public bool IsClosed => Status == "CLOSED";
    public bool IsSelected => false;
    public string When => UpdatedAt.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
    /// <summary>
    /// Uses the last message. A 120-character body becomes its first 90 characters plus "…", so 91
    /// characters. No messages gives "".
    /// </summary>
    public string Preview => Messages.Count == 0 ? "" : (Messages[^1].Body.Length > 90 ? Messages[^1].Body[..90] + "…" : Messages[^1].Body);
}

/// <summary>Antwort auf eine Ticket-Aktion; Ticket ist der Stand danach, falls geschickt.</summary>
public sealed record TicketAntwort(bool Success, string Message, TicketInfo? Ticket);
