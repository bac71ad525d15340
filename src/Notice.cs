/// <summary>
/// A short message shown over play, such as an award's.
/// </summary>
public class Notice
{
    public class Settings
    {
        public string Text;
    }
}
