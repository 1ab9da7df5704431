using System.Collections.Generic;

namespace SyvaVex
{
    /// <summary>
    /// A component defect — technical term Diagnosis — with action, severity and source.
    /// </summary>
    public sealed record WerkstattDiagnose(
        string Id, string Component, string Severity, string Title, string Action, string Source);

    /// <summary>
    /// Per-part truck condition with repair cost, share and diagnoses.
    /// </summary>
    public sealed record TeilInfo(
        string Key, string Name, int Condition, string Word,
        int RepairCost, double Share,
        IReadOnlyList<WerkstattDiagnose> Diagnoses = null)
    {
        /// <summary>
        /// Condition is shown as stored, without clamping; at 100 or above CanRepair is false.
        /// </summary>
        public string ConditionText => $"{Condition} %";

        /// <summary>
        /// N0 drops decimals and groups by the current culture, e.g. 1500 becomes "1,500 €" under
        /// en-US.
        /// </summary>
        public string RepairCostText => $"{RepairCost:N0} €";

        /// <summary>100 % = condition intact — nothing to repair.</summary>
        public bool CanRepair => Condition < 100;
    }
}
