/// <summary>
/// Keys for the attribution SDK; the value is a placeholder.
/// </summary>
public static class Setup
{
    public const string TENJIN_API_KEY = "YOUR_TENJIN_API_KEY";
}
