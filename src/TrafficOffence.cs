/*
 * Holds one traffic offence from a job, keyed by the job's external id, and turns the game's
 * offence code into a display label through UiText.T.
 */
namespace SyvaVex;

/// <summary>
/// Ein Knöllchen des Spiels.
///
/// Keine Spielernamen. <c>Fine</c> ist das Strafgeld.
/// </summary>
public sealed record TrafficOffence
{
    /// <summary>Der Job (trimmed_job.id).</summary>
    public required string ExternalId { get; init; }

    /// <summary>red_signal, speeding_camera, illegal_trailer …</summary>
    public required string Offence { get; init; }

    public long Fine { get; init; }

    /// <summary>
    /// The label is computed from Offence on every read and is never stored.
    /// </summary>
    public string Label => Describe(Offence);

    /// <summary>
    /// Each known code maps to a text passed through UiText.T. An empty code gets a generic offence
    /// label. Any other code is returned as it stands, without going through UiText.T.
    /// </summary>
    public static string Describe(string offence) => offence switch
    {
        "red_signal" => UiText.T("Über Rot gefahren"),
        "speeding" => UiText.T("Zu schnell gefahren"),
        "speeding_camera" => UiText.T("Geblitzt"),
        "wrong_way" => UiText.T("Falsche Fahrtrichtung"),
        "no_lights" => UiText.T("Ohne Licht gefahren"),
        "illegal_trailer" => UiText.T("Unerlaubter Auflieger"),
        "illegal_border_crossing" => UiText.T("Grenze nicht ordnungsgemäß passiert"),
        "avoid_inspection" => UiText.T("Kontrolle umfahren"),
        "avoid_weighing" => UiText.T("Waage umfahren"),
        "avoid_sleeping" => UiText.T("Lenkzeit überschritten"),
        "hard_shoulder_violation" => UiText.T(""),
        "damaged_vehicle_usage" => UiText.T("Mit beschädigtem Fahrzeug gefahren"),
        "crash" => UiText.T("Unfall"),
        "" => UiText.T("Verkehrsverstoß"),
        _ => offence,
    };
}
