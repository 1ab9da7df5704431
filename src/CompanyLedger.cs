using System.Text.Json.Serialization;

namespace SyvaVex;

/// <summary>The company's bottom line, as the api sees it: the account snapshot plus the
/// activity between the period's boundaries — revenue, contract wages, penalties, and the
/// pending payout liability of contracts that aren't closed yet.</summary>
public sealed record CompanyLedger(
    long Balance,
    string? Iban,
    long FleetValue,
    long NetWorth,
    long PeriodIncome,
    long PeriodSalaries,
    long PeriodPenalties,
    long SalariesPaid,
    int OpenContracts,
    int RunningContracts,
    int DeliveredContracts,
    int FailedContracts,
    long OutstandingPayout);
