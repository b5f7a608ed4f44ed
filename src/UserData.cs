/// <summary>
/// The player's saved record.
/// </summary>
public class UserData : LocalPrefs.Category
{
    public enum ZodiacType
    {
        NormalMode,
    }

    public int starCnt;
    public int bestScore;
    public int maxCombo;
    public int playCnt;
    public int currentSixId;
    public bool removeAD;
    public int dailyBonusDay;
    // Local calendar day (days since 1970) on which the bonus day was last counted.
    public long lastBonusDay;
}
