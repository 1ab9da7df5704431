namespace SyvaVex;

/// <summary>
/// Eine Durchsage: <see cref="Ansage"/> ist der Satz (Text + Sender), der gesprochen wird.
/// </summary>
public sealed record Durchsage(string Id, string Titel, string Text, string Von,
    DateTimeOffset Wann)
{
    /// <summary>
    /// Converted to this machine's time zone and shown without a year; the ':' follows the current
    /// culture's time separator.
    /// </summary>
    public string WannText => Wann.ToLocalTime().ToString("dd.MM. HH:mm");

    /// <summary>Sprechtext: "Durchsage von <i>Name</i>. <i>Text</i>" — ohne Absender nur der Text.</summary>
    public string Ansage => string.IsNullOrWhiteSpace(Von)
        ? Text
        : UiText.F("Durchsage von {0}. {1}", Von, Text);
}
