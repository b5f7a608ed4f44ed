using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RoundTests : GameTest
{
    /// <summary>
    /// These come in tower order, top set first; several tests rely on index 0 being the highest
    /// set and Last being the lowest.
    /// </summary>
    static BlockSet[] Sets(GameManager game) { return game.BlockSpace.GetComponentsInChildren<BlockSet>(); }

    static string[] Clips(string root)
    {
        // One entry per AudioSource, in child order, with null for a source that has no clip, so
        // whole arrays can be compared slot by slot.
        return GameObject.Find(root).GetComponentsInChildren<AudioSource>().Select(s => s.clip == null ? null : s.clip.name).ToArray();
    }

    [Fact]
    public void ARoundStartsWithTheSixTheTowerAndSavedCounts()
    {
        Saved(u => { u.starCnt = 7; u.bestScore = 120; u.currentSixId = 1; });
        Load("main");
        var game = Game;
        Assert.Equal("Ball1(Clone)", game.Ball.name);
        var sets = Sets(game);
        Assert.Equal(3, sets.Length);
        // Each set sits below the one above it by that set's BlockDepth times 80 units.
        Assert.Equal(sets[0].transform.localPosition.y - sets[0].BlockDepth * 80, sets[1].transform.localPosition.y);
        Assert.NotEqual(Color.white, sets[2].items[0].GetComponent<SpriteRenderer>().color);
        Assert.Equal(Enumerable.Range(1, 8), game.LinePosition.GetComponentsInChildren<LineItem>().Select(l => l.position));
        Assert.Equal(GameManager.State.WaitStart, game.GetState());
        Assert.False(game.endCollider.activeSelf);

        // Waiting 1.5 seconds passes the intro, so the state moves from WaitStart to InGame and
        // the colliders are switched on.
        Engine.Run(1.5f);
        Assert.Equal(GameManager.State.InGame, game.GetState());
        Assert.True(game.endCollider.activeSelf && game.liveTrigger.activeSelf && game.destroyChecker.activeSelf);
        Assert.False(game.empty.activeSelf);
        Assert.Equal("7", game.StarCnt.text);
        Assert.Equal("120", game.BestScore.text);
        Assert.Equal(1, Saved().playCnt);
    }

    [Fact]
    public void TapsScoreByComboWithTextItemsParticlesAndNotes()
    {
        var game = Play();
        // The first three blocks of the first set are worth 5, 6 and 7, which sums to the 18 shown
        // and saved as best score, and each block plays the next piano note.
        Do("tap 0 0");
        Do("tap 0 1");
        Do("tap 0 2");
        Assert.Equal("18", game.ScoreText.text);
        Assert.True(game.ScoreText.gameObject.activeSelf);
        Assert.False(game.boost50Btn.gameObject.activeSelf || game.boostHalfBestBtn.gameObject.activeSelf);
        Assert.Equal(18, Saved().bestScore);
        Assert.Equal(new[] { "5", "6", "7" }, Engine.Active<ScoreItem>().Select(s => s.text.text));
        Assert.Equal(3, Engine.Active<ParticleSystem>().Count(p => p.name == "DestroyParticle(Clone)"));
        Assert.Equal(new[] { "piano_0", "piano_1", "piano_2", null, null }, Clips("FXOnce"));

        // After 0.3 seconds the combo label reads 2 for three taps; by 0.9 seconds it and the
        // score popups are gone.
        Engine.Run(0.3f);
        Assert.Equal("2 Combo", game.ComboText.text);
        Engine.Run(0.6f);
        Assert.False(game.ComboText.gameObject.activeSelf);
        Assert.Empty(Engine.Active<ScoreItem>());
    }

    [Fact]
    public void TheComboScoreRisesByBandsAndCapsAtForty()
    {
        // Worked pairs: combo 0 gives 5, 5 gives 10, 6 gives 12, 10 gives 20, 11 gives 23, 14
        // gives 32, and 15 or more gives 40.
        var combos = new[] { 0, 5, 6, 10, 11, 14, 15, 99 };
        Assert.Equal(new[] { 5, 10, 12, 20, 23, 32, 40, 40 }, combos.Select(BlockItem.GetComboScore));
    }

    [Fact]
    public void TheColourParserTakesSixHexDigitsOnly()
    {
        // The # and 0x prefixes are stripped first; FF8000 becomes red 1, green 128/255 and blue
        // 0. Too few digits throws Exception, and non-hex digits throw FormatException.
        Assert.Equal(GameManager.Parse("#FF8000").ToString(), GameManager.Parse("0xFF8000").ToString());
        Assert.Equal(new Color(1, 128 / 255f, 0).ToString(), GameManager.Parse("FF8000").ToString());
        Assert.Throws<System.Exception>(() => GameManager.Parse("#FFF"));
        Assert.Throws<System.FormatException>(() => GameManager.Parse("GG0000"));
    }

    [Fact]
    public void PianoNotesBounceBetweenTheEnds()
    {
        Play();
        // With only three notes, five taps climb 0, 1, 2 and then walk back down 1, 0 instead of
        // wrapping round.
        Total.pianoSoundCnt = 3;
        for (int i = 0; i < 5; i++) Do("tap 0 " + i);
        Assert.Equal(new[] { "piano_0", "piano_1", "piano_2", "piano_1", "piano_0" }, Clips("FXOnce"));
    }

    [Fact]
    public void TheTowerGrowsBelowAndLosesClearedSets()
    {
        var game = Play();
        var first = Sets(game)[0];
        int count = Sets(game).Length;
        for (int i = 0; i < first.items.Count; i++) Do("tap 0 " + i);
        // This relies on UnityEngine.Object equality, under which a destroyed object equals null.
        Assert.True(first == null);
        Assert.Equal(count - 1, Sets(game).Length);

        var last = Sets(game).Last();
        // Moving the ball to 100 above the lowest set adds a new set below it, which brings the
        // count back and keeps the BlockDepth times 80 spacing.
        Do("ball " + (last.transform.localPosition.y + 100));
        var sets = Sets(game);
        Assert.Equal(count, sets.Length);
        Assert.Equal(last.transform.localPosition.y - last.BlockDepth * 80, sets.Last().transform.localPosition.y);

        var body = Sets(game)[0].items[0].GetComponent<Rigidbody2D>();
        Assert.True(body.isKinematic);
        // Entering LiveTrigger frees a block to fall by clearing isKinematic. DestroyChecker hides
        // a block it touches, and it hides the ball itself when the ball enters it.
        Do("enter LiveTrigger block 0 0");
        Assert.False(body.isKinematic);
        Do("enter DestroyChecker block 0 1");
        Assert.False(Sets(game)[0].items[1].gameObject.activeSelf);
        Do("enter DestroyChecker");
        Assert.False(game.Ball.activeSelf);
    }

    [Fact]
    public void OnlyAHardHitMakesACollisionParticle()
    {
        Play();
        // A third argument of 7 makes no collision particle while 8 does, so the cut-off lies
        // between them.
        Do("hit 0 0 7");
        Assert.DoesNotContain(Engine.Active<ParticleSystem>(), p => p.name == "CollisionParticle(Clone)");
        Do("hit 0 0 8");
        Assert.Contains(Engine.Active<ParticleSystem>(), p => p.name == "CollisionParticle(Clone)");
    }

    [Fact]
    public void ALineGivesOneStarPerPassAndComesBackEightLinesOn()
    {
        var game = Play();
        Do("ball -700");
        // Entering the same line twice pays only once: one star, the collect sound, and the
        // falling-star emission set to 0.01.
        Do("enter line 1");
        Do("enter line 1");
        Assert.Equal("1", game.StarCnt.text);
        Assert.Equal(1, Saved().starCnt);
        Assert.Contains("collectStar", Clips("FXOnce"));
        Assert.Equal(0.01f, game.fallingStarPaticle.emissionRate);

        Engine.Run(0.5f);
        Assert.Equal(11, game.starPosition.childCount);
        var positions = game.LinePosition.GetComponentsInChildren<LineItem>().Select(l => l.position).OrderBy(p => p);
        // After half a second the passed line at position 1 is placed again at 9, eight lines
        // further on, so the positions run 2 to 9.
        Assert.Equal(Enumerable.Range(2, 8), positions);
    }

    [Fact]
    public void BackgroundAndStarEmissionFollowDepth()
    {
        var game = Play();
        var material = game.gradientImage.material;
        Do("ball -1000");
        Engine.Run(0.2f);
        // At depth 1000 the top colour lies a quarter of the way from the first start colour to
        // 1D60B3, and the ad image copies the second colour.
        var expected = Color.Lerp(GameManager.StartColor[0], GameManager.Parse("1D60B3"), 0.25f);
        Assert.Equal(expected.ToString(), material.GetColor("_Color").ToString());
        Assert.Equal(material.GetColor("_Color2"), game.adImage.color);

        Do("ball -30000");
        Engine.Run(0.2f);
        // The star emission is 20 at depth 30000 and 40 at depth 90000.
        Assert.Equal(20f, game.starPaticle.emissionRate, 3);
        Assert.Contains(game.nextBGColor, game.bgColor);
        Do("ball -90000");
        Engine.Run(0.2f);
        Assert.Equal(40f, game.starPaticle.emissionRate);
    }

    [Fact]
    public void TheFiftyStarBoostClearsSetsUpToFiveHundred()
    {
        Saved(u => u.starCnt = 60);
        var game = Play();
        // Sixty stars less the cost of 50 leaves 10; the boost turns the ball into a trigger and
        // switches on the boost collider, which clears a whole set on contact.
        Do("click Boost50");
        Assert.Equal("10", game.StarCnt.text);
        Assert.True(game.boostCollider.activeSelf);
        Assert.True(game.Ball.GetComponent<PolygonCollider2D>().isTrigger);

        var set = Sets(game)[0];
        Do("enter BoostCollider block 0 0");
        Assert.True(set == null);
        Assert.Equal(0, Saved().bestScore);

        // The boost clears earned 20, so adding 480 reaches 500; at 500 the boost ends and only
        // then is 500 saved as best.
        game.AddScore(480);
        Engine.Step();
        Assert.Equal("500", game.ScoreText.text);
        Assert.False(game.boostCollider.activeSelf);
        Assert.Equal(500, Saved().bestScore);
    }

    [Fact]
    public void TheHalfBestBoostCostsTwoHundredAndShortOfStarsTheShopOpens()
    {
        Saved(u => { u.starCnt = 250; u.bestScore = 901; });
        var game = Play();
        // Half of the best, 901, is 450 in whole numbers, and the boost costs 200 of the 250
        // stars, leaving 50.
        Do("click BoostHalfBest");
        game.AddScore(450);
        Engine.Step();
        Assert.Equal("450", game.ScoreText.text);
        Assert.Equal(50, Saved().starCnt);

        // A second round with only 50 stars opens the shop instead, starts no boost and spends
        // nothing.
        game = Play();
        Do("click BoostHalfBest");
        Assert.True(game.ShopPopup.gameObject.activeSelf);
        Assert.False(game.boostCollider.activeSelf);
        Assert.Equal(50, Saved().starCnt);
    }

    [Fact]
    public void TheBallLeavingTheTowerEndsTheRoundWithScoresAndAchievements()
    {
        var game = Play();
        var platform = (PlayGamesPlatform)Social.Active;
        platform.Scores.Clear();
        platform.Achievements.Clear();
        Do("tap 0 0");
        Do("tap 0 1");
        Do("tap 0 2");
        game.AddScore(1200);
        // The end collider does nothing until the game-over trigger has been entered first.
        Do("enter EndCollider");
        Assert.False(game.gameResult.gameObject.activeSelf);

        Do("enter GameOverTrigger");
        Assert.Equal(GameManager.State.GameOverWaiting, game.GetState());
        Do("enter EndCollider");
        Assert.True(game.gameResult.Retry.activeSelf);
        Assert.False(game.gameResult.Restart.activeSelf);
        // Taps 5 + 6 + 7 plus 1200 give 1218 on the score board and a best combo of 2. The
        // achievements for 500 and 1000 are both unlocked, and a first game over offers Retry, not
        // Restart.
        Assert.Contains(new System.Collections.Generic.KeyValuePair<string, long>("LEADERBOARD_SCORE_ID", 1218), platform.Scores);
        Assert.Contains(new System.Collections.Generic.KeyValuePair<string, long>("LEADERBOARD_COMBO_ID", 2), platform.Scores);
        Assert.Equal(new[] { "ACHIEVEMENT_SCORE_1000_ID", "ACHIEVEMENT_SCORE_500_ID" }, platform.Achievements.Keys.OrderBy(k => k));
        Assert.Equal(2, Saved().maxCombo);
    }

    /// <summary>
    /// The ball crosses the game-over trigger at height -300 and the end collider at -900, with 5
    /// points scored.
    /// </summary>
    static GameManager Over()
    {
        var game = Play();
        Do("tap 0 0");
        Do("ball -300");
        Do("enter GameOverTrigger");
        Do("ball -900");
        Do("enter EndCollider");
        return game;
    }

    [Fact]
    public void ARetryForStarsPutsTheBallBackAndBoostsFifty()
    {
        Saved(u => u.starCnt = 200);
        var game = Over();
        // The retry spends all 200 stars, puts the ball back at -300 where it crossed the trigger,
        // and starts a boost.
        Do("click StarRetry");
        Assert.False(game.gameResult.gameObject.activeSelf);
        Assert.Equal(-300, game.Ball.transform.localPosition.y);
        Assert.Equal(GameManager.State.InGame, game.GetState());
        Assert.True(game.boostCollider.activeSelf);
        Assert.Equal(0, Saved().starCnt);

        game.AddScore(60);
        Do("enter GameOverTrigger");
        Do("enter EndCollider");
        Assert.Equal("55", game.ScoreText.text);
        // A second game over in the same round offers only Restart, so a round gets one retry.
        Assert.True(game.gameResult.Restart.activeSelf);
        Assert.False(game.gameResult.Retry.activeSelf);
    }

    [Fact]
    public void ARetryWithoutStarsOpensTheShop()
    {
        var game = Over();
        // No stars were saved, so the retry opens the shop and the round stays in GameOverWaiting.
        Do("click StarRetry");
        Assert.True(game.ShopPopup.gameObject.activeSelf);
        Assert.Equal(GameManager.State.GameOverWaiting, game.GetState());
    }

    [Fact]
    public void ARewardedAdRetriesAndWithoutAnAdANoticeShows()
    {
        var game = Over();
        // With no ad ready, only a notice is shown. Once OK is clicked and an ad is ready, the
        // rewarded video plays and the round resumes.
        Advertisement.SetReady(false);
        Do("click ADRetry");
        Assert.Equal("AD Not Available Now.", GameObject.Find("PopupContent").GetComponent<Text>().text);
        Assert.Equal(GameManager.State.GameOverWaiting, game.GetState());

        Do("click OK");
        Advertisement.SetReady(true);
        int shown = Advertisement.Shown.Count;
        Do("click ADRetry");
        Assert.Equal("rewardedVideo", Advertisement.Shown[shown]);
        Assert.Equal(GameManager.State.InGame, game.GetState());
    }

    [Fact]
    public void TheResultPopupSkipsSharesAndRestartsWithAnAdEveryThirdPlay()
    {
        // Play raises the saved count from 2 to 3, so this third play shows an ad on Restart.
        Saved(u => u.playCnt = 2);
        var game = Over();
        Do("click TapSkip");
        Assert.True(game.gameResult.Restart.activeSelf);
        Do("click ShareResult");
        Assert.True(game.gameResult.Share.activeSelf);
        Assert.Equal("5", game.gameResult.ScoreText.text);
        Do("click ShareNow");
        // The shared image is a file written under this test's save folder.
        Assert.StartsWith(dataPath, ShareSheet.LastShared);
        Assert.True(System.IO.File.Exists(ShareSheet.LastShared));
        Do("click Prev");
        Assert.True(game.gameResult.Restart.activeSelf && !game.gameResult.Share.activeSelf);

        int shown = Advertisement.Shown.Count;
        Do("click Restart");
        Assert.Equal(shown + 1, Advertisement.Shown.Count);
        // Restart sets the restart flag, and the next frame's new GameManager starts straight in
        // InGame with a score of 0.
        Assert.True(Total.IsGameRestart);
        Engine.Step();
        Assert.NotSame(game, Game);
        Assert.Equal("0", Game.ScoreText.text);
        Assert.Equal(GameManager.State.InGame, Game.GetState());
    }

    [Fact]
    public void MainMenuFadesToTheTitleScene()
    {
        Over();
        Do("click TapSkip");
        Do("click MainMenu");
        // The state is WaitGoLobby during the fade, and after 1.1 seconds the title scene is
        // active.
        Assert.Equal(GameManager.State.WaitGoLobby, Game.GetState());
        Engine.Run(1.1f);
        Assert.Equal("title", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BackClosesPopupsInTurnThenFadesToTheTitle()
    {
        var game = Over();
        game.ShopPopup.Open();
        // Back closes things in order: the quit dialog, then the shop, then the skipped result
        // view back to Restart, then the share view back to Restart, and finally the result popup
        // with a fade to the title.
        game.OnBackProgress();
        Do("back");
        Assert.False(game.CommonPopup.gameObject.activeSelf);
        Do("back");
        Assert.False(game.ShopPopup.gameObject.activeSelf);
        Do("back");
        Assert.True(game.gameResult.Restart.activeSelf);
        Do("click ShareResult");
        Do("back");
        Assert.True(game.gameResult.Restart.activeSelf && !game.gameResult.Share.activeSelf);
        Do("back");
        Assert.False(game.gameResult.gameObject.activeSelf);
        Engine.Run(1.1f);
        Assert.Equal("title", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheQuitDialogAsksAndOKQuits()
    {
        var game = Play();
        bool quit = false;
        Application.quitting += () => quit = true;
        Do("click Quit");
        Assert.Equal("Quit", GameObject.Find("PopupTitle").GetComponent<Text>().text);
        Assert.Equal("Exit Game?", GameObject.Find("PopupContent").GetComponent<Text>().text);
        // A two-button popup places OK at +79 and Cancel at -79.
        Assert.Equal(79, GameObject.Find("OK").transform.localPosition.x);
        Assert.Equal(-79, GameObject.Find("Cancel").transform.localPosition.x);
        Do("click Cancel");
        Assert.False(game.CommonPopup.gameObject.activeSelf || quit);
        Do("click Quit");
        Do("click OK");
        Assert.True(quit);
    }

    [Fact]
    public void AnOKOnlyPopupIsCentredAndIgnoresBack()
    {
        var game = Play();
        // With only an OK button the popup centres it at 0, has no Cancel, and ignores back.
        game.CommonPopup.Open().SetOKBtn("OK");
        Assert.Equal(0, GameObject.Find("OK").transform.localPosition.x);
        Assert.Null(GameObject.Find("Cancel"));
        Do("back");
        Assert.True(game.CommonPopup.gameObject.activeSelf);
    }

    [Fact]
    public void AnAdFreePlayerGetsTheOtherLayoutAndShopStarsAdd()
    {
        // The ad-free layout hides the remove-ads button and moves the exit button, stars and
        // score to 590, 94 and 10. Shop stars add to the 0 already held.
        Saved(u => u.removeAD = true);
        var game = Play();
        Assert.False(game.ShopPopup.removeADBtn.activeSelf);
        Assert.Equal(590f, game.exitBtn.GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal(94f, game.StarCnt.rectTransform.anchoredPosition.y);
        Assert.Equal(10f, game.ScoreText.rectTransform.anchoredPosition.y);
        game.AddStarWithShop(100);
        Assert.Equal("100", game.StarCnt.text);
        Assert.Equal(100, Saved().starCnt);
    }
}
