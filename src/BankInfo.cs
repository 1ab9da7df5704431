using System.Text.Json.Nodes;

namespace SyvaVex;

// Eine Bankkarte. Eine Kreditkarte liegt vor einem laufenden Antrag als PENDING und wird nach
// der Entscheidung ACTIVE oder REJECTED.
public sealed record CardInfo(
    string Id,
    string Kind,
    string Status,
    string Brand,
    string Holder,
    string Last4,
    string ValidThru,
    long CreditLimit,
    string Reason,
    DateTimeOffset? DecideAt)
{
    public bool IsCredit => Kind == "CREDIT";
    public bool IsActive => Status == "ACTIVE";
    public bool IsRejected => Status == "REJECTED";
    public bool IsPending => Status == "PENDING";

    public string KindName => IsCredit ? UiText.T("Kreditkarte") : UiText.T("Bankkarte");
    public string Number => IsPending ? "•••• •••• •••• ••••" : "•••• •••• •••• " + Last4;

    public string StatusName => Status switch
    {
        "PENDING" => UiText.T("in Prüfung"),
        "ACTIVE" => UiText.T("aktiv"),
        "BLOCKED" => UiText.T("gesperrt"),
        _ => UiText.T("abgelehnt"),
    };

    /// <summary>Wann der Bescheid zu erwarten ist. Leer wenn nichts aussteht.</summary>
    public string DecisionText
    {
        get
        {
            if (!IsPending || DecideAt == null) return "";
            var remaining = DecideAt.Value - DateTimeOffset.Now;
            if (remaining <= TimeSpan.Zero) return UiText.T("Bescheid liegt vor, bitte aktualisieren");
            if (remaining.TotalMinutes < 1) return UiText.T("Bescheid in weniger als einer Minute");
            var minutes = Math.Ceiling(remaining.TotalMinutes);
            return UiText.F("Bescheid in etwa {0} Minuten", minutes);
        }
    }
}

/// <summary>Eine Umsatzzeile des Girokontos.</summary>
public sealed record BankTx(string Id, long Amount, string Type, string? Note,
    string? Counterparty, string? CounterIban, DateTimeOffset CreatedAt)
{
    public bool IsCredit => Amount >= 0;

    public string TypeName => Type switch
    {
        "TRANSFER_IN" => UiText.T(""),
        "TRANSFER_OUT" => UiText.T(""),
        "CARD_FEE" => UiText.T("Kartengebühr"),
        "INTEREST" => UiText.T("Zinsen"),
        "PURCHASE" => UiText.T("Einkauf"),
        _ => UiText.T("Korrektur"),
    };

    /// <summary>Die Zeile beginnt mit dem Empfänger einer Überweisung, dahinter der Verwendungszweck.</summary>
    public string Line =>
        !string.IsNullOrEmpty(Counterparty)
            ? (string.IsNullOrEmpty(Note) ? Counterparty! : Counterparty + " · " + Note)
            : Note ?? "";

    public bool HasIban => !string.IsNullOrEmpty(CounterIban);
}

/// <summary>Das Girokonto samt Karten und einem Ausschnitt der letzten Umsätze.</summary>
public sealed record BankInfo(string Iban, string Holder, long Balance, long CreditLimit,
    long Available, IReadOnlyList<CardInfo> Cards, IReadOnlyList<BankTx> Transactions);

/// <summary>Erkenntnisse aus einer Bonitätsprüfung.</summary>
public sealed record CreditCheck(bool Approved, long Limit, long Income, string Reason);
