/*
 * Parses whole numbers typed in the UI culture: spaces are stripped, grouping separators must fall
 * every three digits, then the bare digits are parsed invariantly and overflow fails. TryInt
 * narrows the result to int.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace SyvaVex;

public static class UiNumber
{
    public static bool TryWhole(string? text, out long value)
    {
        value = 0;
        var normalized = (text ?? "").Trim().Replace(" ", "")
            .Replace("\u00A0", "").Replace("\u202F", "");
        var separator = UiText.Culture.NumberFormat.NumberGroupSeparator;
        var escaped = Regex.Escape(separator);
        // With a comma separator this accepts 12345 and 12,345 but rejects 1,23,45.
        if (!Regex.IsMatch(normalized, $@"^[+-]?(?:[0-9]+|[0-9]{{1,3}}(?:{escaped}[0-9]{{3}})+)$",
            RegexOptions.CultureInvariant)) return false;
        return long.TryParse(normalized.Replace(separator, ""), NumberStyles.AllowLeadingSign,
            CultureInfo.InvariantCulture, out value);
    }

    public static bool TryInt(string? text, out int value)
    {
        value = 0;
        return TryWhole(text, out var whole) && whole is >= int.MinValue and <= int.MaxValue
            && (value = (int)whole) == whole;
    }
}
