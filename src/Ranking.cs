namespace SyvaVex;

/// <summary>
/// Berufsrang — Stufe, gefahrene km und Fortschritt bis zum nächsten Rang.
/// </summary>
public sealed record DriverRank(
    string Id, string Name, int Level, int Km,
    string? NextName, int NextKm, int ToNext, double Progress)
{
    /// <summary>
    /// Starting rank with 0 km driven, so all 2500 km to the next rank remain and progress is 0.
    /// </summary>
    public static readonly DriverRank None = new("anwaerter", UiText.T("Anwärter"), 1, 0, UiText.T("Fahrer"), 2500, 2500, 0);

    public bool HasNext => NextName is not null;
    /// <summary>
    /// A null NextName marks the top rank, so ToNext is shown only when a next rank exists.
    /// </summary>
    public string NextText => HasNext ? UiText.F("noch {0:N0} km bis {1}", ToNext, NextName) : UiText.T("höchster Rang erreicht");
    public string KmText => $"{Km:N0} km";
    /// <summary>
    /// Scales progress to a 200-unit bar with no clamping, so a progress of 0.25 gives 50.
    /// </summary>
    public double BarWidth => 200 * Progress;

    public override string ToString() => Name;
}

/// <summary>
/// Auszeichnung — Art, Name und Hinweis.
/// </summary>
public sealed record AwardInfo(string Kind, string Name, string Hint, string Icon = "");

/// <summary>Strafe — ein Verstoß mit Bußgeld.</summary>
public sealed record OffenceInfo(string Label, long Fine, DateTimeOffset CreatedAt)
{
    public string Text => $"{Label} · {Fine:N0} €";
}

/// <summary>Monat — Auftragszahl, km, Erlös.</summary>
public sealed record MonthStat(int Month, string Name, int Jobs, int DistanceKm, long Revenue);

/// <summary>Strecke — Start, Ziel, Auftragszahl, km, Erlös.</summary>
public sealed record RouteStat(string From, string To, int Jobs, int DistanceKm, long Revenue);
