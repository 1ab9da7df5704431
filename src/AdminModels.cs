/*
 * Immutable records for an admin view: a player's dossier, accounts sharing that player's machine,
 * and admin log entries. Each record builds its display strings from raw fields through UiText,
 * converting timestamps to local time first.
 */
using System;
using System.Collections.Generic;
namespace SyvaVex
{
    public sealed record SpielerAkte(AdminSpieler User, DateTimeOffset? LastSeenAt, long Balance, int Jobs, int Jobs7d, int DistanceKm, long Revenue, int Points, bool BanActive, string BanUntilText, long OpenFines, int OpenTickets, int Warnings, IReadOnlyList<ModEintrag> Moderation, IReadOnlyList<Meldung> Reports, IReadOnlyList<string> Machines, IReadOnlyList<AkteKonto> SameMachine)
    {
        /// <summary>
        /// A null LastSeenAt means the player was never seen in the launcher, so no date is
        /// formatted.
        /// </summary>
        public string LastSeenText =>
            LastSeenAt.HasValue ? UiText.F("zuletzt {0:dd.MM.yyyy HH:mm}", LastSeenAt.Value.ToLocalTime()) : UiText.T("noch nie im Launcher gesehen");
        /// <summary>
        /// Zero tours get their own phrase instead of "0 Touren".
        /// </summary>
        public string AktivText => Jobs7d == 0
            ? UiText.T("keine Tour in den letzten 7 Tagen")
            : UiText.F("{0} Touren in den letzten 7 Tagen", Jobs7d);
        /// <summary>
        /// BanUntilText appears only while BanActive is true; for example, 5 points with an active
        /// ban reads "5 Punkte, Fahrverbot bis …".
        /// </summary>
        public string FlensburgText => BanActive
            ? UiText.F("{0} Punkte, Fahrverbot bis {1}", Points, BanUntilText)
            : UiText.F("{0} Punkte", Points);
        public string MachinesText => Machines.Count == 0 ? UiText.T("kein Rechner bekannt") : string.Join(", ", Machines);
        public bool HasSameMachine => SameMachine.Count > 0;
        public bool HasWarnings => Warnings > 0;
        public bool HasModeration => Moderation.Count > 0;
        public bool HasReports => Reports.Count > 0;
    }

    public sealed record AkteKonto(string Id, string DisplayName, string Username, bool Banned)
    {
        public string Text => DisplayName + " (@" + Username + ")" + (Banned ? UiText.T(" · gesperrt") : "");
    }

    public sealed record AdminLogEintrag(string Id, string ActorName, string Text, string Path, string Detail, DateTimeOffset CreatedAt)
    {
        public string When => CreatedAt.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
        /// <summary>
        /// A Detail of exactly "{}" counts as having no detail, the same as a blank one.
        /// </summary>
        public bool HasDetail => !string.IsNullOrWhiteSpace(Detail) && Detail != "{}";
    }
}
