/*
 * Immutable records for fleet trailers, rigs currently on the road and loans, each adding display
 * strings and flags derived from its stored fields. Fixed labels go through UiText.T and formatted
 * ones through UiText.F.
 */
namespace SyvaVex;

public sealed record TrailerInfo(
    string Id, string Kind, string KindName, string Name, string Plate,
    int Price, int CapacityKg, int OdometerKm, int Condition,
    string TruckId, int RepairCost, int ResaleValue, int Insurance, bool NeedsWorkshop, string Image = "")
{
    /// <summary>
    /// Unlisted kind codes, including null, fall through to the final default label.
    /// </summary>
    public static string NameOf(string kind) => kind switch
    {
        "BOX" => UiText.T("Kofferauflieger"),
        "REEFER" => UiText.T("Kühlauflieger"),
        "TANK" => UiText.T("Tankauflieger"),
        "FLATBED" => UiText.T("Tieflader"),
        "LOWLOADER" => "Schwerlast-Tieflader",
        "SILO" => "Silo",
        "CONTAINER" => "Container-Chassis",
        "CAR" => UiText.T("Autotransporter"),
        "LIVESTOCK" => UiText.T("Viehtransporter"),
        "LOG" => UiText.T("Langholz"),
        "TIPPER" => UiText.T("Kipper"),
        "WALKINGFLOOR" => UiText.T("Schubboden"),
        _ => UiText.T("Planenauflieger"),
    };

    public string DistanceText => $"{OdometerKm:N0} km";
    public string ConditionText => $"{Condition} %";
    public string RepairCostText => $"{RepairCost:N0} €";
    public string ResaleText => $"{ResaleValue:N0} €";
    /// <summary>
    /// Kilograms become tonnes with at most one decimal, e.g. 24500 gives 24.5.
    /// </summary>
    public string CapacityText => UiText.F("{0:0.#} t Nutzlast", CapacityKg / 1000.0);
    public bool IsHitched => !string.IsNullOrEmpty(TruckId);
    public bool CanRepair => Condition < 100;
    /// <summary>
    /// Worn starts below 60, while any value below 100 is repairable, so 60 to 99 is repairable but
    /// not worn.
    /// </summary>
    public bool IsWorn => Condition < 60;
    public override string ToString() => Name + " (" + Plate + ")";
}

public sealed record RigOnTheRoad(
    string DriverName, string Truck, string Trailer, TruckModel TruckModel)
{
    public string TruckText => Truck ?? UiText.T("unbekanntes Fahrzeug");
    /// <summary>
    /// Without a model there is nothing to buy, and BuyLabel reports the vehicle as already in the
    /// yard.
    /// </summary>
    public bool CanBuy => TruckModel is not null;
    public string BuyLabel => TruckModel is null
        ? UiText.T("steht bereits im Hof")
        : UiText.F("Übernehmen · {0}", TruckModel.PriceText);
    public override string ToString() => DriverName + ": " + TruckText;
}

public sealed record LoanInfo(
    string Id, string Note, string TruckPlate,
    int Principal, int Remaining, int MonthlyRate, int Months, int PaidMonths,
    string Status, DateTimeOffset? NextDueAt = null, int IntervalHours = 56, int DurationDays = 0)
{
    public bool IsOpen => Status == "OPEN";
    /// <summary>
    /// The next due time is appended, in local time, only when one is set.
    /// </summary>
    public string RateText => UiText.F("{0:N0} € je Rate, alle {1}", MonthlyRate, AbstandText)
                              + (NextDueAt is null ? ""
                                 : UiText.F(" · nächste {0:dd.MM. HH:mm}", NextDueAt.Value.ToLocalTime()));
    /// <summary>
    /// Hours split into days plus remainder: the default 56 gives 2 days 8 hours, and 48 gives just
    /// 2 days.
    /// </summary>
    private string AbstandText => IntervalHours % 24 == 0
        ? UiText.F("{0} Tage", IntervalHours / 24)
        : UiText.F("{0} Tage {1} Std.", IntervalHours / 24, IntervalHours % 24);
    public string RemainingText => UiText.F("{0:N0} € offen", Remaining);
    /// <summary>
    /// Shows the next installment, capped at Months, so 12 of 12 paid reads 12 rather than 13.
    /// </summary>
    public string ProgressText => UiText.F("Rate {0} von {1}", Math.Min(PaidMonths + 1, Months), Months);
    public string PayoffLabel => UiText.F("Ablösen · {0:N0} €", Remaining);
    public override string ToString() => Note + ": " + RemainingText;
}
