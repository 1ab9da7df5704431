/*
 * Declares the plain data classes that the API client's JSON replies are read into; each is a
 * mutable set of auto-properties with no logic of its own. Wrapper types such as WalletResponse,
 * MarketResponse or ConversationsResponse hold the top-level keys and nest item types. Several
 * item types are shared between wrappers: OfferDto sits in market, return-freight and chain
 * replies; LineDto in offers and job breakdowns; MessageDto in conversations, threads and message
 * actions; ModEintragDto and MeldungDto both in their own lists and inside SpielerAkteDto. When
 * read with System.Text.Json, which is imported here, a key absent from the JSON leaves its
 * property at the type default. Non-nullable numbers and booleans then read as 0 or false,
 * nullable ones as null, and lists as null rather than empty.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SyvaVex;

public sealed partial class ConvoyApiClient : IDisposable
{
    /// <summary>
    /// Lat and Lon are plain doubles here, so a hall whose coordinates are missing from the JSON
    /// reads as 0, 0 and cannot be told apart from a real position at 0, 0. LiveFahrerDto below
    /// makes its coordinates nullable instead.
    /// </summary>
    private sealed class LiveHalleDto
    {
        public string? Id { get; set; }
        public string? City { get; set; }
        public string? Country { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
    }

    /// <summary>
    /// Lat, Lon, RouteKm and RouteMinutes are nullable, so a driver sent without a position or
    /// route keeps null rather than 0. SpeedKmh and the flags fall back to 0 or false when their
    /// keys are absent. SeenAt is a non-nullable DateTimeOffset, so a missing key leaves it at
    /// DateTimeOffset.MinValue.
    /// </summary>
    private sealed class LiveFahrerDto
    {
        public string? UserId { get; set; }
        public string? Name { get; set; }
        public string? Accent { get; set; }
        public string? Truck { get; set; }
        public string? Trailer { get; set; }
        public int SpeedKmh { get; set; }
        public bool Parked { get; set; }
        public bool Refueling { get; set; }
        public string? City { get; set; }
        public bool OnJob { get; set; }
        public double? Lat { get; set; }
        public double? Lon { get; set; }
        public bool Exact { get; set; }
        public string? JobFrom { get; set; }
        public string? JobTo { get; set; }
        public string? Cargo { get; set; }
        public double? RouteKm { get; set; }
        public double? RouteMinutes { get; set; }
        public DateTimeOffset SeenAt { get; set; }
        public bool HasAvatar { get; set; }
        /// <summary>
        /// AvatarUpdatedAt is a DateTime rather than a DateTimeOffset like SeenAt, so the value
        /// does not carry the offset written in the JSON string. ConversationDto.AvatarUpdatedAt
        /// and ProfileDto.CreatedAt use DateTime the same way.
        /// </summary>
        public DateTime? AvatarUpdatedAt { get; set; }
    }

    /// <summary>
    /// Only the nested DiscordTest object is mapped. With System.Text.Json's default handling, any
    /// other keys in the reply are skipped, and DiscordTest stays null if the key is absent.
    /// </summary>
    private sealed class WebhookSaveResponse
    {
        public DiscordTestDto? DiscordTest { get; set; }
    }

    private sealed class DiscordTestDto
    {
        public bool Ok { get; set; }
        public string? Message { get; set; }
    }

    /// <summary>
    /// Balance is a long, like the member balances and transaction amounts, so totals beyond the
    /// int range still bind. Transactions, Settings and Members stay null rather than empty when
    /// the reply omits them, so code that iterates them must check for null first.
    /// </summary>
    private sealed class WalletResponse
    {
        public long Balance { get; set; }
        public List<TransactionDto>? Transactions { get; set; }
        /// <summary>
        /// SalarySettingsDto is used both here and in SalarySettingsResponse, so the wallet reply
        /// and the settings reply carry the same settings shape.
        /// </summary>
        public SalarySettingsDto? Settings { get; set; }
        public List<MemberBalanceDto>? Members { get; set; }
    }

    /// <summary>
    /// Amount is a signed long. JobId and Note are nullable strings that stay null when a
    /// transaction has no such key.
    /// </summary>
    private sealed class TransactionDto
    {
        public string? Id { get; set; }
        public long Amount { get; set; }
        public string? Type { get; set; }
        public string? JobId { get; set; }
        public string? Note { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
    }

    private sealed class MemberBalanceDto
    {
        public string? UserId { get; set; }
        public string? DisplayName { get; set; }
        public string? Role { get; set; }
        public long Balance { get; set; }
    }

    private sealed class SalarySettingsResponse
    {
        public SalarySettingsDto? Settings { get; set; }
    }

    /// <summary>
    /// Next is null when the JSON has no next-rank object. ToNext and Progress are plain numbers,
    /// so if those keys are missing too they read as 0.
    /// </summary>
    private sealed class RankDto
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
        public int Level { get; set; }
        public int Km { get; set; }
        public NextRankDto? Next { get; set; }
        public int ToNext { get; set; }
        public double Progress { get; set; }
    }

    private sealed class NextRankDto
    {
        public string? Name { get; set; }
        public int Km { get; set; }
    }

    /// <summary>
    /// SalaryMode is a free string rather than an enum, so any mode text from the server binds
    /// without error. Rates holds one RateDto each for driver, manager and owner. Any of the three
    /// stays null if its key is absent.
    /// </summary>
    private sealed class SalarySettingsDto
    {
        public string? SalaryMode { get; set; }
        public double DamageDeduction { get; set; }
        public RatesDto? Rates { get; set; }
    }

    private sealed class RatesDto
    {
        public RateDto? Driver { get; set; }
        public RateDto? Manager { get; set; }
        public RateDto? Owner { get; set; }
    }

    /// <summary>
    /// PercentRate is a double and accepts fractions. PerKmRate is an int, so System.Text.Json
    /// throws on a fractional JSON value there; for example, 2 binds but 2.5 fails the whole
    /// deserialization.
    /// </summary>
    private sealed class RateDto
    {
        public double PercentRate { get; set; }
        public int PerKmRate { get; set; }
    }

    /// <summary>
    /// Totals and Month share DriverTotalsDto, and Real and Renn share FahrartDto, so the same
    /// fields describe the overall, monthly and per-FahrArt figures. Every nested object and list
    /// is nullable and stays null when its key is omitted.
    /// </summary>
    private sealed class DriverStatsResponse
    {
        public UserDto? Driver { get; set; }
        public string? Role { get; set; }
        public RankDto? Rank { get; set; }
        public DriverTotalsDto? Totals { get; set; }
        public DriverTotalsDto? Month { get; set; }
        public BestDto? Best { get; set; }
        public List<AwardDto>? Awards { get; set; }
        public List<RecordDto>? Record { get; set; }
        public List<HistoryDto>? History { get; set; }
        public List<StreckeDto>? Routes { get; set; }
        public SeasonDto? Season { get; set; }
        public string? FahrArt { get; set; }
        public FahrartDto? Real { get; set; }
        public FahrartDto? Renn { get; set; }
    }

    private sealed class FahrartDto
    {
        public int Jobs { get; set; }
        public int DistanceKm { get; set; }
    }

    /// <summary>
    /// Place is nullable, so a season entry without a placement reads as null rather than 0.
    /// DaysLeft, DistanceKm and Jobs fall back to 0 when absent.
    /// </summary>
    private sealed class SeasonDto
    {
        public string? Name { get; set; }
        public bool Started { get; set; }
        public int DaysLeft { get; set; }
        public int? Place { get; set; }
        public int DistanceKm { get; set; }
        public int Jobs { get; set; }
    }

    private sealed class HistoryDto
    {
        public int Month { get; set; }
        public string? Name { get; set; }
        public int Jobs { get; set; }
        public int DistanceKm { get; set; }
        public long Revenue { get; set; }
    }

    /// <summary>
    /// Revenue is a long while Jobs and DistanceKm are ints, the same split as in HistoryDto and
    /// DriverTotalsDto.
    /// </summary>
    private sealed class StreckeDto
    {
        public string? From { get; set; }
        public string? To { get; set; }
        public int Jobs { get; set; }
        public int DistanceKm { get; set; }
        public long Revenue { get; set; }
    }

    private sealed class AwardDto
    {
        public string? Kind { get; set; }
        public string? Name { get; set; }
        public string? Hint { get; set; }
        public string? Icon { get; set; }
    }

    private sealed class RecordDto
    {
        public string? Label { get; set; }
        public long Fine { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
    }

    /// <summary>
    /// AvgDamage is a double, but AvgDistanceKm and AvgRevenue are integer types. A fractional
    /// value sent for either of those two keys makes deserialization throw instead of being
    /// rounded.
    /// </summary>
    private sealed class DriverTotalsDto
    {
        public int Jobs { get; set; }
        public int DistanceKm { get; set; }
        public long Revenue { get; set; }
        public double AvgDamage { get; set; }
        public int AvgDistanceKm { get; set; }
        public long AvgRevenue { get; set; }
    }

    /// <summary>
    /// Longest and Richest share BestJobDto, and either stays null when the reply leaves it out.
    /// FirstJobAt is nullable, so a driver with no finished job can carry null there.
    /// </summary>
    private sealed class BestDto
    {
        public BestJobDto? Longest { get; set; }
        public BestJobDto? Richest { get; set; }
        public int CleanJobs { get; set; }
        public DateTimeOffset? FirstJobAt { get; set; }
    }

    private sealed class BestJobDto
    {
        public string? FromCity { get; set; }
        public string? ToCity { get; set; }
        public string? Cargo { get; set; }
        public int DistanceKm { get; set; }
        public long Revenue { get; set; }
        public double DamagePercent { get; set; }
        public DateTimeOffset? FinishedAt { get; set; }
    }

    private sealed class InviteListResponse
    {
        public List<InviteDto>? Invites { get; set; }
    }

    /// <summary>
    /// MaxUses and Uses are plain ints that read as 0 when absent. ExpiresAt and RevokedAt are
    /// nullable, so an invite without those keys keeps null for both.
    /// </summary>
    private sealed class InviteDto
    {
        public string? Id { get; set; }
        public string? Code { get; set; }
        public string? Role { get; set; }
        public int MaxUses { get; set; }
        public int Uses { get; set; }
        public DateTimeOffset? ExpiresAt { get; set; }
        public DateTimeOffset? RevokedAt { get; set; }
    }

    /// <summary>
    /// Error stays null when the body has no error object. Reading a non-error body into this type
    /// therefore yields a null Error rather than a failure.
    /// </summary>
    private sealed class ErrorResponse
    {
        public ErrorDto? Error { get; set; }
    }

    private sealed class ErrorDto
    {
        public string? Code { get; set; }
        public string? Message { get; set; }
    }

    private sealed class CargoListResponse
    {
        public List<CargoDto>? Cargos { get; set; }
    }

    private sealed class CargoDto
    {
        public string? Name { get; set; }
        public int WeightKg { get; set; }
        public string? Kind { get; set; }
        public string? KindName { get; set; }
    }

    private sealed class CityListResponse
    {
        public List<CityDto>? Cities { get; set; }
    }

    private sealed class CityDto
    {
        public string? Name { get; set; }
        public string? Country { get; set; }
    }

    private sealed class SuggestResponse
    {
        public SuggestDto? Suggestion { get; set; }
    }

    /// <summary>
    /// Payout and Penalty are ints here but longs in OfferDto, and RatePerKm is a decimal here but
    /// an int in OfferDto. A suggestion rate of 1.5 binds here, while the same value in an offer's
    /// RatePerKm throws.
    /// </summary>
    private sealed class SuggestDto
    {
        public int DistanceKm { get; set; }
        public int Payout { get; set; }
        public int Penalty { get; set; }
        public decimal RatePerKm { get; set; }
        public string? Basis { get; set; }
        public string? Note { get; set; }
        public int WeightKg { get; set; }
        public int Hours { get; set; }
        public string? CargoKind { get; set; }
    }

    /// <summary>
    /// Wraps a single OfferDto, the same type used for market list entries and chain follow-ups, so
    /// one offer reads identically from each reply.
    /// </summary>
    private sealed class RueckfrachtAntwort
    {
        public OfferDto? Offer { get; set; }
    }

    /// <summary>
    /// Offers and Economy are nullable and stay null when omitted. Standort is a plain string.
    /// </summary>
    private sealed class MarketResponse
    {
        public List<OfferDto>? Offers { get; set; }
        public EconomyDto? Economy { get; set; }
        public string? Standort { get; set; }
    }

    /// <summary>
    /// Net, Costs, Minutes, NetPerHour and AnfahrtKm are nullable, so replies that leave them out
    /// still bind and those fields stay null. Costs reuses LineDto, the line shape from job
    /// breakdowns. Urgent defaults to false.
    /// </summary>
    private sealed class OfferDto
    {
        public string? Id { get; set; }
        public string? FromCity { get; set; }
        public string? ToCity { get; set; }
        public string? Cargo { get; set; }
        public int WeightKg { get; set; }
        public int DistanceKm { get; set; }
        public long Payout { get; set; }
        public long Penalty { get; set; }
        public int HoursLeft { get; set; }
        public int RatePerKm { get; set; }
        public bool Urgent { get; set; }
        public long? Net { get; set; }
        public List<LineDto>? Costs { get; set; }
        public int? Minutes { get; set; }
        public long? NetPerHour { get; set; }
        public int? AnfahrtKm { get; set; }
    }

    /// <summary>
    /// All three economy values stay 0 or null when the Economy object is present but a key is
    /// missing.
    /// </summary>
    private sealed class EconomyDto
    {
        public double DieselPrice { get; set; }
        public double FreightFactor { get; set; }
        public string? FreightMood { get; set; }
    }

    private sealed class ChainListResponse
    {
        public List<ChainDto>? Chains { get; set; }
    }

    /// <summary>
    /// Pairs the chain itself with a list of follow-up offers in Next, which reuses OfferDto.
    /// Either stays null if omitted.
    /// </summary>
    private sealed class ChainResponse
    {
        public ChainDto? Chain { get; set; }
        public List<OfferDto>? Next { get; set; }
    }

    /// <summary>
    /// LegCount, Done and the Legs list are separate keys. Nothing in this type ties Done or
    /// LegCount to the number of entries in Legs or Stops.
    /// </summary>
    private sealed class ChainDto
    {
        public string? ChainId { get; set; }
        public int LegCount { get; set; }
        public string? FromCity { get; set; }
        public string? ToCity { get; set; }
        public List<string>? Stops { get; set; }
        public long Payout { get; set; }
        public int DistanceKm { get; set; }
        public string? DriverName { get; set; }
        public int Done { get; set; }
        public List<ContractDto>? Legs { get; set; }
    }

    private sealed class JobDetailResponse
    {
        public BreakdownDto? Breakdown { get; set; }
        public RouteDto? Route { get; set; }
    }

    /// <summary>
    /// Company and Driver have the same SideDto shape, so one piece of code can read either side of
    /// a breakdown.
    /// </summary>
    private sealed class BreakdownDto
    {
        public SideDto? Company { get; set; }
        public SideDto? Driver { get; set; }
    }

    /// <summary>
    /// Income, Cost and Net are each taken from the JSON as sent; this class does not compute Net
    /// from Income and Cost.
    /// </summary>
    private sealed class SideDto
    {
        public List<LineDto>? Lines { get; set; }
        public long Income { get; set; }
        public long Cost { get; set; }
        public long Net { get; set; }
    }

    private sealed class LineDto
    {
        public string? Type { get; set; }
        public string? Label { get; set; }
        public long Amount { get; set; }
        public string? Note { get; set; }
    }

    /// <summary>
    /// Each entry in Points is a bare double array whose length the type does not fix, so code
    /// reading a point must check its length. Bounds spans the X and Z axes only.
    /// </summary>
    private sealed class RouteDto
    {
        public List<double[]>? Points { get; set; }
        public BoundsDto? Bounds { get; set; }
        public int TracedMeters { get; set; }
    }

    private sealed class BoundsDto
    {
        public double MinX { get; set; }
        public double MaxX { get; set; }
        public double MinZ { get; set; }
        public double MaxZ { get; set; }
    }

    /// <summary>
    /// Open is a separate count sent next to the list; it is not derived from Reports.
    /// </summary>
    private sealed class MeldungenDto
    {
        public List<MeldungDto>? Reports { get; set; }
        public int Open { get; set; }
    }

    /// <summary>
    /// Reporter and Target reuse ModEintragUserDto, the same user shape that moderation entries
    /// carry in ModEintragDto.User.
    /// </summary>
    private sealed class MeldungDto
    {
        public string? Id { get; set; }
        public string? Reason { get; set; }
        public string? Context { get; set; }
        public string? Status { get; set; }
        public string? Outcome { get; set; }
        public DateTimeOffset? HandledAt { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
        public ModEintragUserDto? Reporter { get; set; }
        public ModEintragUserDto? Target { get; set; }
    }

    /// <summary>
    /// Gathers one player's record into a single reply, reusing ModEintragDto for Moderation and
    /// MeldungDto for Reports. SameMachine lists AkteKontoDto entries next to the Machines strings.
    /// Counts and amounts read as 0 when missing, and lists read as null.
    /// </summary>
    private sealed class SpielerAkteDto
    {
        public SpielerDto? User { get; set; }
        public DateTimeOffset? LastSeenAt { get; set; }
        public long Balance { get; set; }
        public int Jobs { get; set; }
        public int Jobs7d { get; set; }
        public int DistanceKm { get; set; }
        public long Revenue { get; set; }
        public int Points { get; set; }
        public bool BanActive { get; set; }
        public string? BanUntilText { get; set; }
        public long OpenFines { get; set; }
        public int OpenTickets { get; set; }
        public int Warnings { get; set; }
        public List<ModEintragDto>? Moderation { get; set; }
        public List<MeldungDto>? Reports { get; set; }
        public List<string>? Machines { get; set; }
        public List<AkteKontoDto>? SameMachine { get; set; }
    }

    private sealed class AkteKontoDto
    {
        public string? Id { get; set; }
        public string? DisplayName { get; set; }
        public string? Username { get; set; }
        public bool Banned { get; set; }
    }

    private sealed class AdminLogDto
    {
        public List<AdminLogZeileDto>? Entries { get; set; }
    }

    private sealed class AdminLogZeileDto
    {
        public string? Id { get; set; }
        public string? ActorName { get; set; }
        public string? Text { get; set; }
        public string? Path { get; set; }
        public string? Detail { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
    }

    private sealed class ModSpielerListeDto
    {
        public List<ModSpielerDto>? Users { get; set; }
    }

    /// <summary>
    /// Banned, IsAdmin and IsModerator are plain booleans, while SuspendedUntil is nullable. A user
    /// with no suspension data therefore keeps null there, separately from the Banned flag.
    /// </summary>
    private sealed class ModSpielerDto
    {
        public string? Id { get; set; }
        public string? Username { get; set; }
        public string? DisplayName { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsModerator { get; set; }
        public bool Banned { get; set; }
        public DateTimeOffset? SuspendedUntil { get; set; }
        public string? SuspendReason { get; set; }
        public string? SuspendedById { get; set; }
        public int Jobs { get; set; }
        public List<ModFirmaDto>? Companies { get; set; }
    }

    private sealed class ModFirmaDto
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
        public string? Tag { get; set; }
        public string? Role { get; set; }
    }

    private sealed class ModProtokollDto
    {
        public List<ModEintragDto>? Entries { get; set; }
        public int Open { get; set; }
    }

    /// <summary>
    /// User and Actor use two different shapes. ModEintragUserDto carries suspension fields, and
    /// ModEintragActorDto carries IsAdmin instead.
    /// </summary>
    private sealed class ModEintragDto
    {
        public string? Id { get; set; }
        public string? Action { get; set; }
        public string? Reason { get; set; }
        public DateTimeOffset? Until { get; set; }
        public DateTimeOffset? ReviewedAt { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
        public bool Open { get; set; }
        public ModEintragUserDto? User { get; set; }
        public ModEintragActorDto? Actor { get; set; }
    }

    private sealed class ModEintragUserDto
    {
        public string? Id { get; set; }
        public string? DisplayName { get; set; }
        public string? Username { get; set; }
        public DateTimeOffset? SuspendedUntil { get; set; }
        public string? SuspendReason { get; set; }
        public bool Banned { get; set; }
    }

    private sealed class ModEintragActorDto
    {
        public string? Id { get; set; }
        public string? DisplayName { get; set; }
        public string? Username { get; set; }
        public bool IsAdmin { get; set; }
    }

    /// <summary>
    /// Shared by KanalDto.Last and KanalResponse.Posts, so a channel's latest post and its full
    /// post list have one shape.
    /// </summary>
    private sealed class KanalPostDto
    {
        public string? Id { get; set; }
        public string? AuthorId { get; set; }
        public string? AuthorName { get; set; }
        public string? AuthorRole { get; set; }
        public string? Body { get; set; }
        public bool Mine { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
    }

    private sealed class KanalDto
    {
        public string? CompanyId { get; set; }
        public string? CompanyName { get; set; }
        public string? CompanyTag { get; set; }
        public int Unread { get; set; }
        public KanalPostDto? Last { get; set; }
    }

    /// <summary>
    /// MayPost defaults to false when the key is absent. Posts stays null rather than empty.
    /// </summary>
    private sealed class KanalResponse
    {
        public string? CompanyId { get; set; }
        public string? CompanyName { get; set; }
        public string? CompanyTag { get; set; }
        public bool MayPost { get; set; }
        public List<KanalPostDto>? Posts { get; set; }
    }

    private sealed class UserSearchResponse
    {
        public List<UserHitDto>? Users { get; set; }
    }

    private sealed class UserHitDto
    {
        public string? UserId { get; set; }
        public string? Name { get; set; }
        public bool IsAdmin { get; set; }
        public List<string>? Companies { get; set; }
    }

    /// <summary>
    /// Unread, PendingOffers, FriendRequests and ChannelUnread are separate counters sent by the
    /// server. Each reads as 0 when omitted, and none is summed from the lists here.
    /// </summary>
    private sealed class ConversationsResponse
    {
        public List<ConversationDto>? Conversations { get; set; }
        public int Unread { get; set; }
        public int PendingOffers { get; set; }
        public int FriendRequests { get; set; }
        public List<KanalDto>? Channels { get; set; }
        public int ChannelUnread { get; set; }
    }

    private sealed class ConversationDto
    {
        public string? UserId { get; set; }
        public string? Name { get; set; }
        public bool IsAdmin { get; set; }
        public bool HasAvatar { get; set; }
        public DateTime? AvatarUpdatedAt { get; set; }
        public MessageDto? Last { get; set; }
        public int Unread { get; set; }
        public int PendingOffers { get; set; }
    }

    private sealed class ThreadResponse
    {
        public PartnerDto? Partner { get; set; }
        public List<MessageDto>? Messages { get; set; }
    }

    private sealed class PartnerDto
    {
        public string? UserId { get; set; }
        public string? Name { get; set; }
        public bool IsAdmin { get; set; }
    }

    private sealed class MessageActionResponse
    {
        public MessageDto? Message { get; set; }
        public JoinedDto? Joined { get; set; }
    }

    private sealed class JoinedDto
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
    }

    /// <summary>
    /// AsSubstitute, Days and Penalty are nullable, so a plain message without those keys keeps
    /// null for all three. CanDecide and Mine default to false.
    /// </summary>
    private sealed class MessageDto
    {
        public string? Id { get; set; }
        public string? FromUserId { get; set; }
        public string? ToUserId { get; set; }
        public string? FromName { get; set; }
        public string? ToName { get; set; }
        public bool Mine { get; set; }
        public string? Kind { get; set; }
        public string? Body { get; set; }
        public string? CompanyId { get; set; }
        public string? CompanyName { get; set; }
        public string? CompanyTag { get; set; }
        public string? OfferStatus { get; set; }
        public DateTimeOffset? DecidedAt { get; set; }
        public DateTimeOffset? ReadAt { get; set; }
        public DateTimeOffset? CreatedAt { get; set; }
        public bool CanDecide { get; set; }
        public bool? AsSubstitute { get; set; }
        public int? Days { get; set; }
        public long? Penalty { get; set; }
    }

    /// <summary>
    /// Offers here holds StandortDto locations, not OfferDto freight offers. Monthly appears both
    /// here and on each ZweigDto, and both values are read as sent.
    /// </summary>
    private sealed class NiederlassungAntwort
    {
        public List<ZweigDto>? Branches { get; set; }
        public List<StandortDto>? Offers { get; set; }
        public long Balance { get; set; }
        public int RadiusKm { get; set; }
        public int Bonus { get; set; }
        public int Max { get; set; }
        public long Monthly { get; set; }
    }

    private sealed class ZweigDto
    {
        public string? Id { get; set; }
        public string? City { get; set; }
        public string? Country { get; set; }
        public long Price { get; set; }
        public long Monthly { get; set; }
        public long Resale { get; set; }
    }

    private sealed class StandortDto
    {
        public string? City { get; set; }
        public string? Country { get; set; }
        public int Pop { get; set; }
        public long Price { get; set; }
    }

    /// <summary>
    /// Rows and Idle share RowDto, so busy and idle drivers are read the same way. GameMinutes,
    /// From and To are plain ints that read as 0 when absent.
    /// </summary>
    private sealed class TimelineResponse
    {
        public int GameMinutes { get; set; }
        public int From { get; set; }
        public int To { get; set; }
        public List<RowDto>? Rows { get; set; }
        public List<RowDto>? Idle { get; set; }
    }

    private sealed class RowDto
    {
        public string? DriverId { get; set; }
        public string? DriverName { get; set; }
        public List<ItemDto>? Items { get; set; }
    }

    /// <summary>
    /// DeadlineGame and ChainPos are nullable and stay null when an item has no deadline or chain
    /// position. StartGame, EndGame and Minutes are separate keys, and nothing here enforces that
    /// Minutes equals EndGame minus StartGame.
    /// </summary>
    private sealed class ItemDto
    {
        public string? Kind { get; set; }
        public string? Id { get; set; }
        public string? Label { get; set; }
        public string? Cargo { get; set; }
        public string? Status { get; set; }
        public int StartGame { get; set; }
        public int EndGame { get; set; }
        public int Minutes { get; set; }
        public bool Estimated { get; set; }
        public bool Running { get; set; }
        public bool Late { get; set; }
        public string? TruckPlate { get; set; }
        public string? TrailerPlate { get; set; }
        public int? DeadlineGame { get; set; }
        public int? ChainPos { get; set; }
        public int HandlingMinutes { get; set; }
    }

    private sealed class BreakListResponse
    {
        public List<BreakDto>? Breaks { get; set; }
    }

    /// <summary>
    /// StartGame, Minutes and EndGame are each read as sent, and as with ItemDto, none is derived
    /// from the others.
    /// </summary>
    private sealed class BreakDto
    {
        public string? Id { get; set; }
        public string? DriverId { get; set; }
        public int StartGame { get; set; }
        public int Minutes { get; set; }
        public int EndGame { get; set; }
        public string? Note { get; set; }
        public string? Text { get; set; }
    }

    /// <summary>
    /// Internal rather than private, so other code in the assembly can name it as
    /// ConvoyApiClient.DrivingDto. The Rest fields are nullable and stay null when the reply omits
    /// them, while the minute counts and flags fall back to 0 or false.
    /// </summary>
    internal sealed class DrivingDto
    {
        public int DrivingMinutes { get; set; }
        public int DayMinutes { get; set; }
        public int UntilBreak { get; set; }
        public int MaxMinutes { get; set; }
        public int DayMaxMinutes { get; set; }
        public bool Warning { get; set; }
        public bool Over { get; set; }
        public bool DayOver { get; set; }
        public string? Text { get; set; }
        public bool Resting { get; set; }
        public int? RestMinutes { get; set; }
        public int? RestDriving { get; set; }
        public DateTimeOffset? RestStartedAt { get; set; }
        public DateTimeOffset? RestEndsAt { get; set; }
    }

    /// <summary>
    /// Profile stays null if the reply has no profile object.
    /// </summary>
    private sealed class ProfileResponse
    {
        public ProfileDto? Profile { get; set; }
    }

    private sealed partial class ProfileDto
    {
        public string? UserId { get; set; }
        public string? DisplayName { get; set; }
        public string? Username { get; set; }
        public DateTime? CreatedAt { get; set; }
        public string? Banner { get; set; }
        public string? Accent { get; set; }
        public string? Motto { get; set; }
        public string? About { get; set; }
        public string? Country { get; set; }
        public string? FavoriteTruck { get; set; }
        public bool Substitute { get; set; }
        public string? ShowcaseAward { get; set; }
        public string? ShowcaseIcon { get; set; }
        public string? ShowcaseName { get; set; }
        public string? Twitch { get; set; }
        public string? Discord { get; set; }
        public string? Youtube { get; set; }
        /// <summary>
        /// HasAvatar is a plain bool, as in LiveFahrerDto and ConversationDto, so a missing key
        /// reads as false.
        /// </summary>
        public bool HasAvatar { get; set; }
    }
}
