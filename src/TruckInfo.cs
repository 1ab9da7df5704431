/*
 * Immutable truck record for the fleet view that holds raw figures and derives display strings and
 * flags from them on every read, without caching. Some texts go through UiText.T or UiText.F,
 * while others, such as the kilometre and euro strings, are concatenated directly.
 */
using System.Collections.Generic;

namespace SyvaVex {
  /// <summary>Ein LKW für die Flotten-Ansicht — egal ob eigener oder gemieteter.</summary>
  public sealed record TruckInfo(
      string Id, string Brand, string Model, string Plate,
      int Price, int WeightClass, int OdometerKm, int Condition, string Status,
      string DriverId, string DriverName,
      int RepairCost, int ResaleValue, int Insurance, int VehicleTax, bool NeedsWorkshop,
      double Consumption = 28.0, bool IsActive = false,
      int NextServiceKm = 0, int ServiceInKm = 0, bool ServiceOverdue = false,
      int ServiceCost = 0, double? MeasuredConsumption = null, string Image = "", int Hp = 0,
      IReadOnlyList<TeilInfo>? Teile = null) {
    public string Name { get { return Brand + " " + Model; } }

    /// <summary>Eingebaute Teile als Liste, nie null.</summary>
    public IReadOnlyList<TeilInfo> TeileListe { get { return Teile ?? System.Array.Empty<TeilInfo>(); } }

    /// <summary>Motorleistung in PS — leer, wenn noch unbekannt (0).</summary>
    public string HpText { get { return Hp > 0 ? Hp + " PS" : ""; } }

    public string DistanceText { get { return OdometerKm.ToString("N0") + " km"; } }
    public string ConditionText { get { return Condition + " %"; } }
    public string RepairCostText { get { return RepairCost.ToString("N0") + " €"; } }
    public string ResaleText { get { return ResaleValue.ToString("N0") + " €"; } }
    /// <summary>
    /// Only insurance and vehicle tax count, so 120 and 80 give 200.
    /// </summary>
    public int MonthlyCost { get { return Insurance + VehicleTax; } }
    public string MonthlyText { get { return UiText.F("{0:N0} € im Monat", MonthlyCost); } }
    /// <summary>
    /// A null DriverName alone marks a truck without a driver; DriverId is never consulted here or
    /// in HasDriver.
    /// </summary>
    public string DriverText { get { return DriverName ?? UiText.T("kein Fahrer zugewiesen"); } }
    public bool HasDriver { get { return DriverName != null; } }
    /// <summary>
    /// Below 60 percent counts as worn: 59 is worn, 60 is not.
    /// </summary>
    public bool IsWorn { get { return Condition < 60; } }
    /// <summary>
    /// Any condition under 100, including worn trucks, can be repaired.
    /// </summary>
    public bool CanRepair { get { return Condition < 100; } }
    /// <summary>
    /// The format drops a trailing zero, so 28.0 shows as 28.
    /// </summary>
    public string ConsumptionText { get { return Consumption.ToString("0.#") + " l/100 km"; } }
    public string MeasuredConsumptionText {
      get { return MeasuredConsumption.HasValue ? UiText.F("{0:0.0} l/100 km gemessen", MeasuredConsumption.Value) : UiText.T("noch keine Messung"); }
    }
    public string ServiceText {
      // The overdue flag takes precedence, and ServiceInKm is then not shown.
      get { return ServiceOverdue ? UiText.T("Service überfällig") : "Service in " + ServiceInKm.ToString("N0") + " km"; }
    }
    public string ServiceLabel { get { return UiText.F("Service · {0:N0} €", ServiceCost); } }
    public override string ToString() { return UiText.F("{0} ({1}), Zustand {2} %", Name, Plate, Condition); }
  }
}
