namespace SyvaVex
{
    /// <summary>
    /// The company's financial obligations, grouped by week and month, with their total.
    /// </summary>
    public sealed record Obligations(
        ObligationGroup Week,
        ObligationGroup Month,
        long Total)
    {
        /// <summary>
        /// Only the groups' items count here, so a nonzero Total with two empty groups still
        /// reports no obligations.
        /// </summary>
        public bool HasAny => Week.HasItems || Month.HasItems;

        /// <summary>
        /// N0 groups digits by the current culture and drops decimals, e.g. 1234567 becomes
        /// "1,234,567 €" under en-US.
        /// </summary>
        public string TotalText => $"{Total:N0} €";

        /// <summary>No obligations (0 €).</summary>
        public static readonly Obligations Empty
            = new(ObligationGroup.Empty, ObligationGroup.Empty, 0);
    }
}
