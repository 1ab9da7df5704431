/*
 * Immutable rental trailer record whose computed properties format payload, price and kind name
 * for display.
 */
namespace SyvaVex {
  /// <summary>Ein Trailer zum Mieten.</summary>
  public sealed record TrailerModel(string Id, string Kind, string Name, int Price, int CapacityKg, string Hint,
                                    string Brand = "", string Image = "") {
    /// <summary>
    /// Kilograms become tonnes with at most one decimal, so 12000 shows as 12 t.
    /// </summary>
    public string CapacityText { get { return UiText.F("{0:0.#} t Nutzlast", CapacityKg / 1000.0); } }
    public string PriceText { get { return Price.ToString("N0") + " €"; } }
    public string KindName { get { return TrailerInfo.NameOf(Kind); } }
  }
}
