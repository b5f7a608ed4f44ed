/*
 * Runs one play session in which a ball descends past stacked block sets. It spawns new sets below
 * the last one as the ball nears it, and tracks score, combo and stars. It also tints the
 * background by depth and handles boost, retry, game over and the return to the title scene. Awake
 * builds the ball, copies the gradient material and lays out the first sets through StartGame,
 * then starts StartGameEffect, which moves the private state to InGame when the intro ends.
 * FixedUpdate, NormalChange and Update each act only in the states they check. Star totals and
 * best score are read from and written to TotalManager, and the Text labels here mirror them.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Singleton(CreateInstance = true)]
public class GameManager : SingletonBehaviour<GameManager>
{
    /// <summary>
    /// Phases of a session: WaitStart during the intro, InGame while playing, GameOverWaiting
    /// between GameOver and a retry, and WaitGoLobby while fading out before the title scene loads.
    /// </summary>
    public enum State
    {
        WaitStart,
        InGame,
        GameOverWaiting,
        WaitGoLobby
    }

    public const int BallLayer = 9;
    /// <summary>
    /// World units per unit of BlockSet.BlockDepth when stacking sets, and the height step used by
    /// GetColor.
    /// </summary>
    public static float width = 80;
    /// <summary>
    /// Background gradient pair for play; the intro blends into it and NormalChange starts its
    /// depth blend from it.
    /// </summary>
    public static Color[] StartColor = new Color[2]{ Parse("6A4223"), Parse("3A4583") };

    public List<BlockSet> set;
    public GameObject BlockSpace;

    [System.NonSerialized]
    public GameObject Ball;

    public GameObject DestroyPaticlePrefab;
    public GameObject CollisionPaticlePrefab;

    public Transform DestroyPaticlePosition;

    public Transform LinePosition;
    public LineItem lineItemPrefab;
    /// <summary>
    /// Number of LineItem rows created in StartGame, and the amount RearrangeLineItem adds to an
    /// item's position when recycling it.
    /// </summary>
    static int lineCnt = 8;

    public ScoreItem ScoreItemPrefab;
    public Transform ScoreItemPosition;

    public Text ScoreText;

    public Button exitBtn;

    public Button shareBtn;

    public Text StarCnt;
    public Text BestScore;

    public FollowHexa follow;
    public GameObject endCollider;
    public GameObject liveTrigger;
    public GameObject destroyChecker;
    public GameObject empty;

    public ParticleSystem starPaticle;

    public Animator gameCanvasAnimator;

    public RectTransform starPosition;
    public Text ComboText;
    private Animator ComboTextAnimator;

    public Image adImage;
    public Image gradientImage;

    public List<Image> normalStarPrefabList;
    public List<ShiningStarItem> shiningStarPrefabList;
    /// <summary>
    /// Counts large shining stars so MakeShiningStar stops making big ones once more than 10 exist.
    /// </summary>
    private int shiningBigStarCnt = 0;

    public Button boost50Btn;
    public Button boostHalfBestBtn;

    public Button noAdsBtn;

    public GameObject boostCollider;

    /// <summary>
    /// Per-instance copy of gradientImage's material made in Awake, so color changes here don't
    /// alter the shared asset.
    /// </summary>
    private Material gradientMaterial;

    private CanvasScaler canvasScaler;
    public GameResultPopup gameResult;

    [System.Serializable]
    public class BGGradiant
    {
        public Color top;
        public Color bottom;
    }
    public List<BGGradiant> bgColor;

    public ParticleSystem fallingStarPaticle;

    /// <summary>
    /// Most recently spawned BlockSet; each new set is placed below it, and FixedUpdate measures
    /// the ball's distance to it.
    /// </summary>
    BlockSet last = null;
    public ShopPopup ShopPopup;
    public CommonPopup CommonPopup;
    public BallPrefabSetter BallPrefabSetter;

    private int score = 0;
    private State state = State.WaitStart;
    /// <summary>
    /// True while Boost runs; AddScore then skips best-score updates and AddStar skips awarding
    /// stars.
    /// </summary>
    private bool isBoostMode = false;
    /// <summary>
    /// Set by Retry and passed inverted to gameResult.Init, so the result popup gets false after a
    /// retry has been used.
    /// </summary>
    private bool useRetry = false;
    /// <summary>
    /// Ball's local y captured in GameOver; Retry puts the ball back there.
    /// </summary>
    private float gameOverYPosition = 0f;
    /// <summary>
    /// Guards ShowCombo so only one EShowCombo coroutine runs; extra calls just extend it.
    /// </summary>
    private bool isEShowCombo = false;
    private float startTime;
    private bool changeCombo = false;

    public BGGradiant currentBGColor;
    public BGGradiant nextBGColor;

    /// <summary>
    /// -1 means no background from bgColor has been picked yet; NormalChange uses it to choose the
    /// fixed first gradient and to avoid picking the same index twice in a row.
    /// </summary>
    private int nextBGIndex = -1;
    /// <summary>
    /// Depth at which NormalChange next moves to a new background pair; it grows by nextDepth on
    /// each move.
    /// </summary>
    private float targetChangeBGDepth = 2000;

    /// <summary>
    /// Depth span over which each background change is blended.
    /// </summary>
    private float nextDepth = 3000;

    public State GetState()
    {
        return state;
    }

    /// <summary>
    /// Order matters: StartGame sets state to InGame, but StartGameEffect runs synchronously up to
    /// its first yield and resets state to WaitStart. On a non-restart, the state therefore stays
    /// WaitStart until the intro finishes. On a restart there is no yield, so the coroutine
    /// completes inside Awake and leaves state InGame.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        SingletonBehaviour<TotalManager>.Instance.SetGameManager(this);

        // Ball 적용.
        var ballPrefab = this.BallPrefabSetter.GetBallPrefab(SingletonBehaviour<TotalManager>.Instance.GetCurrentSixId());
        // The ball prefab is chosen by the id from TotalManager, then parented under BlockSpace at
        // local (0, 82) so it shares the block sets' local coordinates.
        this.Ball = Instantiate(ballPrefab);

        this.Ball.transform.SetParent(this.BlockSpace.transform);
        this.Ball.transform.localScale = Vector3.one;
        this.Ball.transform.localPosition = new Vector3(0, 82f, 0);

        ComboText.gameObject.SetActive(false);
        // Combo counters are static on BlockItem, so they are zeroed here to avoid carrying values
        // from a previous session.
        BlockItem.ComboCnt = 0;
        BlockItem.MaxComboCnt = 0;

        canvasScaler = GetComponentInParent<CanvasScaler>();

        // Instantiate gives a material copy; gradientMaterial then points at the copy that the
        // image renders with.
        var newMat = Instantiate(gradientImage.material);
        gradientImage.material = newMat;
        gradientMaterial = gradientImage.material;

        StartGame();

        StartCoroutine(StartGameEffect());
        this.ShopPopup.Close();
        this.CommonPopup.Close();

        // AD 삭제처리.
        if (SingletonBehaviour<TotalManager>.Instance.IsRemoveADUser())
        {
            this.RemoveAD();
        }
    }

    protected override void Start()
    {
        base.Start();

        this.StarCnt.text = SingletonBehaviour<TotalManager>.Instance.GetStarCnt().ToString();
        this.BestScore.text = SingletonBehaviour<TotalManager>.Instance.GetBestScore().ToString();

        this.ComboTextAnimator = this.ComboText.gameObject.GetComponent<Animator>();

        // 게임시작.
        SingletonBehaviour<TotalManager>.Instance.PlayGame();
    }

    /// <summary>
    /// Intro: hides the result popup, turns off camera following and the play colliders, and
    /// enables the empty object. On a first start, it tweens the follow target and blends the
    /// gradient from halfway between the lobby and game colors to the game colors over about 1.3
    /// seconds. On a restart, it snaps the follow target to this object's y. Either way it ends by
    /// setting the final colors, entering InGame and re-enabling the colliders.
    /// </summary>
    IEnumerator StartGameEffect()
    {
        gameResult.gameObject.SetActive(false);

        follow.SetFollow(false);

        endCollider.SetActive(false);
        liveTrigger.SetActive(false);
        destroyChecker.SetActive(false);
        empty.SetActive(true);

        // Vertical offset between this object and the follow target; the tween below moves the
        // target to world y equal to this value.
        var distance = transform.position.y - follow.transform.position.y;
       
        state = State.WaitStart;
        float delay = 1.3f;
        Color[] startCol = new Color[2];
        startCol[0] = Color.Lerp(LobbyScene.StartColor[0], StartColor[0], 0.5f);
        startCol[1] = Color.Lerp(LobbyScene.StartColor[1], StartColor[1], 0.5f);

        Color[] endCol = new Color[2];
        endCol[0] = StartColor[0];
        endCol[1] = StartColor[1];

        if (!SingletonBehaviour<TotalManager>.Instance.IsGameRestart)
        {
            follow.transform.DOMoveY(distance, 1.5f);

            // t rises by deltaTime / delay each frame, so the loop spans about delay seconds; the
            // exact end colors are set after the loop because t stops short of 1.
            for (float t = 0; t < 1.0f; t += Time.deltaTime / delay)
            {
                Color col1 = Color.Lerp(startCol[0], endCol[0], t);
                Color col2 = Color.Lerp(startCol[1], endCol[1], t);
                gradientMaterial.SetColor("_Color", col1);
                gradientMaterial.SetColor("_Color2", col2);
                adImage.color = col2;
                yield return null;
            }
        }
        else
        {
            var pos = follow.transform.position;
            pos.y = transform.position.y;
            follow.transform.position = pos;
        }

        gradientMaterial.SetColor("_Color", endCol[0]);
        gradientMaterial.SetColor("_Color2", endCol[1]);
        adImage.color = endCol[1];

        state = State.InGame;

        follow.SetFollow(true);

        endCollider.SetActive(true);
        liveTrigger.SetActive(true);
        destroyChecker.SetActive(true);
        empty.SetActive(false);
    }

    /// <summary>
    /// Exit sequence: disables play colliders and following, fires the goLobby animator trigger,
    /// and lifts the follow target by 85.6 units. It then fades the gradient and adImage to the
    /// lobby colors over about one second and loads the title scene asynchronously. Setting
    /// WaitGoLobby makes Update ignore Escape during the fade.
    /// </summary>
    IEnumerator GoLobby()
    {
        follow.SetFollow(false);

        endCollider.SetActive(false);
        liveTrigger.SetActive(false);
        destroyChecker.SetActive(false);
        empty.SetActive(true);

        gameCanvasAnimator.SetTrigger("goLobby");

        follow.transform.DOMoveY(follow.transform.position.y + 85.6f, 0.7f);

        state = State.WaitGoLobby;
        float delay = 1f;
        Color[] startCol = new Color[2];
        startCol[0] = gradientMaterial.GetColor("_Color");
        startCol[1] = gradientMaterial.GetColor("_Color2");

        Color[] endCol = new Color[2];
        endCol[0] = LobbyScene.StartColor[0];
        endCol[1] = LobbyScene.StartColor[1];

        for (float t = 0; t < 1.0f; t += Time.deltaTime / delay)
        {
            Color col1 = Color.Lerp(startCol[0], endCol[0], t);
            Color col2 = Color.Lerp(startCol[1], endCol[1], t);
            gradientMaterial.SetColor("_Color", col1);
            gradientMaterial.SetColor("_Color2", col2);
            adImage.color = col2;
            yield return null;
        }

        SceneManager.LoadSceneAsync("title");
    }

    /// <summary>
    /// Accepts six hex digits with an optional # or 0x prefix and returns an opaque color. Any
    /// other length throws, and non-hex digits make byte.Parse throw.
    /// </summary>
    public static Color Parse(string hexstring)
    {
        if (hexstring.StartsWith("#"))
        {
            hexstring = hexstring.Substring(1);
        }

        if (hexstring.StartsWith("0x"))
        {
            hexstring = hexstring.Substring(2);
        }

        if (hexstring.Length != 6)
        {
            throw new System.Exception(string.Format("{0} is not a valid color string.", hexstring));
        }

        byte r = byte.Parse(hexstring.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hexstring.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hexstring.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    /// <summary>
    /// Takes 0-255 channel values, e.g. (255, 128, 0) gives (1, ~0.502, 0, 1).
    /// </summary>
    public static Color Parse(float r, float g, float b)
    {
        return new Color(r / 255, g / 255, b / 255, 1);
    }

    /// <summary>
    /// Called once a boost is bought: hides both boost buttons and the no-ads button (if assigned),
    /// and shows the score label that StartGame hid.
    /// </summary>
    public void UnhideBoost()
    {
        // 광고보기가 활성화 되어있다면 숨겨준다.
        if (this.boost50Btn.gameObject.activeSelf)
        {
            this.boost50Btn.gameObject.SetActive(false);
            this.boostHalfBestBtn.gameObject.SetActive(false);

            if (this.noAdsBtn != null)
            {
                this.noAdsBtn.gameObject.SetActive(false);
            }
        }

        // "Score" 텍스트 보여주기.
        if (!this.ScoreText.gameObject.activeSelf)
        {
            this.ScoreText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Builds the 29-entry color cycle used by GetColor, stacks three random block sets, creates
    /// the line rows, resets the score and wires the button listeners. In NormalMode it also starts
    /// NormalChange every 0.1 seconds after a 0.5-second delay.
    /// </summary>
    public void StartGame()
    {

        colorValiation.Add(Parse("36FFFF"));
        colorValiation.Add(Parse("296AFF"));        
        colorValiation.Add(Parse("C200FF"));       
        colorValiation.Add(Parse("FF6A90"));        
        colorValiation.Add(Parse("FF4536"));

        colorValiation.Add(Parse("FFFF64"));        
        colorValiation.Add(Parse("1ED74D"));
        colorValiation.Add(Parse("36FFFF"));        
        colorValiation.Add(Parse("D300FF"));
        colorValiation.Add(Parse("FFB125"));

        colorValiation.Add(Parse("FFFF00"));
        colorValiation.Add(Parse("FFE025"));
        colorValiation.Add(Parse("FF351D"));
        colorValiation.Add(Parse("FF4EED"));
        colorValiation.Add(Parse("2728FF"));
        colorValiation.Add(Parse("FF4EED"));
        colorValiation.Add(Parse("FF351D"));
        colorValiation.Add(Parse("FFE025"));
        colorValiation.Add(Parse("FFFF00"));
        colorValiation.Add(Parse("FFB125"));

        colorValiation.Add(Parse("D300FF"));
        colorValiation.Add(Parse("36FFFF"));
        colorValiation.Add(Parse("1ED74D"));
        colorValiation.Add(Parse("FFFF64"));
        colorValiation.Add(Parse("FF4536"));

        colorValiation.Add(Parse("FF6A90"));
        colorValiation.Add(Parse("C200FF"));
        colorValiation.Add(Parse("296AFF"));
        colorValiation.Add(Parse("36FFFF"));

        for (int i = 0;i < 3;i++)
        {
            // Each set is a random entry from set; the first sits at startingPosition.y and each
            // later one sits BlockDepth * width below the previous. For example, a previous set at
            // y 0 with BlockDepth 5 puts the next at y -400.
            BlockSet newblock = Instantiate<BlockSet>(set[Random.Range(0, set.Count)]);

            var rigid2Ds = newblock.GetComponentsInChildren<Rigidbody2D>();            
            // All() is used only to run the assignment on every body; the lambda's result is the
            // assigned true, so All goes on to the last body and every Rigidbody2D is made
            // kinematic here.
            rigid2Ds.All(e => e.isKinematic = true);

            newblock.transform.SetParent(BlockSpace.transform);
            newblock.transform.localScale = Vector3.one;

            float yPos = 0f;
            if (i == 0)
                yPos = startingPosition.y;
            else
                yPos = last.transform.localPosition.y - last.BlockDepth * width;

            newblock.transform.localPosition = new Vector3(startingPosition.x, yPos);
            newblock.SetColor();
            last = newblock;
        }

        // Rows get positions 1 through lineCnt; RearrangeLineItem later moves them further along.
        for (int i = 1;i <= lineCnt;i++)
        {
            var line = Instantiate<LineItem>(lineItemPrefab);
            line.transform.SetParent(LinePosition);
            line.transform.localScale = Vector3.one;
            line.SetPosition(i);
            lstLine.Add(line);
        }

        state = State.InGame;

        score = 0;
        ScoreText.text = score.ToString();
        // Score stays hidden until UnhideBoost shows it.
        this.ScoreText.gameObject.SetActive(false);

        exitBtn.onClick.AddListener(() => {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click", false);
            StartCoroutine(GoLobby());
        });

        this.shareBtn.onClick.AddListener(() =>
        {
            ShareScreenShot.instance.ButtonShare();
           
        });

        // Costs 50 stars and boosts to a score of 500; if UseStar fails, the shop opens instead.
        boost50Btn.onClick.AddListener(() =>
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click", false);
            if (SingletonBehaviour<GameManager>.Instance.UseStar(50))
            {
                this.UnhideBoost();
                StartCoroutine(Boost(500));
            }
            else
            {
                this.ShopPopup.Open();
            }
        });

        // Costs 200 stars and boosts to half the best score by integer division, e.g. best 3001
        // gives a target of 1500.
        boostHalfBestBtn.onClick.AddListener(() =>
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click", false);
            if (SingletonBehaviour<GameManager>.Instance.UseStar(200))
            {
                this.UnhideBoost();
                int bestScore = SingletonBehaviour<TotalManager>.Instance.GetBestScore();
                StartCoroutine(Boost(bestScore / 2));
            }
            else
            {
                this.ShopPopup.Open();
            }
        });

        if (SingletonBehaviour<TotalManager>.Instance.CurrentMode == UserData.ZodiacType.NormalMode)
        {
            InvokeRepeating("NormalChange", 0.5f, 0.1f);
        }
    }

    public void GoToLobby()
    {
        this.gameResult.gameObject.SetActive(false);
        StartCoroutine(GoLobby());
    }

    /// <summary>
    /// Hides the shop's remove-ad option and moves the exit button, star count, score and best
    /// score labels to fixed anchored y values.
    /// </summary>
    public void RemoveAD()
    {
        this.ShopPopup.HideRemoveAD();

        var exitBtnRctTrans = this.exitBtn.GetComponent<RectTransform>();
        var exitBtnRctTransPos = exitBtnRctTrans.anchoredPosition;
        exitBtnRctTransPos.y = 590f;
        exitBtnRctTrans.anchoredPosition = exitBtnRctTransPos;

        var starCntRctTrans = this.StarCnt.GetComponent<RectTransform>();
        var starCntRctPos = starCntRctTrans.anchoredPosition;
        starCntRctPos.y = 94f;
        starCntRctTrans.anchoredPosition = starCntRctPos;

        var scoreTextRctTrans = this.ScoreText.GetComponent<RectTransform>();
        var scoreTextRctPos = scoreTextRctTrans.anchoredPosition;
        scoreTextRctPos.y = 10f;
        scoreTextRctTrans.anchoredPosition = scoreTextRctPos;

        var bestScoreTrans = this.BestScore.GetComponent<RectTransform>();
        var bestScorePos = bestScoreTrans.anchoredPosition;
        bestScorePos.y = 94f;
        bestScoreTrans.anchoredPosition = bestScorePos;
    }

    /// <summary>
    /// While the score is below targetScore, the ball's collider is a trigger and the boost
    /// collider is on, and downward speed is capped at 300 each frame. Afterwards score is set to
    /// exactly targetScore and ApplyScore records the best score that AddScore skipped during
    /// boost. Velocity is then halved twice across two frames to slow the ball.
    /// </summary>
    private IEnumerator Boost(int targetScore)
    {
        boostCollider.SetActive(true);
        isBoostMode = true;

        var rigid2D = Ball.GetComponent<Rigidbody2D>();
        var limit = new Vector3(0, -300, 0);

        var polyCollider = Ball.GetComponent<PolygonCollider2D>();
        polyCollider.isTrigger = true;

        // The loop only ends when score reaches targetScore, so it needs score updates from
        // AddScore while it runs.
        while (score < targetScore)
        {
            if (rigid2D.velocity.y < -300)
            {
                rigid2D.velocity = limit;
            }

            yield return null;
        }
        polyCollider.isTrigger = false;

        score = targetScore;

        boostCollider.SetActive(false);
        isBoostMode = false;

        ApplyScore();

        rigid2D.velocity = rigid2D.velocity / 2;
        yield return null;
        rigid2D.velocity = rigid2D.velocity / 2;
    }

    public bool UseRetry()
    {
        return useRetry;
    }

    /// <summary>
    /// Continues a game-over run: the ball is toggled off and on at the recorded game-over height
    /// with its motion and rotation cleared. Combos are reset, play resumes, and a boost is granted
    /// for 50 points past the current score.
    /// </summary>
    public void Retry()
    {
        useRetry = true;
        follow.SetFollow(true);
        gameResult.gameObject.SetActive(false);

        Ball.SetActive(false);
        Ball.transform.localPosition = new Vector3(0, this.gameOverYPosition, Ball.transform.localPosition.z);
        Ball.SetActive(true);

        var rigid2D = Ball.GetComponent<Rigidbody2D>();
        rigid2D.velocity = Vector3.zero;
        rigid2D.angularVelocity = 0f;
        Ball.transform.localEulerAngles = Vector3.zero;

        BlockItem.ComboCnt = 0;
        BlockItem.MaxComboCnt = 0;

        state = State.InGame;

        StartCoroutine(Boost(score + 50));
    }

    /// <summary>
    /// Takes a pooled particle object under DestroyPaticlePosition at worldPos, resets its scale,
    /// zeroes local z and tints the first child ParticleSystem.
    /// </summary>
    public void ShowDestroyPaticle(Vector3 worldPos, Color color)
    {
        var newObj = SingletonBehaviour<ObjectPoolManager>.Instance.SpwanObject(DestroyPaticlePrefab, DestroyPaticlePosition, worldPos);
        newObj.transform.localScale = Vector3.one;
        newObj.transform.localPosition = new Vector3(newObj.transform.localPosition.x, newObj.transform.localPosition.y, 0);
        var paticle = newObj.GetComponentInChildren<ParticleSystem>();
        paticle.startColor = color;
    }

    /// <summary>
    /// Maps height onto the color cycle: each 10 width steps (800 units) advance one entry, and t
    /// is the position inside that span. For example, height 1200 gives step 15, t 0.5 and idx 1,
    /// so the result lies halfway between entries 1 and 2.
    /// </summary>
    public Color GetColor(float height)
    {
        float step = height / GameManager.width;
        float t = (step % 10) / 10;

        // Random jitter: per 86-99 shifts t up by 0.1 and per 71-85 shifts it down, both clamped
        // to 0-1; other rolls leave t unchanged.
        int per = Random.Range(0, 100);
        if (per > 85)
        {
            t = Mathf.Clamp(t + 0.1f, 0f, 1f);
        }
        else if (per > 70)
        {
            t = Mathf.Clamp(t - 0.1f, 0f, 1f);
        }

        int idx = (int)(step / 10 % colorValiation.Count);

        var colorStep1 = idx;
        // Wraps to entry 0 after the last entry, so the cycle blends back into its start.
        var colorStep2 = (idx + 1) % colorValiation.Count;

        return Color.Lerp(colorValiation[colorStep1], colorValiation[colorStep2], t);
    }

    List<Color> colorValiation = new List<Color>();

    /// <summary>
    /// Always updates the score label; best score is only pushed to TotalManager outside boost
    /// mode.
    /// </summary>
    public void AddScore(int addScore)
    {        
        score += addScore;
        ScoreText.text = score.ToString();

        if (this.isBoostMode == false)
        {
            var bestScore = SingletonBehaviour<TotalManager>.Instance.SetBestScore(score);
            this.BestScore.text = bestScore.ToString();
        }
    }

    /// <summary>
    /// If a combo display is already running, this restarts its 0.5-second timer and asks it to
    /// replay the animation; otherwise it starts the display.
    /// </summary>
    public void ShowCombo(int combo)
    {
        if (this.isEShowCombo)
        {
            this.startTime = Time.time;
            this.changeCombo = true;
        }
        else
        {
            StartCoroutine(EShowCombo());
        }        
    }

    /// <summary>
    /// Shows the combo text for at least 0.5 seconds after the latest ShowCombo call. The text is
    /// written once at the start, and each signalled change fires the Play trigger before the text
    /// is hidden.
    /// </summary>
    private IEnumerator EShowCombo()
    {
        this.isEShowCombo = true;
        this.startTime = Time.time;

        ComboText.text = string.Format("{0} Combo", BlockItem.ComboCnt.ToString());
        ComboText.gameObject.SetActive(true);

        this.changeCombo = false;
        while (this.startTime + 0.5f > Time.time)
        {
            if (changeCombo)
            {
                ComboTextAnimator.SetTrigger("Play");
                changeCombo = false;
            }

            yield return null;
        }

        isEShowCombo = false;
        ComboText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Writes score and best score without the boost check in AddScore; Boost calls it when the
    /// boost ends.
    /// </summary>
    void ApplyScore()
    {
        ScoreText.text = score.ToString();
        var bestScore = SingletonBehaviour<TotalManager>.Instance.SetBestScore(score);
        this.BestScore.text = bestScore.ToString();
    }

    /// <summary>
    /// Returns TotalManager's result and refreshes the star label only when the stars were spent.
    /// </summary>
    public bool UseStar(int useCnt)
    {
        if (SingletonBehaviour<TotalManager>.Instance.UseStar(useCnt))
        {
            StarCnt.text = SingletonBehaviour<TotalManager>.Instance.GetStarCnt().ToString();
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Awards one star with a sound outside boost mode. In NormalMode it also adds background stars
    /// and, when currentPosition is under 80, a shining star. For currentPosition up to 200 it sets
    /// the falling-star rate to currentPosition / 100, e.g. 150 gives 1.5.
    /// </summary>
    public void AddStar(int currentPosition)
    {
        if (!isBoostMode)
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "collectStar", false);
            StarCnt.text = SingletonBehaviour<TotalManager>.Instance.AddStar(1).ToString();
        }

        if (SingletonBehaviour<TotalManager>.Instance.CurrentMode == UserData.ZodiacType.NormalMode)
        {
            // Each MakeStar adds 10 children, so this check caps the count near 800 plus one
            // batch.
            if (starPosition.childCount < 800)
            {
                StartCoroutine(MakeStar());
            }

            if (currentPosition < 80)
            {
                StartCoroutine(MakeShiningStar());
            }

            if(currentPosition <= 200)
            {
                this.fallingStarPaticle.emissionRate = currentPosition / 100f;
            }
        }
    }

    public void AddStarWithShop(int addCnt)
    {
        StarCnt.text = SingletonBehaviour<TotalManager>.Instance.AddStar(addCnt).ToString();
    }

    /// <summary>
    /// Chooses a normal star prefab: per 0-64 gives index 2 (65%), 65-93 gives index 1 (29%) and
    /// 94-99 gives index 0 (6%), so normalStarPrefabList needs at least three entries.
    /// </summary>
    int GetIndex()
    {
        int per = UnityEngine.Random.Range(0, 100);

        if (per < 65)
        {
            return 2;
        }
        else if (per < 94)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// 80% of the time returns a uniform depth within the top half of starPosition. Otherwise it
    /// returns half plus the square of a value below sqrt(half), which reaches toward the full
    /// height but clusters near half. For example, a height of 400 gives half 200, and a random 10
    /// gives 300.
    /// </summary>
    float GetHeight()
    {
        int per = UnityEngine.Random.Range(0, 100);
        float selectableHalfHeight = starPosition.rect.height / 2;

        float maxHeight = Mathf.Sqrt(selectableHalfHeight);
        if (per < 80)
        {
            return UnityEngine.Random.Range(0, selectableHalfHeight);
        }
        else
        {
            float random = UnityEngine.Random.Range(0, maxHeight);
            random *= random;

            return selectableHalfHeight + random;
        }
    }

    IEnumerator MakeShiningStar()
    {
        float width = adImage.rectTransform.rect.width / 2f;

        int index = UnityEngine.Random.Range(0, shiningStarPrefabList.Count);
        var star = Instantiate(shiningStarPrefabList[index]);

        star.transform.SetParent(starPosition);

        int per = UnityEngine.Random.Range(0, 100);

        float size = 1f;
        // per 0-75 (76 values) gives a small star; per 76-99 gives a big one only while the big
        // count is 10 or less, so at most 11 big stars are made.
        if (per <= 75 || shiningBigStarCnt > 10)
        {
            size = UnityEngine.Random.Range(0.03f, 0.15f);
        }
        else
        {
            shiningBigStarCnt++;
            size = UnityEngine.Random.Range(0.4f, 0.7f);
        }

        star.transform.localScale = new Vector3(size, size, 1f);

        float x = UnityEngine.Random.Range(-width, width);
        float y = -GetHeight();
        star.transform.localPosition = new Vector3(x, y, 0);

        // Stars start fully transparent and fade to a random alpha over 0.5 seconds with DOTween.
        var col = new Color(1f, 1f, 1f, 0f);
        star.main.color = col;
        star.overay.color = col;

        col.a = UnityEngine.Random.Range(0.8f, 1f);
        star.main.DOColor(col, 0.5f);
        star.overay.DOColor(col, 0.5f);

        yield return null;
    }


    /// <summary>
    /// Spawns 10 normal stars, one per frame, at random x within half of adImage's width and at a
    /// depth from GetHeight, each fading in to an alpha of 0.1-1.
    /// </summary>
    IEnumerator MakeStar()
    {
        float width = adImage.rectTransform.rect.width / 2f;

        for (int i = 0; i < 10; i++)
        {
            int index = GetIndex();
            var star = Instantiate(normalStarPrefabList[index]);
            star.transform.SetParent(starPosition);
            star.transform.localScale = Vector3.one;

            float x = UnityEngine.Random.Range(-width, width);
            float y = -GetHeight();
            star.transform.localPosition = new Vector3(x, y, 0);

            var col = new Color(1f, 1f, 1f, 0f);
            star.color = col;

            col.a = UnityEngine.Random.Range(0.1f, 1f);
            star.DOColor(col, 0.5f);

            yield return null;
        }
    }

    /// <summary>
    /// Stops play and camera following, and records the ball height for Retry; GameOverProcess then
    /// acts only while this state holds.
    /// </summary>
    public void GameOver()
    {
        state = State.GameOverWaiting;
        gameOverYPosition = Ball.transform.localPosition.y;
        follow.SetFollow(false);
    }

    /// <summary>
    /// Posts the score, and the max combo if any, to leaderboards, stores the combo in TotalManager
    /// and shows the result popup. The achievement checks are separate ifs, so a score of 6000
    /// completes the 5000, 1000 and 500 achievements.
    /// </summary>
    public void GameOverProcess()
    {
        if (state == State.GameOverWaiting)
        {
            // 스코어 업데이트.
            GoogleServiceManager.Instance.UpdateLeaderBoardScore(score, "LEADERBOARD_SCORE_ID");

            if (BlockItem.MaxComboCnt > 0)
            {
                GoogleServiceManager.Instance.UpdateLeaderBoardScore(BlockItem.MaxComboCnt, "LEADERBOARD_COMBO_ID");
                SingletonBehaviour<TotalManager>.Instance.SetMaxCombo(BlockItem.MaxComboCnt);
            }
            
            gameResult.gameObject.SetActive(true);
            gameResult.Init(!useRetry);

            if (score > 10000)
            {
                GoogleServiceManager.Instance.CompleteAchievement("ACHIEVEMENT_SCORE_10000_ID");
            }

            if (score > 5000)
            {
                GoogleServiceManager.Instance.CompleteAchievement("ACHIEVEMENT_SCORE_5000_ID");
            }

            if (score > 1000)
            {
                GoogleServiceManager.Instance.CompleteAchievement("ACHIEVEMENT_SCORE_1000_ID");
            }
            if (score > 500)
            {
                GoogleServiceManager.Instance.CompleteAchievement("ACHIEVEMENT_SCORE_500_ID");
            }
        }
    }

    /// <summary>
    /// Same pooling and z reset as ShowDestroyPaticle, but with the collision prefab and no tint.
    /// </summary>
    public void ShowCollisionPaticle(Vector2 worldPos)
    {
        var newObj = SingletonBehaviour<ObjectPoolManager>.Instance.SpwanObject
            (CollisionPaticlePrefab, DestroyPaticlePosition, worldPos);
        newObj.transform.localScale = Vector3.one;
        newObj.transform.localPosition = new Vector3(newObj.transform.localPosition.x, newObj.transform.localPosition.y, 0);
    }    
    
    /// <summary>
    /// Runs every 0.1 seconds while InGame and uses ball depth (negated local y). Up to 2000 it
    /// blends from StartColor toward a fixed pair by (depth / 2000) squared, e.g. depth 1000 gives
    /// t 0.25. Beyond that it blends between successive random pairs from bgColor, one change per
    /// nextDepth of descent.
    /// </summary>
    void NormalChange()
    {
        if(state != State.InGame)
        {
            return;
        }

        float curHeight = -Ball.transform.localPosition.y;

        if (curHeight < 2000f)
        {
            Color[] startColor = new Color[2];
            startColor[0] = StartColor[0];
            startColor[1] = StartColor[1];

            Color[] endCol = new Color[2];
            endCol[0] = Parse("1D60B3");
            endCol[1] = Parse("080B2B");


            float diff = curHeight / 2000f;

            Color col1 = Color.Lerp(startColor[0], endCol[0], diff* diff);
            Color col2 = Color.Lerp(startColor[1], endCol[1], diff* diff);
            gradientMaterial.SetColor("_Color", col1);
            gradientMaterial.SetColor("_Color2", col2);
            adImage.color = col2;
        }
        else
        {
            // On crossing the target depth, the previous next pair becomes the current one (or the
            // fixed pair on the first crossing). A new index different from the last is picked,
            // and the target moves 3000 deeper. For example, depth 2600 first sets the target to
            // 5000, so diff is (2600 - 2000) / 3000 = 0.2 and t is 0.04.
            if (this.targetChangeBGDepth < curHeight)
            {
                if (nextBGIndex == -1)
                {
                    currentBGColor.bottom = Parse("1D60B3");
                    currentBGColor.top = Parse("080B2B");
                }
                else
                {
                    currentBGColor.bottom = this.nextBGColor.bottom;
                    currentBGColor.top = this.nextBGColor.top;
                }

                while (true)
                {
                    var index = UnityEngine.Random.Range(0, this.bgColor.Count);
                    if (index != nextBGIndex)
                    {
                        this.nextBGIndex = index;
                        break;
                    }
                }
       
                this.nextBGColor = this.bgColor[this.nextBGIndex];
                this.targetChangeBGDepth += this.nextDepth;
            }

            float diff = (curHeight - (this.targetChangeBGDepth - this.nextDepth)) / this.nextDepth;

            Color col1 = Color.Lerp(currentBGColor.bottom, nextBGColor.bottom, diff* diff);
            Color col2 = Color.Lerp(currentBGColor.top, nextBGColor.top, diff* diff);
            gradientMaterial.SetColor("_Color", col1);
            gradientMaterial.SetColor("_Color2", col2);
            adImage.color = col2;
        }

        curHeight = -Ball.transform.localPosition.y;
        // Below a depth of 2000, the star emission rate is depth / 1500 capped at 40, e.g. 3000
        // gives 2; the cap is reached at 60000.
        if (curHeight > 2000)
        {
            float starEmmitRate = curHeight/ 1500;
            starEmmitRate = Mathf.Min(40, starEmmitRate);

            starPaticle.emissionRate = starEmmitRate;
        }
        
    }

    /// <summary>
    /// Opens the shared confirm popup from TotalManager; OK quits the application and Cancel has no
    /// action.
    /// </summary>
    public void OnBackProgress()
    {
        SingletonBehaviour<TotalManager>.Instance.GetCommonPopup().Open()
            .SetTitle(LanuageUtility.Localize("Quit"))
            .SetOKBtn(LanuageUtility.Localize("OK"), () =>
            {
                Application.Quit();
            })
            .SetCancelBtn(LanuageUtility.Localize("Cancel"), null)
            .SetMainContent(LanuageUtility.Localize("Exit Game?"));
    }

    /// <summary>
    /// Escape closes the topmost open layer in this order: common popup, shop, result popup. If
    /// none is open it returns to the lobby. Escape is ignored during the intro and the exit fade.
    /// </summary>
    void Update()
    {
        if(state == State.WaitStart || state == State.WaitGoLobby)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(SoundManager.SoundType.FX, "click", false);
            if (this.CommonPopup.gameObject.activeSelf)
            {
                this.CommonPopup.OnBackProgress();
            }
            else if(this.ShopPopup.gameObject.activeSelf)
            {
                this.ShopPopup.OnBackProgress();               
            }
            else if (this.gameResult.gameObject.activeSelf)
            {
                this.gameResult.OnBackProgress();               
            }
            else
            {
                StartCoroutine(GoLobby());
            }
        }
    }

    /// <summary>
    /// Keeps the path filled: once the ball is within 600 units of the last set, one new random set
    /// is stacked below it. At most one set is added per physics step.
    /// </summary>
    void FixedUpdate()
    {
        if (state != State.InGame)
        {
            return;
        }

        if (Vector3.Distance(last.transform.localPosition, Ball.transform.localPosition) < 600f)
        {
            BlockSet newblock = Instantiate<BlockSet>(set[Random.Range(0, set.Count)]);

            var rigid2Ds = newblock.GetComponentsInChildren<Rigidbody2D>();
            // As in StartGame, the lambda returns the assigned true, so All() makes every
            // Rigidbody2D of the new set kinematic.
            rigid2Ds.All(e => e.isKinematic = true);
                
            newblock.transform.SetParent(BlockSpace.transform);
            newblock.transform.localScale = Vector3.one;


            float yPos = last.transform.localPosition.y - last.BlockDepth * width;

            newblock.transform.localPosition = new Vector3(startingPosition.x, yPos);
            newblock.SetColor();
            last = newblock;
        }
    }

    /// <summary>
    /// Field initializers run before Awake, so StartGame can already use these lists and positions.
    /// </summary>
    List<LineItem> lstLine = new List<LineItem>();
    Vector2 startingPosition = new Vector2(-198, 0);
    /// <summary>
    /// Recycles a row by moving it to the end of the list and advancing its position by lineCnt,
    /// e.g. position 3 becomes 11.
    /// </summary>
    public void RearrangeLineItem(LineItem item)
    {
        lstLine.Remove(item);

        item.SetPosition(item.position + lineCnt);
        lstLine.Add(item);
    }

}
