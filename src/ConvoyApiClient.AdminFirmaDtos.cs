/*
 * Holds the shared JSON settings, a POST helper, two mapping helpers and the response shapes that
 * ConvoyApiClient reads from the server. SendenMitAntwortAsync serializes a body with Json and
 * posts it. It turns each outcome (success, expired login, HTTP error or exception) into an
 * AdminAntwort paired with the deserialized T, and T is null on every failure path. FeldSetzen
 * fills a RequestBody dictionary key by key, so a body carries only the fields that have values.
 * ToInfo and ToRate map friend and rate DTOs into FriendInfo and SalaryRate, with fallbacks for
 * missing values. The nested DTO classes hold no logic and are matched to the JSON through Json.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace SyvaVex
{
    /// <summary>
    /// Kapselt die REST-Aufrufe an den Spedition-Server.
    /// </summary>
    public sealed partial class ConvoyApiClient : IDisposable
    {
        /// <summary>
        /// One options instance is shared by every request and response. With it, OnJob is written
        /// as "onJob", and reading accepts "onJob", "OnJob" or "ONJOB" alike. Null properties are
        /// left out of outgoing JSON. Dictionary keys are not renamed by this naming policy, so
        /// RequestBody keys go out exactly as given. Once the instance has been used for
        /// serialization it becomes read-only, and changing a setting afterwards throws
        /// InvalidOperationException.
        /// </summary>
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        };

        /// <summary>
        /// Always posts and always returns a tuple. The AdminAntwort is built with success true and
        /// empty text only after a 2xx status and a completed deserialization. In every other case
        /// it carries false and a message, and Daten is null, so callers should check the answer
        /// before touching the data.
        /// </summary>
        private async Task<(AdminAntwort Antwort, T Daten)> SendenMitAntwortAsync<T>(string url, object body, CancellationToken ct) where T : class
        {
            // The try covers sending, reading the error text and deserializing. A network failure,
            // a JSON parse error or a cancellation through ct therefore comes back as a failed
            // AdminAntwort instead of an exception.
            try
            {
	                // The body is serialized by its runtime type, because JsonContent.Create
	                // receives it as object. Both the request and the response are disposed when
	                // the method returns, whichever branch returns.
	                using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = JsonContent.Create(body, options: Json) };
                using var response = await _http.SendAsync(request, ct);
                // A 401 is treated as an expired login only when the URL does not end with
                // "2fa/einrichten". For that one endpoint, a 401 falls through to the general
                // error branch below and returns the text from ReadErrorAsync.
                if (response.StatusCode == HttpStatusCode.Unauthorized && !url.EndsWith("2fa/einrichten"))
                {
                    // Listeners are notified before the failure is returned. If nothing is
                    // subscribed, the null-conditional call does nothing.
                    TokenRejected?.Invoke();
                    return (new AdminAntwort(false, UiText.T("Die Anmeldung ist abgelaufen."), 0, 0, 0, null), null);
                }

                // Handles every other non-2xx status, for example 400 or 500. The message comes
                // from ReadErrorAsync instead of a fixed text.
                if (!response.IsSuccessStatusCode)
                {
                    var fehler = await ReadErrorAsync(response, ct);
                    return (new AdminAntwort(false, fehler, 0, 0, 0, null), null);
                }

                // If the body is the JSON literal null, daten is null while the answer still
                // reports success. An empty or malformed body throws JsonException, which the
                // catch below turns into a failure.
                var daten = await response.Content.ReadFromJsonAsync<T>(Json, ct);
                return (new AdminAntwort(true, "", 0, 0, 0, null), daten);
            }
            catch (Exception ex)
            {
                // The exception's own message becomes the user-visible text, and no data is
                // returned.
                return (new AdminAntwort(false, ex.Message, 0, 0, 0, null), null);
            }
        }

        /// <summary>
        /// Setzt ein Feld im Body nur, wenn ein Wert vorhanden ist;
        /// fehlende Werte werden nicht geschickt.
        /// </summary>
        private static void FeldSetzen(string name, string wert, ref RequestBody body)
        {
            // A null value adds no key, so an existing entry stays untouched; an empty string is
            // sent. body is passed by ref so the change lands on the caller's RequestBody even if it is
            // a struct.
            if (wert != null) body.body[name] = wert;
        }

        /// <summary>Ein Request-Body, den FeldSetzen Feld für Feld füllt.</summary>
        private struct RequestBody()
        {
            /// <summary>
            /// The explicit parameterless constructor makes `new RequestBody()` run this
            /// initializer, but `default(RequestBody)` leaves body null, so FeldSetzen needs an
            /// instance made with new. Copies of the struct share the same dictionary instance.
            /// </summary>
            public Dictionary<string, object?> body = new();
        }

        /// <summary>Zweck-Schlüssel und Anzeigetext der Ticket-Kategorien.</summary>
        public static readonly IReadOnlyList<(string Key, string Text)> TicketKategorien =
        [
            ("BUG", UiText.T("Fehler im Launcher oder Spiel")),
            ("FRAGE", UiText.T("Frage")),
            ("BESCHWERDE", UiText.T("Beschwerde über einen Spieler")),
            ("KONTO", UiText.T("Konto und Anmeldung")),
            ("SONSTIGES", UiText.T("Sonstiges")),
        ];

        /// <summary>
        /// Fills the three required identity strings with fallbacks, so a friend with no name shows
        /// as "?", and a missing FriendshipId or UserId becomes an empty string. Every other field
        /// is passed through as received, nulls included.
        /// </summary>
        private static FriendInfo ToInfo(FriendDto f) => new FriendInfo(
            f.FriendshipId ?? "", f.UserId ?? "", f.Name ?? "?", f.Tier,
            f.CompanyName, f.CompanyTag, f.Online, f.LastSeenAt,
            f.Driving, f.Truck, f.OnJob, f.JobFrom, f.JobTo, f.Cargo, f.SpeedKmh,
            f.HasAvatar, f.AvatarUpdatedAt, f.Role);

        /// <summary>
        /// A null DTO, or a null rate inside it, yields 0, so a missing rate object becomes
        /// SalaryRate(0, 0) rather than throwing.
        /// </summary>
        private static SalaryRate ToRate(RateDto r) => new SalaryRate(r?.PercentRate ?? 0, r?.PerKmRate ?? 0);

        // --- Antwort-Objekte --------------------------------------------

        private sealed class LiveListeDto
        {
            /// <summary>
            /// Null rather than empty when the response lacks the field, because no list property
            /// in these DTOs has an initializer. Every list and array here needs a null check
            /// before it is enumerated.
            /// </summary>
            public List<AdminLiveDto> Drivers { get; set; }
        }

        private sealed class AdminLiveDto
        {
            public string UserId { get; set; }
            public string Name { get; set; }
            public string Username { get; set; }
            public string Company { get; set; }
            public string Truck { get; set; }
            public bool Parked { get; set; }
            public bool OnJob { get; set; }
            public string From { get; set; }
            public string To { get; set; }
            public string Cargo { get; set; }
            public double SpeedKmh { get; set; }
            public double RouteKm { get; set; }
            /// <summary>
            /// Nullable, so an absent or null seenAt stays null instead of turning into
            /// DateTimeOffset.MinValue.
            /// </summary>
            public DateTimeOffset? SeenAt { get; set; }
        }

        private sealed class SchalterHuelleDto
        {
            /// <summary>
            /// The switches arrive wrapped in a settings object. Reading them means deserializing
            /// this wrapper and then taking Settings, which is null if the key is missing.
            /// </summary>
            public SchalterDto Settings { get; set; }
        }

        private sealed class SchalterDto
        {
            public bool RegistrationOpen { get; set; }
            public bool FoundingOpen { get; set; }
            public bool Maintenance { get; set; }
            public string MaintenanceText { get; set; }
            /// <summary>
            /// Kept as the raw string, so no date parsing or validation happens during
            /// deserialization.
            /// </summary>
            public string MaintenanceAt { get; set; }
        }

        /// <summary>Ein Balken im Verlauf der letzten Tage.</summary>
        private sealed class TagWertDto
        {
            /// <summary>
            /// A plain string, so its format is whatever the server sends and nothing here checks
            /// it.
            /// </summary>
            public string Day { get; set; }
            public int Registrations { get; set; }
            public int Jobs { get; set; }
        }

        private sealed class SupportPaketDto
        {
            public string Id { get; set; }
            public string UserName { get; set; }
            public string Version { get; set; }
            public string Machine { get; set; }
            public string Note { get; set; }
            /// <summary>
            /// Read from a JSON object whose values are strings, with the keys taken exactly as
            /// written in the JSON.
            /// </summary>
            public Dictionary<string, string> Logs { get; set; }
            public DateTimeOffset? CreatedAt { get; set; }
        }

        private sealed class UeberblickDto
        {
            public int Players { get; set; }
            public int Banned { get; set; }
            public int Companies { get; set; }
            public int Jobs { get; set; }
            public int JobsToday { get; set; }
            public int TicketsOpen { get; set; }
            public int TicketsTotal { get; set; }
            public int Online { get; set; }
            /// <summary>
            /// The daily values sit beside the totals in the same response; Days is null if the
            /// field is absent.
            /// </summary>
            public List<TagWertDto> Days { get; set; }
        }

        private sealed class AdminResultDto
        {
            public bool Ok { get; set; }
            public int Count { get; set; }
            /// <summary>
            /// Sum is long and Balance a nullable long, so sums beyond the int range still fit, and
            /// an absent balance reads as null rather than 0.
            /// </summary>
            public long Sum { get; set; }
            public int ArchivedCount { get; set; }
            public long? Balance { get; set; }
        }

        private sealed class SpielerListeDto
        {
            public List<SpielerDto> Users { get; set; }
            /// <summary>
            /// Null when the response has no such field, because strings here have no default.
            /// </summary>
            public string NextCursor { get; set; }
        }

        private sealed class SpielerDto
        {
            public string Id { get; set; }
            public string Username { get; set; }
            public string DisplayName { get; set; }
            public string Email { get; set; }
            public DateTimeOffset? CreatedAt { get; set; }
            public bool IsAdmin { get; set; }
            /// <summary>
            /// Each ban and suspension timestamp is nullable, so a missing value reads as null and
            /// not as a default date.
            /// </summary>
            public DateTimeOffset? BannedAt { get; set; }
            public string BanReason { get; set; }
            public int Jobs { get; set; }
            /// <summary>
            /// A nested list of FirmaKurzDto, deserialized with the same options as the outer
            /// object.
            /// </summary>
            public List<FirmaKurzDto> Companies { get; set; }
            public bool IsModerator { get; set; }
            public DateTimeOffset? SuspendedUntil { get; set; }
            public string SuspendReason { get; set; }
            public DateTimeOffset? BannedUntil { get; set; }
        }

        private sealed class FirmaKurzDto
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Tag { get; set; }
            public string Role { get; set; }
            /// <summary>
            /// A bool that is missing from the JSON reads as false.
            /// </summary>
            public bool Substitute { get; set; }
        }

        private sealed class FirmenListeDto
        {
            public List<FirmaDto> Companies { get; set; }
            public string NextCursor { get; set; }
        }

        private sealed class FirmaDto
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Tag { get; set; }
            public string HomeCity { get; set; }
            public DateTimeOffset? CreatedAt { get; set; }
            public int Members { get; set; }
            public int Humans { get; set; }
            public int Jobs { get; set; }
            /// <summary>
            /// Long, unlike the int counters beside it, so balances beyond the int range still
            /// deserialize.
            /// </summary>
            public long Balance { get; set; }
            public string OwnerName { get; set; }
            public string OwnerId { get; set; }
            public bool Npc { get; set; }
        }

        /// <summary>
        /// This class and the two ticket classes after it are internal rather than private, so
        /// other code in the assembly can name them.
        /// </summary>
        internal sealed class TicketListeDto
        {
            public List<TicketDto> Tickets { get; set; }
            public List<string> Categories { get; set; }
        }

        internal sealed class TicketEinzelDto
        {
            public TicketDto Ticket { get; set; }
        }

        internal sealed class TicketDto
        {
            public string Id { get; set; }
            public string UserId { get; set; }
            public string UserName { get; set; }
            public bool UserIsAdmin { get; set; }
            public string Category { get; set; }
            public string Subject { get; set; }
            public string Status { get; set; }
            public DateTimeOffset? CreatedAt { get; set; }
            public DateTimeOffset? UpdatedAt { get; set; }
            public bool Unread { get; set; }
            /// <summary>
            /// The thread's messages come embedded in the ticket; the list is null if the server
            /// omits it.
            /// </summary>
            public List<TicketNachrichtDto> Messages { get; set; }
            public bool HasLogs { get; set; }
            public string BundleId { get; set; }
        }

        internal sealed class TicketNachrichtDto
        {
            public string Id { get; set; }
            public bool FromAdmin { get; set; }
            public string AuthorName { get; set; }
            public string Body { get; set; }
            public DateTimeOffset? CreatedAt { get; set; }
        }

        private sealed class TourenListeDto
        {
            public List<TourDto> Jobs { get; set; }
        }

        private sealed class TourDto
        {
            public string Id { get; set; }
            public string CompanyId { get; set; }
            public string CompanyName { get; set; }
            public string CompanyTag { get; set; }
            public string DriverId { get; set; }
            public string DriverName { get; set; }
            public string Source { get; set; }
            public string Game { get; set; }
            public string FromCity { get; set; }
            public string ToCity { get; set; }
            public string Cargo { get; set; }
            public int WeightKg { get; set; }
            public int DistanceKm { get; set; }
            public double DamagePercent { get; set; }
            public long Revenue { get; set; }
            /// <summary>
            /// GameRevenue is nullable while Revenue is not, so only GameRevenue can tell an absent
            /// value from 0.
            /// </summary>
            public long? GameRevenue { get; set; }
            public int PerKm { get; set; }
            public long TariffRevenue { get; set; }
            public string TariffClass { get; set; }
            public DateTimeOffset? FinishedAt { get; set; }
            public string Note { get; set; }
            public bool Suspicious { get; set; }
        }

        private sealed class NeubewertungDto
        {
            /// <summary>
            /// Before and After are longs; Changed is a separate flag and is not derived from
            /// comparing them here.
            /// </summary>
            public long Before { get; set; }
            public long After { get; set; }
            public bool Changed { get; set; }
        }

        private sealed class AktionenListeDto
        {
            public List<EventDto> Events { get; set; }
        }

        private sealed class AssistentDto
        {
            /// <summary>
            /// With the camelCase policy these map to "antwort" and "ki", and reading accepts any
            /// casing.
            /// </summary>
            public string Antwort { get; set; }
            public bool Ki { get; set; }
        }

        private sealed class AuswertungDto
        {
            public int Month { get; set; }
            public string MonthName { get; set; }
            /// <summary>
            /// These totals are ints; values outside the int range make deserialization throw.
            /// </summary>
            public int Income { get; set; }
            public int Cost { get; set; }
            public int Profit { get; set; }
            public int Entries { get; set; }
            public List<TopfDto> Buckets { get; set; }
            public List<AuswertungszeileDto> Trucks { get; set; }
            public List<AuswertungszeileDto> Drivers { get; set; }
            public List<MonatDto> Months { get; set; }
        }

        private sealed class TopfDto
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public int Income { get; set; }
            public int Cost { get; set; }
            public int Amount { get; set; }
        }

        private sealed class AuswertungszeileDto
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Plate { get; set; }
            public int Income { get; set; }
            public int Cost { get; set; }
            public int Profit { get; set; }
            public int DistanceKm { get; set; }
            public int Jobs { get; set; }
            /// <summary>
            /// Nullable, so a row with no value keeps null instead of 0.0.
            /// </summary>
            public double? ProfitPerKm { get; set; }
        }

        private sealed class MonatDto
        {
            public int Month { get; set; }
            public string Name { get; set; }
        }

        private sealed class FortschrittDto
        {
            /// <summary>
            /// Both are longs; a missing Progress object leaves the award's Progress null rather
            /// than 0 of 0.
            /// </summary>
            public long Value { get; set; }
            public long Target { get; set; }
        }

        private sealed class AuszeichnungenResponse
        {
            public List<AuszeichnungDto> Awards { get; set; }
        }

        private sealed class AuszeichnungDto
        {
            public string Kind { get; set; }
            public string Name { get; set; }
            public string Hint { get; set; }
            public string Icon { get; set; }
            public bool Earned { get; set; }
            /// <summary>
            /// Null when the JSON has no progress object.
            /// </summary>
            public FortschrittDto Progress { get; set; }
        }

        private sealed class MailResponse
        {
            public List<MailDto> Mail { get; set; }
            public int Unread { get; set; }
            public long Outstanding { get; set; }
        }

        private sealed class MailDto
        {
            public string Id { get; set; }
            public string Kind { get; set; }
            public string Status { get; set; }
            public string Sender { get; set; }
            public string Subject { get; set; }
            public string Body { get; set; }
            public long Fine { get; set; }
            /// <summary>
            /// Nullable, so a mail without a due value is told apart from a due value of 0.
            /// </summary>
            public int? DueGame { get; set; }
            public bool IsOpen { get; set; }
            public bool IsOverdue { get; set; }
            public DateTimeOffset? CreatedAt { get; set; }
            public string UserId { get; set; }
	            public string Payer { get; set; }
	            public int Installments { get; set; }
	            public int InstallmentsPaid { get; set; }
	            public long Remaining { get; set; }
	            public bool HasPlan { get; set; }
	            public bool CanInstallments { get; set; }
            public string CompanyName { get; set; }
        }

        private sealed class BankResponse
        {
            public AccountDto Account { get; set; }
            /// <summary>
            /// Balance, CreditLimit and Available are read as sent; nothing here computes one from
            /// the others.
            /// </summary>
            public long Balance { get; set; }
            public long CreditLimit { get; set; }
            public long Available { get; set; }
            public List<CardDto> Cards { get; set; }
            public List<BankTxDto> Transactions { get; set; }
        }

        private sealed class AccountDto
        {
            public string Iban { get; set; }
            public string Holder { get; set; }
        }

        private sealed class CardDto
        {
            public string Id { get; set; }
            public string Kind { get; set; }
            public string Status { get; set; }
            public string Brand { get; set; }
            /// <summary>
            /// Nullable timestamp, null when absent.
            /// </summary>
            public DateTimeOffset? DecideAt { get; set; }
            public string Holder { get; set; }
            /// <summary>
            /// A string, so leading zeros such as "0042" are kept, as they would not be with a
            /// number type.
            /// </summary>
            public string Last4 { get; set; }
            public string ValidThru { get; set; }
            public long CreditLimit { get; set; }
            public string Reason { get; set; }
        }

        private sealed class BankTxDto
        {
            public string Id { get; set; }
            public long Amount { get; set; }
            public string Type { get; set; }
            public string Note { get; set; }
            public string Counterparty { get; set; }
            public string CounterIban { get; set; }
            public DateTimeOffset? CreatedAt { get; set; }
        }

        private sealed class CardApplyResponse
        {
            public bool Pending { get; set; }
            public bool Approved { get; set; }
            /// <summary>
            /// Null when the JSON has no reason; Pending and Approved default to false.
            /// </summary>
            public string Reason { get; set; }
        }

        private sealed class CreditCheckResponse
        {
            public bool Approved { get; set; }
            /// <summary>
            /// Limit and Income are longs and read 0 when absent.
            /// </summary>
            public long Limit { get; set; }
            public long Income { get; set; }
            public string Reason { get; set; }
        }

        private sealed class TagesaufgabenDto
        {
            public string Day { get; set; }
            public List<TagesaufgabeDto> Tasks { get; set; }
        }

        private sealed class TagesaufgabeDto
        {
            public string Key { get; set; }
            public string Text { get; set; }
            public string Unit { get; set; }
            public int Target { get; set; }
            /// <summary>
            /// Progress and Target are plain ints, so a task missing either reads as 0.
            /// </summary>
            public int Progress { get; set; }
            public int Reward { get; set; }
            public bool Done { get; set; }
        }

        private sealed class GoalResponse
        {
            public GoalDto Goal { get; set; }
        }

        private sealed class GoalDto
        {
            /// <summary>
            /// Week is an int and reads 0 when the field is missing.
            /// </summary>
            public int Week { get; set; }
            public string Kind { get; set; }
            public int Target { get; set; }
            public int Reward { get; set; }
            public int Progress { get; set; }
            public bool Done { get; set; }
            public string Text { get; set; }
            public string Unit { get; set; }
        }

        private sealed class ConvoyListResponse
        {
            public List<ConvoyEventDto> Events { get; set; }
        }

        private sealed class ConvoyEventDto
        {
            public string Id { get; set; }
            public string Title { get; set; }
            public string MeetPoint { get; set; }
            public string Route { get; set; }
            public string Note { get; set; }
            public DateTimeOffset? StartsAt { get; set; }
            public string CreatedBy { get; set; }
            /// <summary>
            /// Yes and No are lists of strings, each null when absent.
            /// </summary>
            public List<string> Yes { get; set; }
            public List<string> No { get; set; }
            /// <summary>
            /// A nullable bool, so three states survive deserialization: true, false and no answer
            /// (null).
            /// </summary>
            public bool? MyAnswer { get; set; }
        }

        private sealed class PersonalCalendarResponse
        {
            /// <summary>
            /// Entries deserialize straight into PersonalAppointment with the shared options.
            /// </summary>
            public List<PersonalAppointment> Entries { get; set; }
        }

        private sealed class DirectoryResponse
        {
            public List<DirectoryDto> Companies { get; set; }
            public List<SubstituteDto> Substitutes { get; set; }
            /// <summary>
            /// Null when the response carries no ownApplication object.
            /// </summary>
            public OwnApplicationDto? OwnApplication { get; set; }
            /// <summary>
            /// Nullable so a missing threshold stays apart from a real 0.
            /// </summary>
            public int? VerificationMinJobs { get; set; }
            public int? VerificationMinKm { get; set; }
        }

        private sealed class OwnApplicationDto
        {
            public string? CompanyId { get; set; }
            public bool CompanyDone { get; set; }
            public bool DriverRead { get; set; }
            public string? Note { get; set; }
            public bool NoteRead { get; set; }
            public bool NoteReplyRead { get; set; }
            /// <summary>
            /// Like the other string fields in this class, it is declared nullable and stays null
            /// when absent.
            /// </summary>
            public string? Stellenid { get; set; }
            public string? Vorname { get; set; }
            public string? CompanyName { get; set; }
            public int? Jobs { get; set; }
        }

        private sealed class JobPostingDto
        {
            public string? Id { get; set; }
            public string? Position { get; set; }
            public string? Detail { get; set; }
            /// <summary>
            /// Non-nullable ints, so a posting without these fields reads 0.
            /// </summary>
            public int MinGames { get; set; }
            public int MinKm { get; set; }
            public bool RequireVerified { get; set; }
            public string? Note { get; set; }
            public int Applicants { get; set; }
        }

        private sealed class SubstituteDto
        {
            public string UserId { get; set; }
            public string Name { get; set; }
            public string Discord { get; set; }
            public string Twitch { get; set; }
            public string Country { get; set; }
            public int DistanceKm { get; set; }
            public int Jobs { get; set; }
            public List<SubstituteCompanyDto> Companies { get; set; }
            public bool IsMe { get; set; }
            public bool HasAvatar { get; set; }
            /// <summary>
            /// Declared as DateTime? rather than the DateTimeOffset? used by the other timestamps
            /// in these DTOs.
            /// </summary>
            public DateTime? AvatarUpdatedAt { get; set; }
        }

        private sealed class SubstituteCompanyDto
        {
            public string Name { get; set; }
            public string Tag { get; set; }
            public string Kind { get; set; }
        }

        private sealed class DirectoryDto
        {
            public int Rank { get; set; }
            public string Id { get; set; }
            public string Name { get; set; }
            public string Tag { get; set; }
            public string HomeCity { get; set; }
            public string Purpose { get; set; }
            public int Members { get; set; }
            public int Jobs { get; set; }
            public int DistanceKm { get; set; }
            public long Revenue { get; set; }
            public bool IsMember { get; set; }
            public bool HasApplied { get; set; }
            public string Kind { get; set; }
            public string OwnerName { get; set; }
            public string OwnerId { get; set; }
            public bool Hiring { get; set; }
            public string Spielstil { get; set; }
            public string LevelName { get; set; }
            /// <summary>
            /// A nullable bool, so an absent canApply reads as null and not as false.
            /// </summary>
            public bool? CanApply { get; set; }
            /// <summary>
            /// Nullable list of postings, null when the company sends none.
            /// </summary>
            public List<JobPostingDto>? OpenPostings { get; set; }
        }

        private sealed class ApplicationListResponse
        {
            public List<ApplicationDto> Applications { get; set; }
        }

        private sealed class ApplicationDto
        {
            public string Id { get; set; }
            public UserDto User { get; set; }
            public string Note { get; set; }
            public DateTimeOffset? CreatedAt { get; set; }
            /// <summary>
            /// A nested object, null when the JSON has no rank.
            /// </summary>
            public ApplicationRankDto Rank { get; set; }
        }

        private sealed class ApplicationRankDto
        {
            public string Name { get; set; }
            public int DistanceKm { get; set; }
        }

        private sealed class RedeemResponse
        {
            /// <summary>
            /// Null when the response has no membership object.
            /// </summary>
            public RedeemMembershipDto Membership { get; set; }
        }

        private sealed class RedeemMembershipDto
        {
            public string Role { get; set; }
            public RedeemCompanyDto Company { get; set; }
        }

        private sealed class RedeemCompanyDto
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Tag { get; set; }
        }

        private sealed class FoundResponse
        {
            /// <summary>
            /// Reuses SpeditionDto, so a founded company deserializes with the same shape as the
            /// entries of the company list.
            /// </summary>
            public SpeditionDto Company { get; set; }
            public int Fee { get; set; }
            public FoundBranchDto Branch { get; set; }
            public FoundLoanDto Loan { get; set; }
        }

        private sealed class FoundBranchDto
        {
            public string City { get; set; }
            public string Country { get; set; }
            public int Price { get; set; }
        }

        private sealed class FoundLoanDto
        {
            /// <summary>
            /// All loan figures are ints and read 0 when absent.
            /// </summary>
            public int Total { get; set; }
            public int Rate { get; set; }
            public int Months { get; set; }
            public int IntervalHours { get; set; }
        }

        private sealed class GruendungResponse
        {
            public List<RechtsformDto> Forms { get; set; }
            public List<GruendungLandDto> Countries { get; set; }
            public TermsDto Terms { get; set; }
        }

        private sealed class RechtsformDto
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public int Fee { get; set; }
            public string Hint { get; set; }
            public bool CanInvite { get; set; }
        }

        private sealed class GruendungLandDto
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public List<StadtDto> Cities { get; set; }
        }

        private sealed class StadtDto
        {
            public string Name { get; set; }
            public int Pop { get; set; }
            public int Price { get; set; }
            public int Rate { get; set; }
            public int Total { get; set; }
            public int Monthly { get; set; }
        }

        private sealed class TermsDto
        {
            /// <summary>
            /// A double, unlike the integer terms beside it.
            /// </summary>
            public double Markup { get; set; }
            public int Months { get; set; }
            public int IntervalHours { get; set; }
        }

        private sealed class SpeditionListResponse
        {
            public List<SpeditionDto> Companies { get; set; }
        }

        private sealed class SpeditionDto
        {
            /// <summary>
            /// CompanyRankInfo is deserialized directly, with the same case-insensitive matching.
            /// </summary>
            public CompanyRankInfo CompanyRank { get; set; }
            /// <summary>
            /// An array rather than a list, null when the field is missing.
            /// </summary>
            public string[] Permissions { get; set; }
            public string Id { get; set; }
            public string Name { get; set; }
            public string Tag { get; set; }
            public string Role { get; set; }
            public int MemberCount { get; set; }
            public int JobCount { get; set; }
            public bool Substitute { get; set; }
            public DateTimeOffset? SubstituteUntil { get; set; }
            public long SubstitutePenalty { get; set; }
        }

        private sealed class ApiKeyResponse
        {
            /// <summary>
            /// Read as a plain string, null if absent.
            /// </summary>
            public string Token { get; set; }
        }

        private sealed class ContractListResponse
        {
            public List<ContractDto> Contracts { get; set; }
        }

        private sealed class ContractDto
        {
            public string Id { get; set; }
            public string Game { get; set; }
            public string FromCity { get; set; }
            public string ToCity { get; set; }
            public string Cargo { get; set; }
            public int WeightKg { get; set; }
            public int DistanceKm { get; set; }
            public long Payout { get; set; }
            public long Penalty { get; set; }
            /// <summary>
            /// Nullable, so no deadline is told apart from a deadline of 0.
            /// </summary>
            public int? DeadlineGame { get; set; }
            public string TruckPlate { get; set; }
            public string TrailerPlate { get; set; }
            public string Status { get; set; }
            public string Note { get; set; }
            public bool IsLate { get; set; }
            public string WindowText { get; set; }
            public string WindowState { get; set; }
            /// <summary>
            /// A nested UserDto, null when the contract has no driver object.
            /// </summary>
            public UserDto Driver { get; set; }
            public string NumberText { get; set; }
            public string ConvoyId { get; set; }
            public bool OriginAny { get; set; }
            public string FromCountry { get; set; }
            public string ToCountry { get; set; }
            public string CargoClass { get; set; }
        }

        private sealed class LedgerResponse
        {
            public long Balance { get; set; }
            public string Iban { get; set; }
            public long FleetValue { get; set; }
            public long NetWorth { get; set; }
            public PeriodDto Period { get; set; }
            public long SalariesPaid { get; set; }
            /// <summary>
            /// A nested object of contract counters, null when the field is missing.
            /// </summary>
            public ContractCountsDto Contracts { get; set; }
        }

        private sealed class PeriodDto
        {
            public int Days { get; set; }
            public long Income { get; set; }
            public long Salaries { get; set; }
            public long Penalties { get; set; }
        }

        private sealed class ContractCountsDto
        {
            public int Open { get; set; }
            public int Assigned { get; set; }
            public int Accepted { get; set; }
            public int Delivered { get; set; }
            public int Failed { get; set; }
            /// <summary>
            /// A long, while the counts beside it are ints.
            /// </summary>
            public long OutstandingPayout { get; set; }
        }

        private sealed class LauncherVersionResponse
        {
            public string Version { get; set; }
            public string DiscordAppId { get; set; }
            /// <summary>
            /// A nested object, null when the version response carries no maintenance field.
            /// </summary>
            public ServerWartungDto Maintenance { get; set; }
        }

        private sealed partial class ServerWartungDto
        {
            /// <summary>
            /// Kept as a raw string, so no date parsing happens here.
            /// </summary>
            public string At { get; set; }
            public string Text { get; set; }
            public bool Active { get; set; }
        }
    }
}
