/*
 * A vehicle maintenance row whose computed properties turn odometer, condition and service figures
 * into display texts and a status key.
 */
namespace SyvaVex;

/// <summary>
/// Wartungszustand eines Fahrzeugs mit Kilometerstand, Zustand und nächstem Service.
/// </summary>
public sealed record WartungZeile(
    string Id,
    string Brand,
    string Model,
    string Plate,
    string DriverName,
    int OdometerKm,
    int Condition,
    int NextServiceKm,
    int ServiceInKm,
    bool ServiceOverdue,
    int ServiceCost)
{
    public string Name => $"{Brand} {Model}";
    public string FahrerText => string.IsNullOrEmpty(DriverName) ? UiText.T("kein Fahrer") : DriverName;

    public string StandText =>
        UiText.F("{0:N0} km · Zustand {1} %", OdometerKm, Condition);

    public string ServiceText => ServiceOverdue
        ? UiText.T("Service überfällig!")
        : $"Service in {ServiceInKm:N0} km";

    public string KostenText => $"{ServiceCost:N0} €";

    /// <summary>
    /// An overdue service takes precedence. Otherwise fewer than 5000 km left gives "Warn", so 4999
    /// is Warn and 5000 is TextDim.
    /// </summary>
    public string ServiceKey => ServiceOverdue ? "Bad" : ServiceInKm < 5000 ? "Warn" : "TextDim";
}
