// Stand-in for the UniClipboard plug-in's UniClipboard (the device clipboard is not available here).
// The clipboard is kept in memory.
public static class UniClipboard
{
    private static string s_text = string.Empty;

    public static void SetText(string str)
    {
        s_text = str ?? string.Empty;
    }

    public static string GetText()
    {
        return s_text;
    }
}
