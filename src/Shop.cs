namespace SyvaVex;

/// What using a service does for you, in integer percent.
public sealed record ShopEffect(int Thirst, int Hunger, int Rest);

/// One thing for sale.
public sealed record ShopItem(string Id, string Name, int Price, string Hint, ShopEffect Gives)
{
    /// <summary>
    /// A zero price shows the localized free text instead of "0 €". N0 groups thousands by the
    /// current culture, so 1500 may read "1.500 €".
    /// </summary>
    public string PriceText => Price == 0 ? UiText.T("kostenlos") : $"{Price:N0} €";

    /// Section heading on the shop page.
    public string Kategorie => Id is "coffee" or "energy" ? "trinken"
        : Gives.Rest >= Gives.Thirst && Gives.Rest >= Gives.Hunger ? "erholen"
        : Gives.Hunger >= Gives.Thirst ? "essen"
        : "trinken";

    /// The single glyph that sits over the icon, one per thing.
    public string Glyph => Id switch
    {
        "water" or "soda"                                                    => "\ue7b1",
        "coffee" or "energy"                                                 => "\uec32",
        "snack" or "fruit" or "meal" or "sandwich" or "breakfast" or "currywurst"
                                                                             => "\ued56",
        "bunk" or "nap"                                                      => "\ue708",
        "shower"                                                             => "\ue7b3",
        _                                                                    => "\ue719",
    };

    /// "+20 Durst · +10 Schlaf", what the card lists on its right.
    public string EffectText
    {
        get
        {
            // Only positive effects are listed, in thirst, hunger, rest order. An effect of (20,
            // 0, 10) gives "+20 Durst · +10 Schlaf", and one with nothing positive gives an empty
            // string.
            var parts = new List<string>();
            if (Gives.Thirst > 0) parts.Add(UiText.F("+{0} Durst", Gives.Thirst));
            if (Gives.Hunger > 0) parts.Add(UiText.F("+{0} Hunger", Gives.Hunger));
            if (Gives.Rest > 0) parts.Add(UiText.F("+{0} Schlaf", Gives.Rest));
            return string.Join(" · ", parts);
        }
    }
}
