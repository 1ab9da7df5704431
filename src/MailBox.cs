using System;
using System.Collections.Generic;

namespace SyvaVex;

/// <summary>Ein Brief des Arbeitgebers (aus career.py mailbox_list). Seine Frist wird jedesmal wieder
/// in "X Tage im Spiel" übersetzt, DueTextAt nimmt dafür die aktuelle Spielzeit.</summary>
public sealed record MailInfo(
    string Id,
    string Kind,
    string Status,
    string Sender,
    string Subject,
    string Body,
    long Fine,
    int? DueGame,
    bool IsOpen,
    bool IsOverdue,
    DateTimeOffset CreatedAt,
    string? UserId = null,
    string Payer = "COMPANY",
    int Installments = 0,
    int InstallmentsPaid = 0,
    long Remaining = 0,
    bool HasPlan = false,
    bool CanInstallments = false,
    string? CompanyName = null)
{
    public bool IsUnread => Status == "UNREAD";
    public bool DriverPays => Payer == "DRIVER";

    /// <summary>Zeile unter dem Betrag, nur mit Ratenplan.</summary>
    public string PlanText => HasPlan
        ? UiText.F("Ratenplan: {0} von {1} Raten gezahlt, noch {2:N0} € offen",
            InstallmentsPaid, Installments, Remaining)
        : "";

    /// <summary>Vom Brief abgeleitet, damit niemand es nachrechnen muss.</summary>
    public string KindName => Kind switch
    {
        "ACCIDENT_REPORT" => UiText.T("Ordnungswidrigkeit"),
        "PAYMENT_ORDER" => UiText.T("Zahlungsaufforderung"),
        "COURT_SUMMONS" => UiText.T("Gerichtsvorladung"),
        "WAGE_CLAIM" => UiText.T("Klage"),
        _ => UiText.T("Mitteilung"),
    };

    public string StatusName => Status switch
    {
        "UNREAD" => UiText.T("ungelesen"),
        "READ" => HasPlan ? UiText.T("Ratenplan läuft") : UiText.T("offen"),
        "PAID" => UiText.T("bezahlt"),
        _ => UiText.T("beim Gericht"),
    };

    public string DueTextAt(int gameNow) =>
        Status == "PAID" ? UiText.T("erledigt")
        : HasPlan ? UiText.T("in Raten")
        : Frist.InWorten(DueGame, gameNow);
}

/// <summary>Der Briefkasten mit allen Briefen, der Zahl der ungelesenen und dem offenen Betrag.</summary>
public sealed record MailBox(
    IReadOnlyList<MailInfo> Mail,
    int Unread,
    long Outstanding);
