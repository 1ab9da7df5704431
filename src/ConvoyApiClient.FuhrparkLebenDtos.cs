/*
 * Declares the private nested data classes of ConvoyApiClient that give typed shapes to JSON
 * payloads. They cover the account and memberships, company settings, jobs and statistics, members
 * and ranks, announcements, obligations and loans, fleet and catalog, supporter offers, friends,
 * events and calendar, map choices, customers, the game clock, driver needs, and statements. Each
 * class here declares only public settable properties, so a serializer such as System.Text.Json
 * can fill it. Several shapes nest inside others, notably UserDto, StandingDto, TotalsDto,
 * RestDto, CatalogDto and ClockResponse, so editing one changes every payload that contains it. A
 * property without an initializer keeps its type default when its key is absent: null for strings,
 * lists and nullable values, and 0 or false otherwise.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SyvaVex;

public sealed partial class ConvoyApiClient : IDisposable
{
    /// <summary>
    /// Carries a single ClientId string, which stays null if the payload lacks it, so a caller must
    /// check it before use.
    /// </summary>
    private sealed class SpotifyMetaResponse
    {
        public string ClientId { get; set; }
    }
    /// <summary>
    /// VerificationRequired is bool?, so a missing or null key reads as null rather than false.
    /// This lets a caller tell "not stated" apart from an explicit false.
    /// </summary>
    private sealed class MeResponse
    {
        public UserDto? User { get; set; }
        /// <summary>
        /// Memberships is null, not empty, when the key is absent. Each entry's Company may also be
        /// null, so both levels need checks before looping or dereferencing.
        /// </summary>
        public List<MembershipDto> Memberships { get; set; }
        public bool? VerificationRequired { get; set; }
    }
    /// <summary>
    /// Shared by MeResponse, JobDto, StandingDto, RankStandingDto, TruckDto and RigDto, so adding
    /// or renaming a property here changes all of them. IsAdmin and IsModerator read false when
    /// absent, while EmailVerified keeps null for that case.
    /// </summary>
    private sealed class UserDto
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsModerator { get; set; }
        public bool? EmailVerified { get; set; }
        public SupporterDto? Supporter { get; set; }
    }
    /// <summary>
    /// Tier is a plain int and reads 0 when absent. Name, Short and ColorKey stay null unless the
    /// payload supplies them.
    /// </summary>
    private sealed class SupporterDto
    {
        public int Tier { get; set; }
        public string Name { get; set; }
        public string Short { get; set; }
        public string ColorKey { get; set; }
    }
    /// <summary>
    /// MembershipDto.Role and CompanyDto.Role are separate properties filled from separate places
    /// in the payload, so they can differ for the same company.
    /// </summary>
    private sealed class MembershipDto
    {
        public string Role { get; set; }
        public CompanyDto? Company { get; set; }
    }
    /// <summary>
    /// Reused by MembershipDto and CompanyResponse, so both payloads fill the same settings fields.
    /// </summary>
    private sealed class CompanyDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Tag { get; set; }
        public string HomeCity { get; set; }
        public string Purpose { get; set; }
        public string Role { get; set; }
        public int MemberCount { get; set; }
        public int JobCount { get; set; }
        /// <summary>
        /// These three toggles start as true, unlike every other bool in this file. A company
        /// object that sets only the Verpflegung flag to false yields VerpflegungAn false, PannenAn
        /// true and LenkzeitAn true.
        /// </summary>
        public bool VerpflegungAn { get; set; } = true;
        public bool PannenAn { get; set; } = true;
        public bool LenkzeitAn { get; set; } = true;
        /// <summary>
        /// HasDiscordWebhook is read as its own value. Nothing here ties it to whether
        /// DiscordWebhookUrl is null or empty.
        /// </summary>
        public bool HasDiscordWebhook { get; set; }
        public string DiscordWebhookUrl { get; set; }
        public KindDto? Kind { get; set; }
    }
    private sealed class KindDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Wraps one company, which is null when the payload carries none.
    /// </summary>
    private sealed class CompanyResponse
    {
        public CompanyDto? Company { get; set; }
    }

    /// <summary>
    /// Total is read independently of Items, so code must not assume Total equals Items.Count.
    /// </summary>
    private sealed class JobListResponse
    {
        public List<JobDto> Items { get; set; }
        public int Total { get; set; }
    }
    private sealed class JobDto
    {
        public string Id { get; set; }
        public string Game { get; set; }
        public string Source { get; set; }
        public string FromCity { get; set; }
        public string ToCity { get; set; }
        public string Cargo { get; set; }
        public int WeightKg { get; set; }
        public int DistanceKm { get; set; }
        public double DamagePercent { get; set; }
        /// <summary>
        /// Revenue is a non-nullable long and reads 0 when absent. CompanyIncome and GameRevenue
        /// are long?, so null marks a missing value and stays distinct from an actual 0.
        /// </summary>
        public long Revenue { get; set; }
        public long? CompanyIncome { get; set; }
        public long? GameRevenue { get; set; }
        public string Truck { get; set; }
        /// <summary>
        /// Both timestamps are DateTimeOffset?, which keeps the offset given in the payload and is
        /// null when the time is not supplied.
        /// </summary>
        public DateTimeOffset? FinishedAt { get; set; }
        public DateTimeOffset? StartedAt { get; set; }
        public UserDto? Driver { get; set; }
        public string? FleetTruckPlate { get; set; }
        public string? FleetTrailerPlate { get; set; }
        /// <summary>
        /// FuelCost and StyleScore are int?, so a job without these figures reads null rather than
        /// 0.
        /// </summary>
        public int? FuelCost { get; set; }
        public int? StyleScore { get; set; }
        public string Photo { get; set; }
    }

    /// <summary>
    /// Totals and Period share TotalsDto, and PerDriver shares StandingDto with
    /// LeaderboardDto.Entries. Ranking uses RankStandingDto, whose Rank is a string name with a
    /// separate int Place; StandingDto.Rank is an int.
    /// </summary>
    private sealed class StatsResponse
    {
        public TotalsDto? Totals { get; set; }
        public TotalsDto? Period { get; set; }
        public LeaderboardDto? Leaderboard { get; set; }
        public List<StandingDto> PerDriver { get; set; }
        public List<RankStandingDto> Ranking { get; set; }
        public List<MonthlyDto> Monthly { get; set; }
        public List<DailyDto> Daily { get; set; }
    }
    /// <summary>
    /// Label is a display string, not a parsed date. IsToday comes from the payload rather than
    /// being computed here.
    /// </summary>
    private sealed class DailyDto
    {
        public string Label { get; set; }
        public int Jobs { get; set; }
        public long Revenue { get; set; }
        public bool IsToday { get; set; }
    }
    /// <summary>
    /// Jobs and DistanceKm are int while Revenue is long. AvgDamage and AvgStyle are doubles and
    /// read 0 when absent.
    /// </summary>
    private sealed class TotalsDto
    {
        public int Jobs { get; set; }
        public int DistanceKm { get; set; }
        public long Revenue { get; set; }
        public double AvgDamage { get; set; }
        public double AvgStyle { get; set; }
    }
    private sealed class LeaderboardDto
    {
        /// <summary>
        /// Month is a string here, unlike the int Month fields in MonthsResponse, MonthDto and the
        /// statement responses.
        /// </summary>
        public string Month { get; set; }
        public List<StandingDto> Entries { get; set; }
    }
    private sealed class StandingDto
    {
        public int Rank { get; set; }
        public UserDto? Driver { get; set; }
        public int DistanceKm { get; set; }
        public int Jobs { get; set; }
        public long Revenue { get; set; }
    }
    /// <summary>
    /// Members is null when absent, so callers need a null check before iterating.
    /// </summary>
    private sealed class MemberListResponse
    {
        public List<MemberDto> Members { get; set; }
    }
    /// <summary>
    /// The same Jobs, DistanceKm and Revenue trio as TotalsDto, keyed by a string Month label.
    /// </summary>
    private sealed class MonthlyDto
    {
        public string Month { get; set; }
        public int Jobs { get; set; }
        public int DistanceKm { get; set; }
        public long Revenue { get; set; }
    }
    /// <summary>
    /// Level, ToNext and Progress are read as given. Nothing here recomputes Progress from ToNext
    /// or checks its range.
    /// </summary>
    private sealed class RankStandingDto
    {
        public int Place { get; set; }
        public UserDto? Driver { get; set; }
        public string Rank { get; set; }
        public int Level { get; set; }
        public int DistanceKm { get; set; }
        public int ToNext { get; set; }
        public double Progress { get; set; }
    }

    /// <summary>
    /// CompanyRank (CompanyRankInfo?) and Rank (MemberRankDto?) are two distinct nullable objects.
    /// Permissions is a string array that stays null, not empty, when absent.
    /// </summary>
    private sealed class MemberDto
    {
        public CompanyRankInfo? CompanyRank { get; set; }
        public string[] Permissions { get; set; }
        public string UserId { get; set; }
        public string DisplayName { get; set; }
        public string Role { get; set; }
        public int Jobs { get; set; }
        public int DistanceKm { get; set; }
        public long Revenue { get; set; }
        public MemberRankDto? Rank { get; set; }
        public MemberLiveDto? Live { get; set; }
        public string Motto { get; set; }
        public string Accent { get; set; }
        public bool HasAvatar { get; set; }
        /// <summary>
        /// These dates are DateTime?, unlike the DateTimeOffset values used for jobs and
        /// announcements. Comparing the two kinds needs an explicit conversion.
        /// </summary>
        public DateTime? AvatarUpdatedAt { get; set; }
        public bool Substitute { get; set; }
        public bool IsAdmin { get; set; }
        public int SupporterTier { get; set; }
        /// <summary>
        /// WageMode, WageValue and WageMonthly are stored independently. Nothing here derives the
        /// monthly figure from the mode and value.
        /// </summary>
        public string WageMode { get; set; }
        public double WageValue { get; set; }
        public int WageMonthly { get; set; }
        public DateTime? ProbationUntil { get; set; }
        public DateTime? AbsentUntil { get; set; }
        public DateTime? SubstituteUntil { get; set; }
    }
    /// <summary>
    /// Live is null on MemberDto when no live data is sent. When present, Parked and Refueling
    /// default to false.
    /// </summary>
    private sealed class MemberLiveDto
    {
        public string Truck { get; set; }
        public bool Parked { get; set; }
        public bool Refueling { get; set; }
    }
    /// <summary>
    /// Next is nullable, so the next rank can be missing. Xp, ToNext and Progress are taken as
    /// delivered, and CleanRate is an int.
    /// </summary>
    private sealed class MemberRankDto
    {
        public string Name { get; set; }
        public int Level { get; set; }
        public int Xp { get; set; }
        public int ToNext { get; set; }
        public double Progress { get; set; }
        public NextDto? Next { get; set; }
        public int Jobs { get; set; }
        public int DistanceKm { get; set; }
        public int Offences { get; set; }
        public int OnTimeJobs { get; set; }
        public int CleanRate { get; set; }
        public int AvgDistanceKm { get; set; }
    }
    /// <summary>
    /// Holds the name and the Xp figure of the rank after the current one.
    /// </summary>
    private sealed class NextDto
    {
        public string Name { get; set; }
        public int Xp { get; set; }
    }
    /// <summary>
    /// Wraps the announcement list, which stays null when the key is missing.
    /// </summary>
    private sealed class DurchsagenAntwort
    {
        public List<DurchsageDto> Durchsagen { get; set; }
    }

    /// <summary>
    /// CreatedAt is nullable, so sorting or formatting announcements by time must handle null.
    /// </summary>
    private sealed class DurchsageDto
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
    }
    /// <summary>
    /// Week and Month each carry their own Total next to the top-level Total. All three are read as
    /// delivered; no relation between them is enforced here.
    /// </summary>
    private sealed class ObligationsResponse
    {
        public GroupDto? Week { get; set; }
        public GroupDto? Month { get; set; }
        public long Total { get; set; }
    }
    private sealed class GroupDto
    {
        public List<ObligationDto> Items { get; set; }
        public long Total { get; set; }
    }
    /// <summary>
    /// Kind is a string here, not the KindDto used on CompanyDto. DueGame and DaysLeft are ints,
    /// and DueText is a ready-made display string.
    /// </summary>
    private sealed class ObligationDto
    {
        public string Kind { get; set; }
        public string Label { get; set; }
        public string Detail { get; set; }
        public long Amount { get; set; }
        public int DueGame { get; set; }
        public string DueText { get; set; }
        public int DaysLeft { get; set; }
        public bool Estimated { get; set; }
    }
    /// <summary>
    /// Money fields are int, not long. DurationDays is int?, so a null value is distinct from a
    /// duration of 0. NextDueAt is null when no date is sent.
    /// </summary>
    private sealed class LoanDto
    {
        public string Id { get; set; }
        public string Note { get; set; }
        public string TruckPlate { get; set; }
        public int Principal { get; set; }
        public int Remaining { get; set; }
        public int MonthlyRate { get; set; }
        public int Months { get; set; }
        public int PaidMonths { get; set; }
        public string Status { get; set; }
        public DateTimeOffset? NextDueAt { get; set; }
        public int IntervalHours { get; set; }
        public int? DurationDays { get; set; }
    }
    /// <summary>
    /// Each FinancingDto pairs a Months term with its list of offers. Each offer names a catalog
    /// model by its string ModelId.
    /// </summary>
    private sealed class FinancingDto
    {
        public int Months { get; set; }
        public List<FinancingOfferDto> Offers { get; set; }
    }
    private sealed class FinancingOfferDto
    {
        public string ModelId { get; set; }
        public int? DurationDays { get; set; }
        public int DownPayment { get; set; }
        public int Financed { get; set; }
        public int Total { get; set; }
        public int MonthlyRate { get; set; }
    }

    /// <summary>
    /// Groups owned trucks and trailers, catalogs, loans, financing and rigs on the road. Each list
    /// is null when absent, Balance is a long and MonthlyFixed an int.
    /// </summary>
    private sealed class FleetResponse
    {
        public List<TruckDto> Trucks { get; set; }
        public List<TrailerDto> Trailers { get; set; }
        public List<CatalogDto> Catalog { get; set; }
        public List<LoanDto> Loans { get; set; }
        public List<FinancingDto> Financing { get; set; }
        public List<TrailerCatalogDto> TrailerCatalog { get; set; }
        public List<RigDto> OnTheRoad { get; set; }
        public long Balance { get; set; }
        public int MonthlyFixed { get; set; }
        public string PlatePrefix { get; set; }
    }
    /// <summary>
    /// Consumption is a plain double, while MeasuredConsumption is double? and stays null when no
    /// measurement is given. Teile lists the parts, each with its own condition and repair cost.
    /// </summary>
    private sealed class TruckDto
    {
        public string Id { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public string Image { get; set; }
        public int Hp { get; set; }
        public string Plate { get; set; }
        public int Price { get; set; }
        public int WeightClass { get; set; }
        public int OdometerKm { get; set; }
        public int Condition { get; set; }
        public string Status { get; set; }
        public UserDto? Driver { get; set; }
        public int RepairCost { get; set; }
        public int ResaleValue { get; set; }
        public int Insurance { get; set; }
        public int VehicleTax { get; set; }
        public bool NeedsWorkshop { get; set; }
        public double Consumption { get; set; }
        public bool IsActive { get; set; }
        public int NextServiceKm { get; set; }
        public int ServiceInKm { get; set; }
        public bool ServiceOverdue { get; set; }
        public int ServiceCost { get; set; }
        public double? MeasuredConsumption { get; set; }
        public List<TeilDto> Teile { get; set; }
    }
    /// <summary>
    /// Condition and RepairCost are ints, and Share is a double read as given. Diagnoses stays null
    /// when absent.
    /// </summary>
    private sealed class TeilDto
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public int Condition { get; set; }
        public string Word { get; set; }
        public int RepairCost { get; set; }
        public double Share { get; set; }
        public List<WerkstattDiagnose> Diagnoses { get; set; }
    }
    /// <summary>
    /// TruckId is a plain string. Nothing here resolves it to a TruckDto in the same fleet payload.
    /// </summary>
    private sealed class TrailerDto
    {
        public string Id { get; set; }
        public string Image { get; set; }
        public string Kind { get; set; }
        public string KindName { get; set; }
        public string Name { get; set; }
        public string Plate { get; set; }
        public int Price { get; set; }
        public int CapacityKg { get; set; }
        public int OdometerKm { get; set; }
        public int Condition { get; set; }
        public string TruckId { get; set; }
        public int RepairCost { get; set; }
        public int ResaleValue { get; set; }
        public int Insurance { get; set; }
        public bool NeedsWorkshop { get; set; }
    }
    /// <summary>
    /// Truck and Trailer are strings here, while TruckModel reuses the full CatalogDto shape and
    /// may be null.
    /// </summary>
    private sealed class RigDto
    {
        public UserDto? Driver { get; set; }
        public string Truck { get; set; }
        public string Trailer { get; set; }
        public CatalogDto? TruckModel { get; set; }
    }
    /// <summary>
    /// Shares Id, Price and CapacityKg names with TrailerDto but is a separate catalog shape with
    /// Hint and Brand.
    /// </summary>
    private sealed class TrailerCatalogDto
    {
        public string Id { get; set; }
        public string Kind { get; set; }
        public string Name { get; set; }
        public int Price { get; set; }
        public int CapacityKg { get; set; }
        public string Hint { get; set; }
        public string Brand { get; set; }
        public string Image { get; set; }
    }
    /// <summary>
    /// Also nested as RigDto.TruckModel, so catalog fields added here show up in both places.
    /// </summary>
    private sealed class CatalogDto
    {
        public string Id { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public int Price { get; set; }
        public int WeightClass { get; set; }
        public int Condition { get; set; }
        public int OdometerKm { get; set; }
        public string Hint { get; set; }
        public string Series { get; set; }
        public int Gen { get; set; }
        public int Hp { get; set; }
        public string Image { get; set; }
        public double Consumption { get; set; }
    }
    /// <summary>
    /// Tiers is a list of StufeDto and stays null when absent. Open reads false when not supplied.
    /// </summary>
    private sealed class AngebotDto
    {
        public string Provider { get; set; }
        public bool Open { get; set; }
        public List<StufeDto> Tiers { get; set; }
    }
    /// <summary>
    /// Cent is an int and Price a string. Nothing here derives one from the other.
    /// </summary>
    private sealed class StufeDto
    {
        public int Tier { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string ColorKey { get; set; }
        public int Cent { get; set; }
        public string Price { get; set; }
    }
    /// <summary>
    /// Holds a Url and the Tier it refers to.
    /// </summary>
    private sealed class CheckoutDto
    {
        public string Url { get; set; }
        public int Tier { get; set; }
    }
    /// <summary>
    /// Posted reads false when the payload omits it.
    /// </summary>
    private sealed class TeilenDto
    {
        public string Url { get; set; }
        public bool Posted { get; set; }
    }

    /// <summary>
    /// Friends, Members and Blocked all share FriendDto. RequestsIn and RequestsOut share
    /// FriendRequestDto. Company is a short name-and-tag shape that may be null.
    /// </summary>
    private sealed class FriendsResponse
    {
        public List<FriendDto> Friends { get; set; }
        public List<FriendRequestDto> RequestsIn { get; set; }
        public List<FriendRequestDto> RequestsOut { get; set; }
        public List<FriendDto> Members { get; set; }
        public List<FriendGroupDto> Groups { get; set; }
        public CompanyKurzDto? Company { get; set; }
        public List<FriendDto> Blocked { get; set; }
    }
    /// <summary>
    /// PersonIds holds plain id strings. Nothing here checks them against any friend list.
    /// </summary>
    private sealed class FriendGroupDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<string> PersonIds { get; set; }
    }
    private sealed class CompanyKurzDto
    {
        public string Name { get; set; }
        public string Tag { get; set; }
    }
    /// <summary>
    /// LastSeenAt is DateTimeOffset? while AvatarUpdatedAt is DateTime?, so the two need different
    /// handling when compared or formatted.
    /// </summary>
    private sealed class FriendDto
    {
        public string FriendshipId { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public int Tier { get; set; }
        public string CompanyName { get; set; }
        public string CompanyTag { get; set; }
        public bool Online { get; set; }
        public DateTimeOffset? LastSeenAt { get; set; }
        public bool Driving { get; set; }
        public string Truck { get; set; }
        public bool OnJob { get; set; }
        public string JobFrom { get; set; }
        public string JobTo { get; set; }
        public string Cargo { get; set; }
        /// <summary>
        /// SpeedKmh is double? and stays null when no speed is given, which is distinct from
        /// standing at 0.
        /// </summary>
        public double? SpeedKmh { get; set; }
        public bool HasAvatar { get; set; }
        public DateTime? AvatarUpdatedAt { get; set; }
        public string Role { get; set; }
    }
    private sealed class FriendRequestDto
    {
        public string FriendshipId { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public int Tier { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
        public bool HasAvatar { get; set; }
        public DateTime? AvatarUpdatedAt { get; set; }
    }
    /// <summary>
    /// Accepted is bool?, so a response without it reads null rather than false.
    /// </summary>
    private sealed class FriendActionResponse
    {
        public bool? Accepted { get; set; }
        public string FriendshipId { get; set; }
    }

    /// <summary>
    /// All four slots share EventDto, and each is independently nullable.
    /// </summary>
    private sealed class AktionenResponse
    {
        public EventDto? Event { get; set; }
        public EventDto? Day { get; set; }
        public EventDto? ConvoyDay { get; set; }
        public EventDto? Special { get; set; }
    }
    /// <summary>
    /// Today and each day's Date are strings, while week bounds are DateTime. Missing StartsAt or
    /// EndsAt would read as DateTime.MinValue, not null.
    /// </summary>
    private sealed class KalenderDto
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public string Today { get; set; }
        public List<KalenderWocheDto> Weeks { get; set; }
        public List<KalenderTagDto> Days { get; set; }
    }
    private sealed class KalenderWocheDto
    {
        public int Kw { get; set; }
        public DateTime StartsAt { get; set; }
        public DateTime EndsAt { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string CargoNames { get; set; }
        /// <summary>
        /// Multiplier is a double and reads 0 when absent, not 1.
        /// </summary>
        public double Multiplier { get; set; }
        public bool Current { get; set; }
    }
    private sealed class KalenderTagDto
    {
        public string Date { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string CargoNames { get; set; }
        public double Multiplier { get; set; }
    }

    /// <summary>
    /// Countries and Packs may each be null. All reads false when the key is missing.
    /// </summary>
    private sealed class KarteDto
    {
        public List<LandDto> Countries { get; set; }
        public List<PaketDto> Packs { get; set; }
        public bool All { get; set; }
    }
    private sealed class LandDto
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public bool Chosen { get; set; }
    }
    /// <summary>
    /// Countries lists plain codes as strings and Cities is an int count. Fixed and Chosen default
    /// to false.
    /// </summary>
    private sealed class PaketDto
    {
        public string Key { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public bool Fixed { get; set; }
        public List<string> Countries { get; set; }
        public int Cities { get; set; }
        public bool Chosen { get; set; }
    }

    /// <summary>
    /// Kunden, Stufen and Vertraege are three independent lists, each null when absent.
    /// </summary>
    private sealed class KundenAntwort
    {
        public List<KundeDto> Kunden { get; set; }
        public List<KundenstufeDto> Stufen { get; set; }
        public List<RahmenvertragDto> Vertraege { get; set; }
    }
    /// <summary>
    /// All tour counts and amounts are ints. CountsFrom and MonthName are display strings, not
    /// parsed dates.
    /// </summary>
    private sealed class RahmenvertragDto
    {
        public string Name { get; set; }
        public int ToursRequired { get; set; }
        public int BonusPercent { get; set; }
        public int Penalty { get; set; }
        public int ToursThisMonth { get; set; }
        public string MonthName { get; set; }
        public string CountsFrom { get; set; }
        public bool FirstMonthPending { get; set; }
    }
    /// <summary>
    /// Level and Next are strings naming tiers. NextTours and NextStanding are ints and read 0 when
    /// absent.
    /// </summary>
    private sealed class KundeDto
    {
        public string Name { get; set; }
        public string City { get; set; }
        public int Tours { get; set; }
        public int Late { get; set; }
        public int Standing { get; set; }
        public string Level { get; set; }
        public int Bonus { get; set; }
        public DateTimeOffset? LastAt { get; set; }
        public string Next { get; set; }
        public int NextTours { get; set; }
        public int NextStanding { get; set; }
    }
    /// <summary>
    /// Ab, Tours and Bonus are plain ints read as delivered.
    /// </summary>
    private sealed class KundenstufeDto
    {
        public string Name { get; set; }
        public int Ab { get; set; }
        public int Tours { get; set; }
        public int Bonus { get; set; }
    }

    /// <summary>
    /// CanDelete reads false when absent, and Reason stays null in that case.
    /// </summary>
    private sealed class LoeschbarDto
    {
        public bool CanDelete { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>
    /// Ok and Neu read false when absent. Rest reuses RestDto, the same shape as LifeResponse.Rest.
    /// </summary>
    private sealed class TankstelleResponse
    {
        public bool Ok { get; set; }
        public bool Neu { get; set; }
        public string Message { get; set; }
        public RestDto? Rest { get; set; }
    }

    /// <summary>
    /// GameMinutes is read alongside Month, Day, Hour, Minute and Text. Nothing here derives these
    /// from each other. The same shape is nested as LifeResponse.Clock.
    /// </summary>
    private sealed class ClockResponse
    {
        public int GameMinutes { get; set; }
        public int Month { get; set; }
        public string MonthName { get; set; }
        public int Day { get; set; }
        public int Hour { get; set; }
        public int Minute { get; set; }
        public string Text { get; set; }
        public DrivingDto? Driving { get; set; }
    }

    /// <summary>
    /// Driving appears at the top level and also inside Clock, and the two are filled
    /// independently. Balance, CreditLimit and Available are separate longs with no computed
    /// relation here.
    /// </summary>
    private sealed class LifeResponse
    {
        public ClockResponse? Clock { get; set; }
        public LifeDto? Life { get; set; }
        public long Balance { get; set; }
        public long CreditLimit { get; set; }
        public long Available { get; set; }
        public List<ShopItemDto> Shop { get; set; }
        public RestDto? Rest { get; set; }
        public DrivingDto? Driving { get; set; }
        public double DieselPrice { get; set; }
        public bool NeedsOff { get; set; }
    }

    private sealed class RestDto
    {
        public bool Resting { get; set; }
        public string Reason { get; set; }
    }

    /// <summary>
    /// Rest here is an int level, while LifeResponse.Rest is a RestDto object. Shortages stays null
    /// when absent.
    /// </summary>
    private sealed class LifeDto
    {
        public int Thirst { get; set; }
        public int Hunger { get; set; }
        public int Rest { get; set; }
        public int PenaltyPercent { get; set; }
        public List<ShortageDto> Shortages { get; set; }
        public bool Fit { get; set; }
        public int FitThreshold { get; set; }
        public int FitBonusPercent { get; set; }
    }

    private sealed class ShortageDto
    {
        public string Need { get; set; }
        public string Name { get; set; }
        public int Value { get; set; }
    }

    /// <summary>
    /// Gives is nullable, so an item may carry no effect values at all.
    /// </summary>
    private sealed class ShopItemDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Price { get; set; }
        public string Hint { get; set; }
        public GivesDto? Gives { get; set; }
    }

    private sealed class GivesDto
    {
        public int Thirst { get; set; }
        public int Hunger { get; set; }
        public int Rest { get; set; }
    }

    /// <summary>
    /// Life is null when absent. OnCredit reads false unless the payload sets it.
    /// </summary>
    private sealed class ShopResponse
    {
        public LifeDto? Life { get; set; }
        public long Balance { get; set; }
        public bool OnCredit { get; set; }
    }

    /// <summary>
    /// Current is an int month number, and each MonthDto carries its own IsCurrent flag read as
    /// given.
    /// </summary>
    private sealed class MonthsResponse
    {
        public int Current { get; set; }
        public List<MonthDto> Months { get; set; }
    }

    private sealed class MonthDto
    {
        public int Month { get; set; }
        public string Name { get; set; }
        public bool IsCurrent { get; set; }
    }

    /// <summary>
    /// Opening, Closing, In, Out and Net are separate longs taken as delivered. Transactions uses
    /// BankTxDto.
    /// </summary>
    private sealed class AccountStatementResponse
    {
        public int Month { get; set; }
        public string Name { get; set; }
        public long Opening { get; set; }
        public long Closing { get; set; }
        public long In { get; set; }
        public long Out { get; set; }
        public long Net { get; set; }
        public int Count { get; set; }
        public List<BankTxDto> Transactions { get; set; }
    }

    /// <summary>
    /// Has the same summary fields as AccountStatementResponse, plus ByType and ledger Entries in
    /// place of bank transactions.
    /// </summary>
    private sealed class CompanyStatementResponse
    {
        public int Month { get; set; }
        public string Name { get; set; }
        public long Opening { get; set; }
        public long Closing { get; set; }
        public long In { get; set; }
        public long Out { get; set; }
        public long Net { get; set; }
        public int Count { get; set; }
        /// <summary>
        /// ByType maps string keys to long totals. Reading a missing key through the indexer throws
        /// KeyNotFoundException, so lookups should use TryGetValue.
        /// </summary>
        public Dictionary<string, long> ByType { get; set; }
        public List<LedgerDto> Entries { get; set; }
    }

    private sealed class LedgerDto
    {
        public string Id { get; set; }
        public long Amount { get; set; }
        public string Type { get; set; }
        public string Note { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
    }

    /// <summary>Was alle in der Firma gerade unterwegs haben: Fahrer auf Live-Reisen und Fahrzeuge, die gerade irgendwo stehen.</summary>
    private sealed partial class LiveDto
    {
        /// <summary>
        /// Drivers and Branches stay null when their keys are absent, and FreshMinutes reads 0.
        /// </summary>
        public List<LiveFahrerDto> Drivers { get; set; }
        public List<LiveHalleDto> Branches { get; set; }
        public int FreshMinutes { get; set; }
    }
}
