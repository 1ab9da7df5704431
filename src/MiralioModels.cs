using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvaVex;

/// <summary>
/// One entry of the personal trucker diary -- an event of the own trucker's history
/// ("Meine Spedition"), reconstructed client-side from the public statistics data.
/// The vaults record no per-step time, so "who drove what, when" cannot be read back;
/// this diary is what the app keeps instead.
/// </summary>
public sealed record StoryEntry(
    string Id,          // stable identifier of the entry (also the pin key), e.g. "job:123"
    string Kind,        // "trip" | "work" | "award" | "join" | "install"
    DateTimeOffset At,  // when the event happened (or, if unknown, best estimate)
    string Name,        // headline, e.g. "Transport Istanbul -> Baku" or "Z→B".."Z→A" medal
    string Detail,      // secondary line, e.g. tonnage / distance / "startklar"
    string Icon,        // Font Awesome icon class, e.g. "fa-solid fa-route"
    StoryTrip? Trip);   // starting point of travelling kinds; null for work/award/join/install

/// <summary>
/// The driver's story -- a diary of stations ("trip"/"work"/"award"/"join"/"install"): the
/// deliveries, the jobs taken over by colleagues, the medals
/// won, the join to the company and the app installation -- in chronological order.
/// </summary>
public sealed record DriverStory(
    string DriverName,
    DateTimeOffset Since,                      // first known event of the diary
    int TotalTrips,                            // all deliveries ("Orders" in the vault) ever made
    long TotalKm,                              // their total distance
    int AwardCount,
    IReadOnlyList<StoryEntry> Entries);        // the whole diary, oldest first (a list keeps its order)

/// <summary>
/// One company the driver is a member of.
/// </summary>
public sealed record Membership(
    string Id,
    string Name,
    string Tag,
    string Role,                 // OWNER | MANAGER | DRIVER
    int Members,
    int Jobs,
    bool Substitute = false,     // drives in place of a person of this company
    DateTimeOffset? SubstituteUntil = null, // until when this stand-in is allowed (inclusive)
    long SubstitutePenalty = 0,  // percentage (integer, e.g. 5) the remuneration is reduced by (0 = none)
    bool AdminVisit = false,     // an admin that is checked in here but is no member
    CompanyRankInfo? CompanyRank = null, // the CEO's name for this driver's role, from miralio-profiles
    string[]? Permissions = null)        // the driver's rights; null / empty = the default (pay + schedule)
{
    /// <summary>Display name including the tag, e.g. (Ersatz) for a substitute driver.</summary>
    public string Label
        => (AdminVisit ? "[ADMIN] " : "")
           + (string.IsNullOrEmpty(Tag) ? Name : $"[{Tag}] {Name}")
           + (Substitute ? UiText.T(" (Ersatz)") : "");

    /// <summary>The stand-in note, e.g. "Ersatzfahrer bis 31.12.2026"; empty when not a substitute driver.</summary>
    public string SubstituteText
        => !Substitute
            ? ""
            : SubstituteUntil.HasValue
                ? UiText.F("Ersatzfahrer bis {0:dd.MM.yyyy}", SubstituteUntil.Value.ToLocalTime())
                : UiText.T("Ersatzfahrer");

    /// <summary>
    /// The driver's role, by the name the CEO gave it: "Admin" for an own-entity visit, otherwise
    /// the CEO's own name for the import's base role (from miralio-profiles), or — while the import
    /// predates that data — "Fahrer" / "Ersatzfahrer" / "Manager" / "CEO". The import's role is
    /// never turned around: a renamed role shows under its new name, an unnamed one under the old.
    /// </summary>
    public string RoleName
        => AdminVisit
            ? "Admin"
            : CompanyRank?.Name ?? Role switch
        {
            "OWNER" => "CEO",
            "MANAGER" => "Manager",
            _ when Substitute => UiText.T("Ersatzfahrer"),
            _ => UiText.T("Fahrer"),
        };

    /// <summary>Detail line, e.g. "Fahrer · 2 Mitglieder".</summary>
    public string Detail
        => $"{RoleName} · {Members} {(Members == 1 ? "Mitglied" : "Mitglieder")}";

    /// <summary>
    /// Replaces the record's generated ToString, which would list every property and its value.
    /// Wherever a membership is turned into text, such as string interpolation or a list that shows
    /// items by ToString, it now reads as its label. Example: Tag "ABC" and Name "Nord" give "[ABC]
    /// Nord". The same entry for an admin visit that is also a substitute gives "[ADMIN] [ABC]
    /// Nord", followed by the text UiText.T returns for " (Ersatz)". An empty or null Tag leaves
    /// only the name. The label never includes the role or the member count, so two memberships
    /// with the same tag and name print alike.
    /// </summary>
    public override string ToString() => Label;
}
