/*
 * Tests for the game's support systems, run through the GameTest base: sound playback and mute,
 * Google Play reporting, saved user data, JSON helpers, time formatting, screenshots, object
 * pooling, camera follow and gradient colouring. Most tests start a scene with Load or Play and
 * then check the scene's singletons. Engine.Reset between two loads is how the tests check that
 * state written to dataPath survives a restart.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using LitJson;
using UnityEngine;
using Xunit;

public class SystemTests : GameTest
{
    /// <summary>
    /// Shortcut to the scene's SoundManager singleton, read fresh on every use so that it still
    /// resolves after Engine.Reset.
    /// </summary>
    static SoundManager Sound { get { return SingletonBehaviour<SoundManager>.Instance; } }

    /// <summary>
    /// Gets the AudioSources under one child of the SoundManager, inactive ones included. As these
    /// tests use them, child 0 holds BGM, child 1 one-shot FX and child 2 looping FX.
    /// </summary>
    static AudioSource[] Sources(int root) { return Sound.transform.GetChild(root).GetComponentsInChildren<AudioSource>(true); }

    [Fact]
    public void SoundsPlayInTurnLoopAndStop()
    {
        Load("main");
        Assert.Equal(0.5f, Sources(0)[0].volume);
        Assert.Equal(0.5f, Sources(1)[0].volume);
        // Six one-shot plays go into five sources in turn, so the sixth wraps around and replaces
        // piano_0 in slot 0.
        for (int i = 0; i < 6; i++) Sound.PlaySound(SoundManager.SoundType.FX, "piano_" + i);
        var once = Sources(1);
        Assert.Equal(new[] { "piano_5", "piano_1", "piano_2", "piano_3", "piano_4" }, once.Select(s => s.clip.name));

        Sound.PlaySound(SoundManager.SoundType.FX, "click", true);
        Sound.PlaySound(SoundManager.SoundType.FX, "collectStar", true);
        var loop = Sources(2);
        // Looping FX take their own sources under child 2, one per clip, and are marked loop.
        Assert.True(loop[0].isPlaying && loop[1].isPlaying && loop[0].loop);
        // Stopping by name stops only the source holding that clip, so collectStar keeps playing.
        Sound.StopSound(SoundManager.SoundType.FX, "click");
        Assert.False(loop[0].isPlaying);
        Assert.True(loop[1].isPlaying);

        // A BGM clip is registered under a chosen name (here it reuses the click clip) before it
        // can be played by that name.
        Sound.AddBGM("theme", Resources.Load<AudioClip>("click"));
        Sound.PlaySound(SoundManager.SoundType.BGM, "theme");
        Assert.True(Sources(0)[0].isPlaying);
        Sound.StopSound(SoundManager.SoundType.BGM, "theme");
        Assert.False(Sources(0)[0].isPlaying);

        Sound.StopAllFX();
        Assert.DoesNotContain(once.Concat(loop), s => s.isPlaying);

        // Changing the base and FX volume takes effect on sources that already exist: 0.5 × 0.8
        // gives 0.4.
        Sound.gs_fBaseVol = 0.5f;
        Sound.gs_fFXVol = 0.8f;
        Assert.Equal(0.4f, once[0].volume, 5);
    }

    [Fact]
    public void MuteSkipsSoundsAndLastsAcrossStarts()
    {
        Load("main");
        Sound.gs_bFXMute = true;
        Sound.PlaySound(SoundManager.SoundType.FX, "click");
        // While FX are muted, a play request leaves every one-shot source without a clip.
        Assert.All(Sources(1), s => Assert.Null(s.clip));
        // AddFX returns false here, where FX are muted and the clip is null.
        Assert.False(Sound.AddFX("click", null));

        // After a reset and a different scene, FX mute is still set, BGM mute is not, and the FX
        // root stays inactive.
        Engine.Reset();
        Load("title");
        Assert.True(Sound.gs_bFXMute);
        Assert.False(Sound.gs_bBGMMute);
        Assert.False(Sound.transform.GetChild(1).gameObject.activeSelf);
    }

    [Fact]
    public void GooglePlayReportsOnlyWhenSignedInAndShowsItsUIs()
    {
        var platform = new PlayGamesPlatform();
        var manager = GoogleServiceManager.Instance;
        // Before any scene signs in, reports and UI requests reach the platform as no calls at
        // all.
        Social.Active = platform;
        manager.CompleteAchievement("A");
        manager.UpdateLeaderBoardScore(10, "B");
        manager.ShowAchievementsUI();
        Assert.Empty(platform.Achievements);
        Assert.Empty(platform.Scores);
        Assert.Empty(platform.ShownUIs);

        // Loading main signs the user in and unlocks an achievement straight away; after that,
        // scores and UI requests get through in the order made.
        Load("main");
        Assert.True(Social.localUser.authenticated);
        Assert.Contains("ACHIEVEMENT_ID_PLACEHOLDER", platform.Achievements.Keys);
        manager.UpdateLeaderBoardScore(10, "B");
        manager.ShowAchievementsUI();
        manager.ShowLeaderBoardUI();
        Assert.Equal(10, platform.Scores.Single().Value);
        Assert.Equal(new[] { "achievements", "leaderboard" }, platform.ShownUIs);
    }

    [Fact]
    public void UserDataLastsAcrossStarts()
    {
        var game = Play();
        game.AddStarWithShop(30);
        game.AddScore(70);
        Engine.Reset();

        game = Play();
        Assert.Equal("30", game.StarCnt.text);
        Assert.Equal("70", game.BestScore.text);
        // The play count is 2 because Play ran once before the reset and once after it.
        Assert.Equal(2, Total.GetPlayCnt());
        Assert.True(File.Exists(Path.Combine(dataPath, "UserData.json")));
    }

    /// <summary>
    /// Target type for JsonUtil's field mapping, covering int, bool, string, an int array, a nested
    /// array of itself and a nested object.
    /// </summary>
    public class Record
    {
        public int count;
        public bool on;
        public string label;
        public int[] numbers;
        public Record[] children;
        public Inner inner;
    }

    public class Inner
    {
        /// <summary>
        /// long field, so that a value larger than int can be loaded.
        /// </summary>
        public long big;
    }

    [Fact]
    public void JsonUtilReadsWritesAndLoadsObjects()
    {
        var data = JsonMapper.ToObject("{\"i\": 3, \"d\": 2.5, \"s\": \"x\", \"l\": 5000000000, \"o\": {\"k\": 1}}");
        int i = 0; double d = 0; string s = null; long l = 0; JsonData o = null;
        Assert.True(JsonUtil.GetInt(data, "i", ref i) && JsonUtil.GetDouble(data, "d", ref d) && JsonUtil.GetString(data, "s", ref s));
        // GetLong also accepts the int value, so l ends up as 3 and not 5000000000.
        Assert.True(JsonUtil.GetLong(data, "l", ref l) && JsonUtil.GetLong(data, "i", ref l) && JsonUtil.GetObject(data, "o", ref o));
        Assert.Equal((3, 2.5, "x", 3L, 1), (i, d, s, l, (int)o["k"]));

        var record = new Record();
        JsonUtil.JsonToObject(record, "{\"count\": 4, \"on\": true, \"label\": \"a\", \"numbers\": [1, 2]}");
        Assert.Equal((4, true, "a"), (record.count, record.on, record.label));
        Assert.Equal(new[] { 1, 2 }, record.numbers);
        var copy = new Record();
        JsonUtil.JsonToObject(JsonMapper.ToObject(JsonUtil.ObjectToJson(record)), copy);
        Assert.Equal(record.numbers, copy.numbers);

        var loaded = new Record();
        Assert.True(JsonUtil.Load(loaded, JsonMapper.ToObject("{\"count\": 2, \"label\": \"b\", \"children\": [{\"count\": 7}], \"inner\": {\"big\": 9}}")));
        Assert.Equal((2, "b", 7, 9L), (loaded.count, loaded.label, loaded.children[0].count, loaded.inner.big));
        // Load returns false when the JSON is an array and not an object.
        Assert.False(JsonUtil.Load(loaded, JsonMapper.ToObject("[1]")));

        string text;
        // TryGetValue hands back the number 3 as the string "3".
        Assert.True(data.TryGetValue("i", out text) && text == "3");
        Assert.True(data.ContainsKey("o"));
        Assert.False(data.ContainsKey("none"));
    }

    [Fact]
    public void JsonGettersRefuseOtherTypesAndKeepTheValue()
    {
        var data = JsonMapper.ToObject("{\"d\": 2.5, \"i\": 5, \"s\": \"x\", \"l\": 5000000000}");
        int i = -1; double d = -1; string s = "kept"; JsonData o = null;
        // GetInt refuses a double, a value past int's range (5000000000 > 2147483647) and a
        // missing key. Each refusal leaves the ref value as it was.
        Assert.False(JsonUtil.GetInt(data, "d", ref i) || JsonUtil.GetInt(data, "l", ref i) || JsonUtil.GetInt(data, "none", ref i));
        Assert.False(JsonUtil.GetDouble(data, "i", ref d));
        Assert.False(JsonUtil.GetString(data, "i", ref s));
        Assert.False(JsonUtil.GetObject(data, "s", ref o));
        Assert.Equal((-1, -1.0, "kept"), (i, d, s));

        var record = new Record { numbers = new[] { 9 } };
        // An empty JSON array does not replace the array the object already holds.
        JsonUtil.JsonToObject(record, "{\"numbers\": []}");
        Assert.Equal(new[] { 9 }, record.numbers);
    }

    [Fact]
    public void TimeUtilityGivesUnixTimeAndFormats()
    {
        // One day plus one minute and one second after the epoch gives 86400 + 61 seconds.
        Assert.Equal(86400 + 61, TimeUtility.UnixTime(new DateTime(1970, 1, 2, 0, 1, 1)));
        Assert.InRange(TimeUtility.UnixTimeNow() - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -1, 1);
        // Span of 1 day, 2 h, 5 min and 30 s: the minute format shows only minutes and seconds,
        // and the hour format drops the day.
        var span = new TimeSpan(1, 2, 5, 30);
        Assert.Equal("05:30", TimeUtility.GetMinuteFormat(span));
        Assert.Equal("02:05:30", TimeUtility.GetHourFormat(span));
    }

    [Fact]
    public void CaptureScreenShotSavesAPngEachTimeItIsEnabled()
    {
        var capture = new GameObject("capture").AddComponent<CaptureScreenShot>();
        Engine.Step();
        var file = Directory.GetFiles(dataPath, "*.png").Single();
        // Checks the file's first four bytes against a fixed header.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
        File.Delete(file);
        // Disabling and re-enabling the component writes exactly one new file on the next step.
        capture.enabled = false;
        capture.enabled = true;
        Engine.Step();
        Assert.Single(Directory.GetFiles(dataPath, "*.png"));
    }

    [Fact]
    public void ThePoolReusesWhatDelayDestroyerGaveBack()
    {
        var game = Play();
        var pool = SingletonBehaviour<ObjectPoolManager>.Instance;
        // The spawned object is parented under the given transform and placed at the given
        // position.
        var first = pool.SpwanObject(game.DestroyPaticlePrefab, game.DestroyPaticlePosition, new Vector3(3, 4, 0));
        Assert.True(first.activeInHierarchy);
        Assert.Same(game.DestroyPaticlePosition, first.transform.parent);
        Assert.Equal(4f, first.transform.position.y);
        // An object that is still active is not handed out again, so a second spawn makes a new
        // one.
        Assert.NotSame(first, pool.SpwanObject(game.DestroyPaticlePrefab, game.DestroyPaticlePosition, Vector3.zero));

        // After 1.1 s the first object has been deactivated and returned, and the next spawn
        // reuses it.
        Engine.Run(1.1f);
        Assert.False(first.activeSelf);
        Assert.Same(first, pool.SpwanObject(game.DestroyPaticlePrefab, game.DestroyPaticlePosition, Vector3.zero));
    }

    [Fact]
    public void TheCameraFollowsTheBallsHeight()
    {
        var game = Play();
        Do("ball -1000");
        Assert.Equal(-100f - 8.2f, game.follow.transform.position.y, 3);
        // Once the game-over trigger fires, the camera stays where it is even though the ball goes
        // lower.
        Do("enter GameOverTrigger");
        Do("ball -2000");
        Assert.Equal(-108.2f, game.follow.transform.position.y, 3);
    }

    [Fact]
    public void ColorTesterColoursTenBlocksAlongItsGradient()
    {
        var tester = new GameObject("tester").AddComponent<ColorTester>();
        tester.items = Enumerable.Range(0, 10)
            .Select(i => new GameObject("block", typeof(SpriteRenderer), typeof(BlockItem)).GetComponent<BlockItem>()).ToList();
        Engine.Step();
        // Ten blocks are spread along the gradient: the first has no red, and the sixth has a
        // green of 0.5.
        Assert.Equal(0.5f, tester.items[5].GetComponent<SpriteRenderer>().color.g, 5);
        Assert.Equal(0f, tester.items[0].GetComponent<SpriteRenderer>().color.r);
    }
}
