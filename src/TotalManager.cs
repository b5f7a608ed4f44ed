/*
 * Awake loads UserData and moves the daily bonus on. Start signs in, picks the language and
 * registers the sound clips with SoundManager. The getters read the loaded UserData, and every
 * change saves it at once. Star changes go through SetStarCnt, which also dispatches ChangeStar so
 * listeners can refresh. The best score and max combo are only replaced by higher values.
 */
using UnityEngine;

/// <summary>
/// The player's lasting state, saved in UserData, and the app's start: sign-in, language and the
/// sound clips.
/// </summary>
[Singleton(CreateInstance = true, DontDestroyOnLoad = true)]
public class TotalManager : SingletonBehaviour<TotalManager>
{
    /// <summary>
    /// Start loads clips named piano_0 up to piano_7 for the default count of 8.
    /// </summary>
    public int pianoSoundCnt = 8;
    public UserData.ZodiacType CurrentMode = UserData.ZodiacType.NormalMode;
    public bool IsGameRestart { get; set; }
    // True when this start began a new daily bonus day that the lobby has not shown yet.
    public bool IsNewBonusDay { get; set; }

    private UserData userData;
    private GameManager gameManager;

    protected override void Awake()
    {
        base.Awake();

        this.userData = LocalPrefs.GetCategory<UserData>();

        // One more bonus day on each next calendar day; a missed day or the end of the week
        // starts again at day 1.
        long today = TimeUtility.UnixTime(System.DateTime.Now.Date) / (24 * 60 * 60);
        // Days are counted as whole days since the epoch from local midnight. For example, with
        // lastBonusDay = today − 1 and dailyBonusDay 3, the day becomes 4. If dailyBonusDay was 7,
        // or the last bonus was two days ago, it becomes 1.
        if (this.userData.lastBonusDay != today)
        {
            bool nextDay = this.userData.lastBonusDay == today - 1 && this.userData.dailyBonusDay < 7;
            this.userData.dailyBonusDay = nextDay ? this.userData.dailyBonusDay + 1 : 1;
            this.userData.lastBonusDay = today;
            this.userData.Save();
            this.IsNewBonusDay = true;
        }
    }

    protected override void Start()
    {
        base.Start();

        GoogleServiceManager.Instance.Login();
        // A Korean system language gives "KO"; every other language gives "EN".
        LanguageLocalizeManager.Instance.SetLanguage(Application.systemLanguage == SystemLanguage.Korean ? "KO" : "EN");

        var soundManager = SingletonBehaviour<SoundManager>.Instance;
        soundManager.AddFX("click", Resources.Load<AudioClip>("click"));
        soundManager.AddFX("collectStar", Resources.Load<AudioClip>("collectStar"));
        for (int i = 0; i < this.pianoSoundCnt; i++)
        {
            var soundName = string.Format("piano_{0}", i);
            soundManager.AddFX(soundName, Resources.Load<AudioClip>(soundName));
        }
    }

    public void SetGameManager(GameManager manager)
    {
        this.gameManager = manager;
    }

    public CommonPopup GetCommonPopup()
    {
        // Before any GameManager is set, as in the title scene, the inactive CommonPopup is found
        // by type.
        return this.gameManager != null ? this.gameManager.CommonPopup : FindObjectOfType<CommonPopup>(true);
    }

    public SixPopup GetSixPopup()
    {
        return FindObjectOfType<SixPopup>(true);
    }

    public int GetCurrentSixId()
    {
        return this.userData.currentSixId;
    }

    public bool IsRemoveADUser()
    {
        return this.userData.removeAD;
    }

    public int GetStarCnt()
    {
        return this.userData.starCnt;
    }

    public int GetBestScore()
    {
        return this.userData.bestScore;
    }

    public int GetPlayCnt()
    {
        return this.userData.playCnt;
    }

    public int GetDailyBonusDay()
    {
        return this.userData.dailyBonusDay;
    }

    public void PlayGame()
    {
        this.userData.playCnt++;
        this.userData.Save();
    }

    public bool UseStar(int useCnt)
    {
        // With too few stars nothing changes and false is returned. An equal count succeeds: 5
        // stars using 5 leaves 0.
        if (this.userData.starCnt < useCnt)
        {
            return false;
        }

        SetStarCnt(this.userData.starCnt - useCnt);
        return true;
    }

    public int AddStar(int addCnt)
    {
        // Returns the new count after saving and notifying.
        SetStarCnt(this.userData.starCnt + addCnt);
        return this.userData.starCnt;
    }

    public int SetBestScore(int score)
    {
        // Only a higher score replaces the best, and the stored best is returned either way: best
        // 120 and score 100 returns 120.
        if (score > this.userData.bestScore)
        {
            this.userData.bestScore = score;
            this.userData.Save();
        }

        return this.userData.bestScore;
    }

    public void SetMaxCombo(int combo)
    {
        if (combo > this.userData.maxCombo)
        {
            this.userData.maxCombo = combo;
            this.userData.Save();
        }
    }

    void SetStarCnt(int starCnt)
    {
        this.userData.starCnt = starCnt;
        this.userData.Save();
        // The event is dispatched with a null argument under the name "ChangeStar".
        MessageRoutingManager.gs_oInstance.DispatchEvent(MessageIDDefine.Type.ChangeStar.ToString(), null);
    }
}
