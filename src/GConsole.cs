using System.Text;

/// <summary>
/// The in-game debug console: the text it shows, appended to by Log. Only its last kMaxLength
/// characters are kept.
/// </summary>
public static class GConsole
{
    private const int kMaxLength = 16384;

    private static StringBuilder s_text = new StringBuilder();

    public static void Log(string text, bool newLine)
    {
        s_text.Append(text);
        if (newLine)
        {
            s_text.Append('\n');
        }
        if (s_text.Length > kMaxLength)
        {
            s_text.Remove(0, s_text.Length - kMaxLength);
        }
    }
}
