namespace SyvaVex;

/// <summary>
/// Ein eingelesener Auftrag mit Strecke, Fracht, Lohn, Frist, Gespann,
/// Fahrer und Status. Reiner Wert; die Anzeigetexte werden daraus
/// abgeleitet.
///
/// <para>Die hinteren Felder haben alle einen Standardwert, damit Aufrufer
/// sie weglassen koennen. <see cref="NumberText"/> nimmt die
/// Frachtpapier-Nummer auf, <see cref="ConvoyId"/> die Kennung eines
/// Verbunds, <see cref="OriginAny"/> kennzeichnet einen Auftrag, dessen
/// Ausgangsort noch offen ist.</para>
///
/// <para><see cref="WindowText"/> und <see cref="WindowState"/> beschreiben
/// das Ladefenster, <see cref="FromCountry"/> und <see cref="ToCountry"/>
/// die Laender, <see cref="CargoClass"/> die Gefahrgut-Klasse.</para>
/// </summary>
public sealed record ContractInfo(
    string Id,
    string Game,
    string FromCity,
    string ToCity,
    string Cargo,
    int WeightKg,
    int DistanceKm,
    long Payout,
    long Penalty,
    int? DeadlineGame,
    string? TruckPlate,
    string? TrailerPlate,
    string Status,
    string? Note,
    string? DriverId,
    string? DriverName,
    bool IsLate,
    string? NumberText = null,
    string? ConvoyId = null,
    bool OriginAny = false,
    // Das Ladefenster: die Uhrzeit als Text und die Phase gegen die
    // aktuelle Spielzeit. <c>""</c> = kein Fenster.
    string WindowText = "",
    string WindowState = "OHNE",
    // Die Laender von Start und Ziel. <c>null</c> = unbestimmt.
    string? FromCountry = null,
    string? ToCountry = null,
    // Die Gefahrgut-Klasse der Ware, sonst <c>"STANDARD"</c>.
    string CargoClass = "STANDARD")
{
    /// <summary>
    /// Gehoert die Fahrt zu einem Verbund? Nur wenn <see cref="ConvoyId"/>
    /// gesetzt ist.
    /// </summary>
    public bool IsConvoy => !string.IsNullOrEmpty(ConvoyId);

    /// <summary>
    /// Ist der Auftrag noch ausgeschrieben?
    /// </summary>
    public bool IsOpen => Status == "OPEN";

    /// <summary>
    /// Die Strecke fuer die Anzeige: ist der Ausgangsort noch offen, steht
    /// nur das Ziel da ("nach Berlin").
    /// </summary>
    public string StreckeText =>
        OriginAny ? UiText.F("nach {0}", ToCity) : $"{FromCity} → {ToCity}";

    /// <summary>
    /// Hat der Auftrag schon eine Frachtpapier-Nummer?
    /// </summary>
    public bool HasNumber => !string.IsNullOrEmpty(NumberText);

    /// <summary>
    /// Laeuft die Fahrt schon - zugewiesen oder angenommen?
    /// </summary>
    public bool IsRunning => Status is "ASSIGNED" or "ACCEPTED";

    /// <summary>
    /// Der Status als Wort fuer die Anzeige. Die Texte laufen ueber
    /// <c>UiText.T</c>, damit sie uebersetzt werden koennen.
    /// </summary>
    public string StatusName => Status switch
    {
        "OPEN" => UiText.T("ausgeschrieben"),
        "ASSIGNED" => UiText.T("zugewiesen"),
        "ACCEPTED" => UiText.T("unterwegs"),
        "DELIVERED" => UiText.T("abgeliefert"),
        "CANCELLED" => UiText.T("zurückgezogen"),
        _ => UiText.T("geplatzt"),
    };

    /// <summary>
    /// Ist fuer den Auftrag schon Zugmaschine oder Anhaenger eingetragen?
    /// </summary>
    public bool HasRig => TruckPlate != null || TrailerPlate != null;

    /// <summary>Die Aufschrift der Pille: Zugkopf + Anhaengergespann, falls beide da sind.</summary>
    public string RigText => (TruckPlate, TrailerPlate) switch
    {
        (null, null) => "",
        _ when TruckPlate != null && TrailerPlate != null => TruckPlate + " + " + TrailerPlate,
        _ => (TruckPlate ?? TrailerPlate!)
    };

    /// <summary>Die Frist, wie den Fahrern gezeigt wird (<see cref="Frist"/>).</summary>
    public string RemainingText(int gameNow) => Frist.InWorten(DeadlineGame, gameNow);

    /// <summary>
    /// Hat die Fracht ein Ladefenster (<see cref="WindowText"/> nicht leer)?
    /// </summary>
    public bool HasWindow => !string.IsNullOrEmpty(WindowText);

    /// <summary>
    /// Die Zeile des Fensters fuer die Karte; leer, wenn es keins gibt.
    /// </summary>
    public string WindowLabel =>
        HasWindow ? UiText.F("Rampe {0}", WindowText) : "";

    /// <summary>
    /// Der Hinweis je Phase des Fensters: noch zu, offen oder verpasst.
    /// </summary>
    public string WindowHint => WindowState switch
    {
        "FRUEH" => UiText.T("Noch zu, der Empfaenger nimmt spaeter an."),
        "OFFEN" => UiText.T("Die Rampe ist offen - jetzt bringt es die Praemie."),
        "SPAET" => UiText.T("Fenster verpasst."),
        _ => "",
    };

    /// <summary>Farbe der Fenster-Chipzeile: FRUEH warten, OFFEN bringt es, SPAET verbummelt.</summary>
    public string WindowKey => WindowState switch
    {
        "OFFEN" => "Good",
        "FRUEH" => "Cool",
        "SPAET" => "Bad",
        _ => "TextDim",
    };
}
