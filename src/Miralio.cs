/*
 * Immutable records and one mutable result class that hold company founding data, change history,
 * ranks and the permission catalogue, shaped for System.Text.Json through JsonElement and
 * JsonPropertyName. Rank and permission types add computed display text through UiText.
 */
#pragma warning disable CA1031, CA2000, CA2234, CA2007, CA1307, CA1063, CA1001, CA1305, CA2100, CA1852, CA1869, CA1515, CA1513, CA1512, CA1510, CA1311, CA5394, CA1849, CA1829, CA1861, CA1416, CA1860, CA1510
#pragma warning disable SYSLIB1045, RS1035
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SyvaVex;

#pragma warning disable IDE1006
public sealed record GruendungInfo(
    IReadOnlyList<RechtsformInfo> Forms, IReadOnlyList<LandInfo> Countries, KreditBedingungen Terms);
public sealed record CompanyChangeInfo(string Id, DateTimeOffset CreatedAt, string ActorName,
    string Action, string TargetName,
    Dictionary<string, JsonElement> Before, Dictionary<string, JsonElement> After);
public sealed record CompanyHistoryResult(CompanyChangeInfo[] Entries, string NextCursor,
    CompanyPermissionInfo[] Catalogue);
public sealed record CompanyRankInfo(string Id, string Name, string Color,
    string[]? Permissions = null)
{
    /// <summary>
    /// Binds the JSON property "_count"; it stays null when that property is absent.
    /// </summary>
    [JsonPropertyName("_count")] public CompanyRankCount? Count { get; init; }
    /// <summary>
    /// Falls back to 0 when Count is missing, so Detail always has a number.
    /// </summary>
    public int Members => Count?.Members ?? 0;
    /// <summary>
    /// The singular form is used only when Members is exactly 1. Null Permissions counts as 0, so 1
    /// member and 3 keys fill the pattern with 1, "Mitglied" and 3.
    /// </summary>
    public string Detail => UiText.F("{0} {1} · {2} Rechte", Members,
        UiText.T(Members == 1 ? "Mitglied" : "Mitglieder"), Permissions?.Length ?? 0);
}
public sealed record CompanyRankCount(int Members);
public sealed record CompanyPermissionInfo(string Key, string Group, string Label)
{
    /// <summary>
    /// Translates on every read; Group and Label stay untranslated.
    /// </summary>
    public string DisplayGroup => UiText.T(Group);
    public string DisplayLabel => UiText.T(Label);
}
public sealed class CompanyRanksResult
{
    /// <summary>
    /// Arrays start empty, so they are not null when the JSON omits them.
    /// </summary>
    public CompanyRankInfo[] Ranks { get; set; } = Array.Empty<CompanyRankInfo>();
    public CompanyPermissionInfo[] Catalogue { get; set; } = Array.Empty<CompanyPermissionInfo>();
    public string[] Permissions { get; set; } = Array.Empty<string>();
    public bool MayManage { get; set; }
    public bool MayAssign { get; set; }
}
#pragma warning restore IDE1006
