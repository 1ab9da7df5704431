/*
 * Records describing a fuel-card offer and the player's active card, whose computed properties
 * turn discount, fee and running totals into display strings through UiText formatting. The card's
 * due-time text is measured against the current clock on each read.
 */
namespace SyvaVex;

/// <summary>Tankkette mit Literrabatt und Gebühr.</summary>
public sealed record Tankkette(string Id, string Name, int DiscountCents, int Fee, string Text)
{
    public string KonditionenText =>
        UiText.F("{0:N0} € alle 4 echte Tage · {1} Cent je Liter günstiger", Fee, DiscountCents);
}

/// <summary>Tankkarte des Spielers.</summary>
public sealed record TankkarteStand(
    string Chain,
    string Name,
    DateTimeOffset StartedAt,
    DateTimeOffset NextDueAt,
    int Liter,
    int Gespart,
    int Gebuehren)
{
    public string SeitText =>
        UiText.F("seit {0:dd.MM.yyyy}", StartedAt.ToLocalTime());

    public string NaechsteGebuehrText
    {
        get
        {
            var rest = NextDueAt - DateTimeOffset.Now;
            // Under 2 hours left, including an already passed due time, gives "gleich". Under 48
            // hours gives rounded hours, so 30.6 h becomes 31 Stunden. Otherwise it gives rounded
            // days, so 72 h becomes 3 Tagen.
            var span = rest.TotalHours < 2
                ? UiText.T("gleich")
                : rest.TotalHours < 48
                    ? UiText.F("in {0} Stunden", (int)Math.Round(rest.TotalHours))
                    : UiText.F("in {0} Tagen", (int)Math.Round(rest.TotalDays));
            return UiText.F(
                "Nächste Gebühr: {0} Uhr · {1}",
                NextDueAt.ToLocalTime().ToString("ddd, dd.MM. HH:mm", UiText.Culture),
                span);
        }
    }

    public string BilanzText =>
        UiText.F("{0:N0} l getankt · {1:N0} € gespart · {2:N0} € Gebühren", Liter, Gespart, Gebuehren);

    /// <summary>
    /// A tie counts as worthwhile, so equal savings and fees give true.
    /// </summary>
    public bool LohntSich => Gespart >= Gebuehren;
}
