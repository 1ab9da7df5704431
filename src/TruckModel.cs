namespace SyvaVex
{
    /// <summary>
    /// A catalog truck with its display labels.
    /// </summary>
    public sealed record TruckModel(string Id, string Brand, string Model, int Price, int WeightClass,
        int Condition, int OdometerKm, string Hint, string Series = "", int Gen = 0, int Hp = 0,
        string Image = "", double Consumption = 0)
    {
        public string Name => Brand + " " + Model;

        /// <summary>
        /// Gen 0, the default, means no generation, so the label falls back to Brand and Model.
        /// </summary>
        public string SeriesName => Gen > 0 ? $"{Brand} {Series} ({Gen})" : Name;

        public string HpText => Hp > 0 ? $"{Hp} PS" : "";

        // Consumption in l/100 km.
        public string ConsumptionText => Consumption > 0 ? $"{Consumption:0.#} l/100 km" : "";

        /// <summary>
        /// The 60 threshold is inclusive: class 60 already counts as heavy haulage.
        /// </summary>
        public string ClassText => WeightClass >= 60 ? UiText.T("Schwerlast") : "Standard";

        public string PriceText => $"{Price:N0} €";

        /// <summary>
        /// Only Condition below 100 counts as used; 100 or more is shown as factory new.
        /// </summary>
        public bool IsUsed => Condition < 100;

        // The wear line shows condition and mileage for used trucks.
        public string StateText => IsUsed
            ? UiText.F("gebraucht · Zustand {0} % · {1:N0} km", Condition, OdometerKm)
            : UiText.T("fabrikneu");
    }
}
