using System.Globalization;

namespace SyvaVex;

internal static class Zahl
{
    // Aller sichtbarer Text ist deutsch, die Zahlen nach UiText.Culture: ein
    // dänischer PC sah sonst Euro-Beträge mit Komma.
    private static CultureInfo Culture => UiText.Culture;

    public static string Eur(long wert)
        => wert.ToString("N0", Culture) + " €";

    public static string Km(int wert)
        => wert.ToString("N0", Culture) + " km";

    /// <summary>
    /// Only positive values get a plus. Zero stays "0 €" and negatives keep the format's own minus
    /// sign.
    /// </summary>
    public static string EurMitVorzeichen(long wert)
        => (wert > 0 ? "+" : "") + wert.ToString("N0", Culture) + " €";

    public static string JeKm(double wert)
        => wert.ToString("0.00", Culture) + " € je km";
}
