namespace SyvaVex;

/// <summary>Ruhezustand des Trucks: ob er steht, und wo (<c>Reason</c>).
/// <c>Label</c> und <c>Hint</c> liefern die Anzeigetexte dazu.</summary>
public sealed record RestState(bool Resting, string Reason)
{
    /// <summary>Zustand, solange noch keine Telemetrie vorliegt.</summary>
    public static readonly RestState Unknown = new(false, "offline");

    /// <summary>
    /// Reason is matched exactly and case-sensitively; any other value, null included, falls to
    /// "Nicht unterwegs".
    /// </summary>
    public string Label => Reason switch
    {
        "tankstelle" => UiText.T("An der Zapfsäule"),
        "rasthof" => UiText.T("Am Rasthof"),
        "abgestellt" => UiText.T("LKW abgestellt"),
        "strasse" => UiText.T("Am Straßenrand"),
        "unterwegs" => UiText.T("Du fährst gerade"),
        "offline" => UiText.T("Keine Meldung aus dem Spiel"),
        _ => UiText.T("Nicht unterwegs"),
    };

    /// <summary>
    /// Resting is checked before Reason, so a resting truck always gets the rest hint; Unknown is
    /// not resting and gets the "offline" guidance.
    /// </summary>
    public string Hint => Resting
        ? UiText.T("Du stehst an der Rast. Greif zu.")
        : Reason switch
        {
            "offline" => UiText.T("Die Raststätte ist im Spiel. Starte ETS2, fahr an eine Tankstelle oder einen Rasthof und stell den Motor ab."),
            "strasse" => UiText.T("Hier kennt ConvoyCore noch keine Tankstelle. Stehst du doch an einer oder an einem Rasthof, sag es mit dem Knopf unten (oder tank einmal kurz), dann merkt sich ConvoyCore den Ort für alle. Sonst fahr an eine Tankstelle oder einen Rasthof und stell den Motor ab."),
            _ => UiText.T("Halte an einer Tankstelle oder einem Rasthof und stell den Motor ab, dann verkauft dir hier jemand was."),
        };
}
