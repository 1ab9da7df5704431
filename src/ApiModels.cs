/*
 * Immutable records for tenders, their bids and job postings, each adding computed properties that
 * turn raw fields into display text. User-facing labels go through UiText.T, or UiText.F when a
 * count is inserted.
 */
namespace SyvaVex;

public sealed record Ausschreibung(
    string Id, string CompanyId, string CompanyName,
    string FromCity, string ToCity, string Cargo, int WeightKg, int DistanceKm,
    string Note, string Status, int Bids, long? MyBid, bool IsMine,
    string WinnerName, long? AwardAmount, IReadOnlyList<Gebot> Gebote)
{
    public string Route => FromCity + " → " + ToCity;
    /// <summary>
    /// Weight is shown in tonnes with at most one decimal: 12500 kg gives "12.5 t" and 12000 kg
    /// gives "12 t".
    /// </summary>
    public string Eckdaten => $"{Cargo} · {DistanceKm} km · {WeightKg / 1000.0:0.#} t";
    public bool HasNote => !string.IsNullOrWhiteSpace(Note);
    public bool IsOpen => Status == "OPEN";
    /// <summary>
    /// Bidding needs an open status and another company's tender.
    /// </summary>
    public bool CanBid => IsOpen && !IsMine;

    public string GeboteText => Bids switch
    {
        0 => UiText.T("noch kein Gebot"),
        1 => UiText.T("1 Gebot"),
        _ => UiText.F("{0} Gebote", Bids)
    };

    /// <summary>
    /// Any status other than OPEN, AWARDED or DONE falls through to the withdrawn label.
    /// </summary>
    public string StatusName => Status switch
    {
        "OPEN" => UiText.T("offen"),
        "AWARDED" => UiText.T("vergeben"),
        "DONE" => UiText.T("abgeliefert"),
        _ => UiText.T("zurückgezogen")
    };
}

public sealed record Gebot(string Id, string CompanyId, string CompanyName, long Amount, string Note)
{
    public string Betrag => $"{Amount:N0} €";
}

public sealed record Stellenanzeige(
    string Id, string CompanyId, string Title, string Text, int Slots, bool Open,
    string CompanyName, string CompanyTag, string HomeCity, string Pay, bool HasApplied)
{
    public bool HasText => !string.IsNullOrWhiteSpace(Text);
    public string SlotsText => Slots == 1 ? UiText.T("1 Platz") : UiText.F("{0} Plätze", Slots);

    /// <summary>
    /// Blank parts are dropped with their separator, so an empty HomeCity gives "Name · Pay · 2
    /// Plätze".
    /// </summary>
    public string Untertitel => string.Join(" · ",
        new[] { CompanyName, HomeCity, Pay, SlotsText }.Where(t => !string.IsNullOrWhiteSpace(t)));
}
