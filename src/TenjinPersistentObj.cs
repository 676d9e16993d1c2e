/// <summary>
/// Attribution events raised by ad callbacks.
/// </summary>
public static class TenjinPersistentObj
{
    public static void OnAdClicked(string adId)
    {
        Tenjin.getInstance(Setup.TENJIN_API_KEY).SendEvent("ad_clicked");
    }
}
