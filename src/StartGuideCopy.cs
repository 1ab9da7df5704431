/*
 * Chooses German or English text by the global UiText.English flag.
 */
namespace SyvaVex;

public static class StartGuideCopy
{
    public static string Text(string de, string en)
        => UiText.English ? en : de;
}
