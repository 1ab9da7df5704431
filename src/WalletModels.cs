namespace SyvaVex;

// ===========================================================================
// Lohn & Kontoführung (Server-Sicht, saubere Namen)
// ===========================================================================

/// <summary>Ein Buchungs-Eintrag im Wallet eines Mitglieds.</summary>
public sealed record WalletEntry(
    string Id,
    long Amount,       // positiv = Gutschrift, negativ = Auszahlung
    string Type,       // "SALARY" | "MANUAL_PAYOUT" | sonst Korrektur
    string JobId,      // KI-Fracht-ID (SALARY) oder "" / Notiz (Auszahlung)
    string Note,       // Beschreibung, z.B. "Frankfurt → Hamburg | 500 km"
    DateTimeOffset CreatedAt)
{
    /// <summary>True wenn es eine Gutschrift (Lohn) ist.</summary>
    public bool IsCredit => Amount >= 0;

    /// <summary>Anzeigename für den Buchungs-Typ.</summary>
    public string TypeName => Type switch
    {
        "SALARY" => UiText.T("Gehalt"),
        "MANUAL_PAYOUT" => UiText.T("Auszahlung"),
        _ => UiText.T("Korrektur"),
    };
}

/// <summary>Saldo eines Mitglieds für die Staff-Übersicht.</summary>
public sealed record MemberBalance(
    string UserId,
    string DisplayName,
    string Role,
    long Balance);

/// <summary>Lohn-Einstellung der Firma (serverseitig).</summary>
public sealed record SalaryRate(double PercentRate, int PerKmRate);

/// <summary>
/// Alle Geld-Einstellungen der Firma auf dem Server. role: OWNER/MANAGER/DRIVER.
/// </summary>
public sealed record SalarySettings(
    string Mode,            // z.B. "MANUAL"
    SalaryRate Driver,
    SalaryRate Manager,
    SalaryRate Owner,
    double DamageDeduction = 0)
{
    /// <summary>Sicherer Standard.</summary>
    public static SalarySettings Empty { get; } = new(
        "MANUAL", new(0, 0), new(0, 0), new(0, 0), 0);

    /// <summary>Liefert die Rate einer Rolle.</summary>
    public SalaryRate For(string role) => role switch
    {
        "OWNER" => Owner,
        "MANAGER" => Manager,
        _ => Driver,
    };
}

/// <summary>Saldo + Buchungen + Firmen-Einstellung + Mitglieder-Salden.</summary>
public sealed record WalletInfo(
    long Balance,
    IReadOnlyList<WalletEntry> Transactions,
    SalarySettings Settings,
    IReadOnlyList<MemberBalance> Members);

/// <summary>Die beste abgeschlossene Fahrt.</summary>
public sealed record BestJob(
    string FromCity,
    string ToCity,
    string Cargo,
    int DistanceKm,
    long Revenue,
    double DamagePercent,
    DateTimeOffset FinishedAt);
