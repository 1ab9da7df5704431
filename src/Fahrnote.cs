namespace SyvaVex;

/// <summary>
/// Die Bewertung der Fahrt: eine Note von 0 bis 100 plus ein Urteil.
///
/// <para>
/// Bewertet wird, wie viel von der Fahrt schneller als 90 km/h ging, wie oft
/// hart gebremst wurde und wie viel Schaden hinzukam.
/// </para>
/// </summary>
public sealed record Fahrnote
{
    /// <summary>Sekunden, in denen gefahren wurde.</summary>
    public double FahrSekunden { get; init; }

    /// <summary>Davon Sekunden schneller als 90 km/h.</summary>
    public double SchnellSekunden { get; init; }

    /// <summary>Harte Bremsungen.</summary>
    public int HarteBremsungen { get; init; }

    /// <summary>Schadenspunkte, die während der Fahrt hinzukamen.</summary>
    public double SchadenPunkte { get; init; }

    /// <summary>Die höchste gefahrene Geschwindigkeit.</summary>
    public double TopSpeedKmh { get; init; }

    /// <summary>Der Anteil der Fahrt, der schneller als 90 km/h ging.</summary>
    public double SchnellAnteil => FahrSekunden > 0 ? SchnellSekunden / FahrSekunden : 0;

    /// <summary>Bremsungen je Stunde gefahrener Zeit.</summary>
    public double BremsungenJeStunde => FahrSekunden > 0
        ? HarteBremsungen / (FahrSekunden / 3600.0)
        : 0;

    /// <summary>Die Note, 0 ist die schlechteste.</summary>
    public int Note
    {
        get
        {
            if (FahrSekunden < 60)
            {
                return 0;
            }

            // Jede Kennzahl zieht je nach Maß ab: je Anteil, je Stunde, je Schadenspunkt.
            double note = 100
                - SchnellAnteil * 60
                - Math.Min(25, BremsungenJeStunde * 2.5)
                - Math.Min(30, SchadenPunkte * 3);

            return (int)Math.Round(Math.Clamp(note, 0, 100));
        }
    }

    /// <summary>Die Note in Worten, ein lobendes oder ein tadelndes.</summary>
    public string Urteil => Note switch
    {
        >= 90 => UiText.T("ruhig gefahren"),
        >= 75 => UiText.T("sauber gefahren"),
        >= 55 => UiText.T("zügig gefahren"),
        >= 35 => UiText.T("hektisch gefahren"),
        _ when Zaehlt => UiText.T("riskant gefahren"),

        // Unter 60 Sekunden Fahrt: zu kurz für ein Urteil.
        _ => UiText.T("zu kurz für eine Bewertung"),
    };

    /// <summary>Die Fahrt hatte genug Zeit für ein Urteil.</summary>
    public bool Zaehlt => FahrSekunden >= 60;
}
