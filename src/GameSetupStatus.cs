/*
 * Immutable records describe game plugin setup results and a first-run guide, whose steps derive a
 * localized status label and color key, while the guide state counts finished steps to decide
 * readiness.
 */
namespace SyvaVex;

public sealed record GameInstallation(string Name, bool PluginReady, bool MissingSource = false);

public sealed record GameSetupReport(
    bool Checked,
    bool Busy,
    IReadOnlyList<GameInstallation> Games,
    bool Failed = false)
{
    public static GameSetupReport Initial { get; } = new(false, false, Array.Empty<GameInstallation>(), false);
}

public sealed record StartGuideStep(
    string Number,
    string Title,
    string Detail,
    bool Done,
    bool Attention = false)
{
    public string Status => StartGuideCopy.Text(
        Done ? "Bereit" : Attention ? "Prüfen" : "Noch offen",
        Done ? "Ready" : Attention ? "Check" : "Pending");

    /// <summary>
    /// Done takes precedence over Attention, in the same order as the Status label.
    /// </summary>
    public string Color => Done ? "Good" : Attention ? "Warn" : "TextDim";
}

/// <summary>Knows what is already done and what still needs to be confirmed before the first run.</summary>
public sealed record StartGuideState(
    IReadOnlyList<StartGuideStep> Steps,
    string Title,
    string Detail,
    StartGuideAction Action,
    string ActionLabel)
{
    public int ReadyCount => Steps.Count(s => s.Done);
    /// <summary>
    /// Only the first five steps decide readiness; a sixth step, if present, is reported separately
    /// as DeliveryRecorded.
    /// </summary>
    public bool Ready => Steps.Take(5).All(s => s.Done);
    public bool DeliveryRecorded => Steps.Count > 5 && Steps[5].Done;
}
