/*
 * Defines the private response shapes that ConvoyApiClient fills with server data. They cover
 * court cases and records, weekly reviews, fuel cards, maintenance plans, market listings,
 * absences, job postings, tenders with bids, Twitch status, policies, league and season tables,
 * events, shift reports and two-factor setup. Each type is only a set of get/set auto-properties
 * with no logic, and being nested and private it is visible only inside ConvoyApiClient. Several
 * shapes are reused inside others: FallDto and AkteDto appear in three court responses, SaisonDto
 * in two season responses, and LigaAbzeichenDto in both league rows and company rows.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks.Sources;

namespace SyvaVex
{
    /// <summary>
    /// Der Client des Convoy-Servers.
    /// </summary>
    public sealed partial class ConvoyApiClient : IDisposable
    {
        // ---- Antwortformen --------------------------------------------------------------------

        private sealed partial class ProfileDto
        {
            /// <summary>
            /// Both update timestamps are nullable DateTime, which carries no UTC offset. Null
            /// keeps a missing time distinct from DateTime.MinValue, which a plain DateTime would
            /// hold by default.
            /// </summary>
            public DateTime? AvatarUpdatedAt { get; set; }
            /// <summary>
            /// HasBannerImage and HasBackdrop are plain bools, so an unset value reads false,
            /// exactly like an explicit false.
            /// </summary>
            public bool HasBannerImage { get; set; }
            public DateTime? BannerUpdatedAt { get; set; }
            /// <summary>
            /// Appearance is nullable, so code reading a profile has to check for null before using
            /// it.
            /// </summary>
            public AppearanceDesign? Appearance { get; set; }
            public bool HasBackdrop { get; set; }
            public DateTime? BackdropUpdatedAt { get; set; }
        }

        /// <summary>
        /// Holds a list of VerhandlungZeileDto entries together with status flags and an optional
        /// FallDto and AkteDto. The same two nested types also appear in RechtResponse and
        /// RechtAktionResponse, so changing either shape affects all three replies.
        /// </summary>
        private sealed class VerhandlungDto
        {
            /// <summary>
            /// Messages is a nullable list, so readers must treat null and an empty list alike when
            /// there are no entries.
            /// </summary>
            public List<VerhandlungZeileDto>? Messages { get; set; }
            /// <summary>
            /// Turns and MaxTurns are independent ints that both read 0 when unset, so a missing
            /// limit and a limit of zero look the same.
            /// </summary>
            public int Turns { get; set; }
            public int MaxTurns { get; set; }
            public bool GrandTrial { get; set; }
            public bool Open { get; set; }
            /// <summary>
            /// Open, Finished and Decided are separate bools rather than one status value, so any
            /// combination of them can occur in an instance.
            /// </summary>
            public bool Finished { get; set; }
            public string? CaseNumber { get; set; }
            public string? Judge { get; set; }
            public string? Prosecutor { get; set; }
            public string? Room { get; set; }
            public bool Ki { get; set; }
            public bool Decided { get; set; }
            public FallDto? Case { get; set; }
            public AkteDto? Record { get; set; }
        }

        /// <summary>
        /// Only Id is annotated nullable. Role and Body still start as null until assigned, because
        /// a reference-type auto-property without an initializer always does.
        /// </summary>
        private sealed class VerhandlungZeileDto
        {
            public string? Id { get; set; }
            public string Role { get; set; }
            public string Body { get; set; }
            /// <summary>
            /// CreatedAt is a non-nullable DateTimeOffset, so an unset value is
            /// DateTimeOffset.MinValue rather than null, and such entries come first when sorted by
            /// time.
            /// </summary>
            public DateTimeOffset CreatedAt { get; set; }
        }

        /// <summary>
        /// Pending is a count stored next to the Cases list. The type does not tie it to
        /// Cases.Count, so the two values can differ.
        /// </summary>
        private sealed class RechtResponse
        {
            public List<FallDto>? Cases { get; set; }
            public AkteDto? Record { get; set; }
            public string UserId { get; set; }
            public int Pending { get; set; }
        }

        private sealed class RechtAktionResponse
        {
            /// <summary>
            /// Case and Record are both nullable, so a reply may carry either one, both or neither.
            /// </summary>
            public FallDto? Case { get; set; }
            public AkteDto? Record { get; set; }
        }

        private sealed class AkteDto
        {
            public int Points { get; set; }
            /// <summary>
            /// BanUntilGame is int?, so a missing value stays null instead of collapsing to 0 as
            /// Points does. BanActive and BanUntilText are stored separately and are not derived
            /// from it here.
            /// </summary>
            public int? BanUntilGame { get; set; }
            public bool BanActive { get; set; }
            public string BanUntilText { get; set; }
            public bool LicenceAtRisk { get; set; }
        }

        /// <summary>
        /// The largest shape in the file, used directly in VerhandlungDto and RechtAktionResponse
        /// and as a list in RechtResponse. Money amounts such as Claim, Fine, FinalFine and
        /// CompanyFine are long, while Points, BanDays and SpeedKmh are int.
        /// </summary>
        private sealed class FallDto
        {
            public string? CountryName { get; set; }
            public bool Abroad { get; set; }
            public string Id { get; set; }
            public string UserId { get; set; }
            public string DriverName { get; set; }
            public string Status { get; set; }
            public string SeverityName { get; set; }
            public string? Party { get; set; }
            public string? PartyName { get; set; }
            public string? Plaintiff { get; set; }
            public string? Court { get; set; }
            public string? City { get; set; }
            public int SpeedKmh { get; set; }
            public double DamagePercent { get; set; }
            public bool CrashFine { get; set; }
            public string GameAtText { get; set; }
            public string? Statement { get; set; }
            /// <summary>
            /// A long holds up to 9,223,372,036,854,775,807, so an amount such as 3,000,000,000
            /// fits here but would exceed int's limit of 2,147,483,647.
            /// </summary>
            public long Claim { get; set; }
            public long Fine { get; set; }
            public int Points { get; set; }
            public int BanDays { get; set; }
            /// <summary>
            /// DueGame is int?, so a case without a due game keeps null rather than reading 0.
            /// </summary>
            public int? DueGame { get; set; }
            /// <summary>
            /// HearingAt and HearingClosesAt are nullable, so a case without a scheduled hearing
            /// carries null instead of MinValue. HearingText is a separate string and is not
            /// computed from these values.
            /// </summary>
            public DateTimeOffset? HearingAt { get; set; }
            public string? HearingText { get; set; }
            public DateTimeOffset? HearingClosesAt { get; set; }
            public string? Plea { get; set; }
            public string? Verdict { get; set; }
            public long FinalFine { get; set; }
            public long FinalClaim { get; set; }
            public int DayUnits { get; set; }
            public int DayRate { get; set; }
            public string FineText { get; set; }
            public long CompanyFine { get; set; }
            public long FinalCompanyFine { get; set; }
            public bool Acquitted { get; set; }
            public bool InAbsentia { get; set; }
            public DateTimeOffset? DecidedAt { get; set; }
            public DateTimeOffset? CreatedAt { get; set; }
            /// <summary>
            /// CanReact, CanAppear, HearingOpen, HearingMissed and NeedsAction are five independent
            /// bools held as received. None of them is computed from the dates or from Status in
            /// this type.
            /// </summary>
            public bool CanReact { get; set; }
            public bool CanAppear { get; set; }
            public bool HearingOpen { get; set; }
            public bool HearingMissed { get; set; }
            public bool NeedsAction { get; set; }
        }

        private sealed class RueckblickDto
        {
            /// <summary>
            /// Review and Announcement are both nullable, so next to the Fresh flag a reply can
            /// carry either of them, both or neither.
            /// </summary>
            public RueckblickReviewDto? Review { get; set; }
            public bool Fresh { get; set; }
            public RueckblickAnsageDto? Announcement { get; set; }
        }

        private sealed class RueckblickReviewDto
        {
            public string Id { get; set; }
            public string Week { get; set; }
            public int Jobs { get; set; }
            public int Km { get; set; }
            /// <summary>
            /// Revenue and PrevRevenue are int here, while GlobalDriverDto, ShiftDto and VerlaufDto
            /// use long for Revenue, so this shape is limited to 2,147,483,647.
            /// </summary>
            public int Revenue { get; set; }
            public int Place { get; set; }
            public int Total { get; set; }
            /// <summary>
            /// No difference is stored. A reader comparing Jobs 12 with PrevJobs 9 has to compute
            /// the +3 itself.
            /// </summary>
            public int PrevJobs { get; set; }
            public int PrevKm { get; set; }
            public int PrevRevenue { get; set; }
        }

        private sealed class RueckblickAnsageDto
        {
            public string? Title { get; set; }
            public string? Text { get; set; }
            /// <summary>
            /// Speech is not annotated nullable, unlike Title and Text, but it still starts as null
            /// until it is assigned.
            /// </summary>
            public string Speech { get; set; }
        }

        private sealed class TankkarteDto
        {
            /// <summary>
            /// Active is nullable and Chains is a nullable list, so readers must handle both null
            /// and an empty list.
            /// </summary>
            public AktiveKarteDto? Active { get; set; }
            public List<KetteDto>? Chains { get; set; }
        }

        private sealed class AktiveKarteDto
        {
            public string Chain { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// StartedAt and NextDueAt are non-nullable, so an unset value reads
            /// DateTimeOffset.MinValue. This differs from PoliceDto, where NextDueAt is nullable.
            /// </summary>
            public DateTimeOffset StartedAt { get; set; }
            public DateTimeOffset NextDueAt { get; set; }
            public int Liter { get; set; }
            public int Gespart { get; set; }
            public int Gebuehren { get; set; }
        }

        private sealed class KetteDto
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public int DiscountCents { get; set; }
            public int Fee { get; set; }
            public string? Text { get; set; }
        }

        private sealed class WartungAntwort
        {
            /// <summary>
            /// Plan is nullable, so a reply without it leaves null rather than an empty list.
            /// </summary>
            public List<WartungDto>? Plan { get; set; }
        }

        private sealed class WartungDto
        {
            public string Id { get; set; }
            public string Brand { get; set; }
            public string Model { get; set; }
            public string Plate { get; set; }
            public string? DriverName { get; set; }
            public int OdometerKm { get; set; }
            public int Condition { get; set; }
            /// <summary>
            /// NextServiceKm, ServiceInKm and ServiceOverdue are stored as received. The type does
            /// not compute one from another or from OdometerKm, so readers cannot assume they
            /// agree.
            /// </summary>
            public int NextServiceKm { get; set; }
            public int ServiceInKm { get; set; }
            public bool ServiceOverdue { get; set; }
            public int ServiceCost { get; set; }
        }

        private sealed class MarktAntwort
        {
            public List<AnzeigeDto>? Listings { get; set; }
        }

        private sealed class AnzeigeDto
        {
            public string Id { get; set; }
            public string Kind { get; set; }
            public string SellerName { get; set; }
            public bool Own { get; set; }
            public int Price { get; set; }
            public string? Note { get; set; }
            /// <summary>
            /// Vehicle is nullable, so a listing can arrive without vehicle details. Own is a plain
            /// bool that reads false when unset.
            /// </summary>
            public AnzeigeFahrzeugDto? Vehicle { get; set; }
        }

        /// <summary>
        /// Repeats Brand, Model, Plate, OdometerKm and Condition from WartungDto but is a separate
        /// type, so a change to one does not carry over to the other.
        /// </summary>
        private sealed class AnzeigeFahrzeugDto
        {
            public string Brand { get; set; }
            public string Model { get; set; }
            public string Plate { get; set; }
            public int OdometerKm { get; set; }
            public int Condition { get; set; }
            /// <summary>
            /// ListPrice sits on the vehicle, separate from the listing's own Price. Both are int
            /// and neither is derived from the other.
            /// </summary>
            public int ListPrice { get; set; }
        }

        private sealed class UrlaubAntwort
        {
            public List<UrlaubDto>? Absences { get; set; }
        }

        private sealed class UrlaubDto
        {
            public string Id { get; set; }
            public string UserId { get; set; }
            public string? DisplayName { get; set; }
            /// <summary>
            /// FromAt and ToAt are non-nullable and read MinValue when unset. The type does not
            /// require FromAt to come before ToAt.
            /// </summary>
            public DateTimeOffset FromAt { get; set; }
            public DateTimeOffset ToAt { get; set; }
            public string? Note { get; set; }
        }

        private sealed class StellenAntwort
        {
            public List<StelleDto>? Stellen { get; set; }
        }

        private sealed class StelleDto
        {
            public string Id { get; set; }
            public string CompanyId { get; set; }
            public string Title { get; set; }
            public string? Text { get; set; }
            /// <summary>
            /// Slots and Open are independent, so a posting can report free slots while Open is
            /// false, or the reverse.
            /// </summary>
            public int Slots { get; set; }
            public bool Open { get; set; }
            public string? CompanyName { get; set; }
            public string? CompanyTag { get; set; }
            public string? HomeCity { get; set; }
            public string? Pay { get; set; }
            public bool HasApplied { get; set; }
        }

        private sealed class AusschreibungAntwort
        {
            public List<AusschreibungDto>? Ausschreibungen { get; set; }
        }

        private sealed class AusschreibungDto
        {
            public string Id { get; set; }
            public string CompanyId { get; set; }
            public string? CompanyName { get; set; }
            public string FromCity { get; set; }
            public string ToCity { get; set; }
            public string Cargo { get; set; }
            public int WeightKg { get; set; }
            public int DistanceKm { get; set; }
            public string? Note { get; set; }
            public string Status { get; set; }
            public int Bids { get; set; }
            /// <summary>
            /// MyBid and AwardAmount are long?, so having no bid or no award stays null rather than
            /// 0. Bids is a plain count and is not kept equal to Gebote.Count.
            /// </summary>
            public long? MyBid { get; set; }
            public bool IsMine { get; set; }
            public string? WinnerName { get; set; }
            public long? AwardAmount { get; set; }
            public List<GebotDto>? Gebote { get; set; }
        }

        private sealed class GebotDto
        {
            public string Id { get; set; }
            public string CompanyId { get; set; }
            public string? CompanyName { get; set; }
            /// <summary>
            /// Amount is long, matching the long? type of MyBid and AwardAmount in
            /// AusschreibungDto.
            /// </summary>
            public long Amount { get; set; }
            public string? Note { get; set; }
        }

        private sealed class SupportPaketAntwortDto
        {
            public string Id { get; set; }
            /// <summary>
            /// Kennung is not annotated nullable here, whereas SupportResponse declares its Kennung
            /// as nullable.
            /// </summary>
            public string Kennung { get; set; }
        }

        // --- Twitch & Support ---

        private sealed class TwitchDto
        {
            /// <summary>
            /// Configured, the nullable Channel and the nullable Hint are independent, so a reply
            /// can carry Configured true with no Channel.
            /// </summary>
            public bool Configured { get; set; }
            public TwitchKanalDto? Channel { get; set; }
            public string? Hint { get; set; }
        }

        private sealed class TwitchKanalDto
        {
            public string Login { get; set; }
            public string Name { get; set; }
            public bool Live { get; set; }
            public int Viewers { get; set; }
            public int Followers { get; set; }
            public string? Title { get; set; }
            public string? Game { get; set; }
        }

        // --- Policen ---

        private sealed class PolicenResponse
        {
            /// <summary>
            /// Policies is a nullable list, so a reply without it yields null rather than an empty
            /// list.
            /// </summary>
            public List<PoliceDto>? Policies { get; set; }
        }

        private sealed class PoliceDto
        {
            public string Kind { get; set; }
            public string Name { get; set; }
            public int Premium { get; set; }
            public int Cover { get; set; }
            public string Text { get; set; }
            public bool Active { get; set; }
            /// <summary>
            /// Since and NextDueAt are nullable, so an inactive policy can carry null for both
            /// instead of MinValue.
            /// </summary>
            public DateTimeOffset? Since { get; set; }
            public DateTimeOffset? NextDueAt { get; set; }
        }

        // --- Liga & Saisons ---

        private sealed class LigaAbzeichenDto
        {
            /// <summary>
            /// Used for the Awards lists of both LigaZeileDto and GlobalCompanyDto, so changing it
            /// affects both tables.
            /// </summary>
            public string Medal { get; set; }
            public string SeasonName { get; set; }
        }

        private sealed class LigaResponse
        {
            /// <summary>
            /// Current and Last are both nullable, so a reply can lack a running league, a finished
            /// one, or both.
            /// </summary>
            public LigaAktuellDto? Current { get; set; }
            public LigaLetzteDto? Last { get; set; }
        }

        /// <summary>
        /// Repeats the five members of SaisonDto and adds Standings, but it is a separate type, so
        /// the two do not share changes.
        /// </summary>
        private sealed class LigaAktuellDto
        {
            public string Name { get; set; }
            public DateTime StartsAt { get; set; }
            public DateTime EndsAt { get; set; }
            /// <summary>
            /// DaysLeft is stored as received and is not computed from EndsAt. StartsAt and EndsAt
            /// are DateTime values with no offset.
            /// </summary>
            public int DaysLeft { get; set; }
            public bool Started { get; set; }
            public List<LigaZeileDto>? Standings { get; set; }
        }

        private sealed class LigaZeileDto
        {
            public int Place { get; set; }
            public string Id { get; set; }
            public string Name { get; set; }
            public string? Tag { get; set; }
            public int DistanceKm { get; set; }
            public int Jobs { get; set; }
            public int Drivers { get; set; }
            public List<LigaAbzeichenDto>? Awards { get; set; }
        }

        private sealed class LigaLetzteDto
        {
            public string Name { get; set; }
            public List<LigaSiegerDto>? Winners { get; set; }
        }

        /// <summary>
        /// Differs from SaisonSiegerDto by the extra Tag and Drivers members, so the two winner
        /// lists cannot be used interchangeably.
        /// </summary>
        private sealed class LigaSiegerDto
        {
            public int Place { get; set; }
            public string Medal { get; set; }
            public string Name { get; set; }
            public string? Tag { get; set; }
            public int DistanceKm { get; set; }
            public int Jobs { get; set; }
            public int Drivers { get; set; }
        }

        // --- Fahrer-/Firmen-Tabelle ---

        private sealed class GlobalDriversResponse
        {
            public List<GlobalDriverDto>? Drivers { get; set; }
            /// <summary>
            /// Season is the same SaisonDto used by SaisonResponse.Current, and it is nullable here
            /// as well.
            /// </summary>
            public SaisonDto? Season { get; set; }
        }

        private sealed class SaisonDto
        {
            public string Name { get; set; }
            public DateTime StartsAt { get; set; }
            public DateTime EndsAt { get; set; }
            public int DaysLeft { get; set; }
            public bool Started { get; set; }
        }

        private sealed class SaisonResponse
        {
            public SaisonDto? Current { get; set; }
            public LetzteSaisonDto? Last { get; set; }
        }

        private sealed class LetzteSaisonDto
        {
            public string Name { get; set; }
            public List<SaisonSiegerDto>? Winners { get; set; }
        }

        private sealed class SaisonSiegerDto
        {
            public int Place { get; set; }
            public string Medal { get; set; }
            public string Name { get; set; }
            public int DistanceKm { get; set; }
            public int Jobs { get; set; }
        }

        private sealed class GlobalDriverDto
        {
            public int Place { get; set; }
            public string UserId { get; set; }
            public string Name { get; set; }
            public bool Npc { get; set; }
            public bool IsAdmin { get; set; }
            public string? Company { get; set; }
            public string? CompanyTag { get; set; }
            public string? Accent { get; set; }
            public string? Motto { get; set; }
            public bool HasAvatar { get; set; }
            /// <summary>
            /// SupporterTier is a plain int that reads 0 when unset, so a missing tier looks the
            /// same as tier zero.
            /// </summary>
            public int SupporterTier { get; set; }
            public DateTime? AvatarUpdatedAt { get; set; }
            /// <summary>
            /// ShowcaseAward, ShowcaseIcon and ShowcaseName are three independent nullable strings,
            /// and any subset of them may be null.
            /// </summary>
            public string? ShowcaseAward { get; set; }
            public string? ShowcaseIcon { get; set; }
            public string? ShowcaseName { get; set; }
            public string Rank { get; set; }
            public int Jobs { get; set; }
            public int DistanceKm { get; set; }
            /// <summary>
            /// Revenue is long here, unlike the int Revenue in RueckblickReviewDto.
            /// </summary>
            public long Revenue { get; set; }
        }

        private sealed class GlobalCompaniesResponse
        {
            public List<GlobalCompanyDto>? Companies { get; set; }
        }

        private sealed class GlobalCompanyDto
        {
            public string FahrArt { get; set; }
            public int Place { get; set; }
            public string Id { get; set; }
            public string Name { get; set; }
            public string? Tag { get; set; }
            public int Members { get; set; }
            public int Jobs { get; set; }
            public int DistanceKm { get; set; }
            public long Revenue { get; set; }
            public int Level { get; set; }
            public string LevelName { get; set; }
            /// <summary>
            /// LevelProgress is a double with no range enforced here. NextLevelName and NextLevelKm
            /// are nullable independently, so the type does not force them to be null together.
            /// </summary>
            public double LevelProgress { get; set; }
            public string? NextLevelName { get; set; }
            public int? NextLevelKm { get; set; }
            public List<LigaAbzeichenDto>? Awards { get; set; }
        }

        // --- Event ---

        private sealed class EventResponse
        {
            public EventDto? Event { get; set; }
        }

        private sealed class EventDto
        {
            public string Id { get; set; }
            public string Title { get; set; }
            public string? Description { get; set; }
            public string? CargoMatch { get; set; }
            public string? CargoNames { get; set; }
            /// <summary>
            /// Multiplier is a double that reads 0 when unset. A reader applying it as a factor
            /// would turn 500 into 0 rather than leave it at 500.
            /// </summary>
            public double Multiplier { get; set; }
            /// <summary>
            /// StartsAt and EndsAt are DateTime with no offset, so comparing them with
            /// DateTimeOffset values elsewhere needs a conversion.
            /// </summary>
            public DateTime StartsAt { get; set; }
            public DateTime EndsAt { get; set; }
        }

        private sealed class ShiftResponse
        {
            /// <summary>
            /// Report is nullable and Posted is a separate flag, so Posted can be true or false
            /// whether or not a Report is present.
            /// </summary>
            public ShiftDto? Report { get; set; }
            public bool Posted { get; set; }
        }

        private sealed class ShiftDto
        {
            public int Jobs { get; set; }
            public int DistanceKm { get; set; }
            public long Revenue { get; set; }
            public long Wage { get; set; }
            public double AvgDamage { get; set; }
        }

        private sealed class VerlaufResponse
        {
            /// <summary>
            /// Weeks is a nullable list, so readers must treat null and empty alike.
            /// </summary>
            public List<VerlaufDto>? Weeks { get; set; }
        }

        private sealed class VerlaufDto
        {
            public string Label { get; set; }
            public int Jobs { get; set; }
            public int DistanceKm { get; set; }
            public long Revenue { get; set; }
        }

        private sealed class SupportResponse
        {
            /// <summary>
            /// Ok and the nullable Kennung are independent, so a reply with Ok true may still have
            /// no Kennung.
            /// </summary>
            public bool Ok { get; set; }
            public string? Kennung { get; set; }
        }

        // --- Zwei-Faktor-Anmeldung ---

        private sealed class ZweiFaktorDto
        {
            public bool Enabled { get; set; }
            /// <summary>
            /// EnabledAt is nullable, so it stays null while two-factor sign-in is off.
            /// RecoveryLeft reads 0 when unset.
            /// </summary>
            public DateTimeOffset? EnabledAt { get; set; }
            public int RecoveryLeft { get; set; }
        }

        private sealed class ZweiFaktorStartDto
        {
            /// <summary>
            /// Secret and Otpauth are not annotated nullable, but both start as null until they are
            /// assigned.
            /// </summary>
            public string Secret { get; set; }
            public string Otpauth { get; set; }
        }

        private sealed class ZweiFaktorAktivDto
        {
            public bool Ok { get; set; }
            /// <summary>
            /// RecoveryCodes is nullable, so a reply without codes yields null rather than an empty
            /// list, whatever Ok says.
            /// </summary>
            public List<string>? RecoveryCodes { get; set; }
        }
    }
}
