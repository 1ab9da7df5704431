namespace SyvaVex;

/// <summary>Antwort des Administrationsgerüsts (Mahnung / Mahnungen erlassen).</summary>
public sealed record AdminAntwort(bool Success, string Message = "", int Count = 0, long Sum = 0, int ArchivedCount = 0, long? Balance = null)
{
    /// <summary>Sachliche Kurzmeldung für die Ergebnisanzeige.</summary>
    public string ForderungenText(string name)
        => !Success ? Message
            : Count <= 0 && ArchivedCount <= 0 ? UiText.F("{0}: Keine offenen Forderungen vorhanden.", name)
            : Count <= 0 ? UiText.F("{0}: Keine offene Zahlung. {1} alte Mahnungen abgeschlossen.", name, ArchivedCount)
            : UiText.F("{0}: {1} Forderungen über {2:N0} € erlassen.", name, Count, Sum);
}
