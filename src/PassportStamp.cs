using System;
using System.Text.Json.Serialization;

namespace SyvaVex
{
    /// <summary>Der Passstempel einer Stadt.</summary>
    public sealed record PassportStamp(
        string         Key,
        string         Game,
        string         City,
        string         CountryCode,
        string         Country,
        DateTimeOffset FirstSeenAt,
        DateTimeOffset LastSeenAt,
        int            Visits);
}
