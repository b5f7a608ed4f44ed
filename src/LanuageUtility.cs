/// <summary>
/// Extension shortcut that translates a string through the shared localization manager.
/// </summary>
public static class LanuageUtility
{
    public static string Localize(this string str)
    {
        return LanguageLocalizeManager.Instance.Translate(str);
    }
}
