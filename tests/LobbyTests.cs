/*
 * Exercises the title scene's daily bonus, its star counter and shop button, and the text
 * localisation. Most tests first write user data through Saved, then load the title scene and
 * advance frames with Engine.Step. They then drive input with Do and check both the on-screen
 * labels and the counts that were saved again. Setting lastBonusDay to Today keeps the bonus popup
 * shut, so a test can reach the other controls.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : GameTest
{
    /// <summary>
    /// Dividing by 86400, the seconds in a day, turns the time into a whole-day count on the same
    /// scale as lastBonusDay, so Today minus one means yesterday.
    /// </summary>
    static long Today { get { return TimeUtility.UnixTime(DateTime.Now.Date) / 86400; } }

    /// <summary>
    /// Passing true includes inactive objects, so the dialog is still found after it has been
    /// closed and activeSelf can be checked.
    /// </summary>
    static GameObject Daily { get { return UnityEngine.Object.FindObjectOfType<DailyBonusPopupDialog>(true).gameObject; } }

    static string Label(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

    [Fact]
    public void OnTheNextDayTheBonusPopupChecksEarlierDaysAndPays()
    {
        // The player was on day 2 yesterday with 5 stars, so today is day 3: the first three days
        // show ticks, day 3 offers x30, and the saved stars become 5 + 30 = 35.
        Saved(u => { u.dailyBonusDay = 2; u.lastBonusDay = Today - 1; u.starCnt = 5; });
        Load("title");
        Engine.Step();
        Assert.Equal(3, Total.GetDailyBonusDay());
        var days = Engine.Active<DailyItem>().ToArray();
        Assert.Equal(new[] { true, true, true, false, false, false, false }, days.Select(d => d.checkImage.gameObject.activeSelf));
        Assert.Equal("3 Day", days[2].NameText.text);
        Assert.Equal("x30", days[2].descText.text);
        Assert.Equal(35, Saved().starCnt);
        Do("click Close");
        Assert.False(Daily.activeSelf);
    }

    [Theory]
    [InlineData(5, 2)]
    [InlineData(7, 1)]
    public void AMissedDayOrTheEndOfTheWeekStartsAgainAtDayOne(int day, int daysAgo)
    {
        Saved(u => { u.dailyBonusDay = day; u.lastBonusDay = Today - daysAgo; });
        Load("title");
        Engine.Step();
        Assert.Equal(1, Total.GetDailyBonusDay());
        Assert.Equal(10, Saved().starCnt);
        Do("back");
        Assert.False(Daily.activeSelf);
    }

    [Fact]
    public void TheSameDayGivesNoBonus()
    {
        // A bonus already taken today opens no popup, leaves the day at 4 and pays nothing.
        Saved(u => { u.dailyBonusDay = 4; u.lastBonusDay = Today; });
        Load("title");
        Engine.Step();
        Assert.False(Daily.activeSelf);
        Assert.Equal(4, Total.GetDailyBonusDay());
        Assert.Equal(0, Saved().starCnt);
    }

    [Fact]
    public void TheSixShopButtonOpensTheSixPopup()
    {
        Saved(u => u.lastBonusDay = Today);
        Load("title");
        Do("click SixShop");
        Assert.NotNull(GameObject.Find("SixPopup"));
        Do("back");
        Assert.Null(GameObject.Find("SixPopup"));
    }

    [Fact]
    public void TheStarLabelFollowsEveryChangeAndShortSpendingSpendsNothing()
    {
        Saved(u => u.lastBonusDay = Today);
        Load("title");
        Assert.Equal("0", Label("StarCnt"));
        Assert.Equal(5, Total.AddStar(5));
        Assert.Equal("5", Label("StarCnt"));
        Assert.True(Total.UseStar(3));
        Assert.Equal("2", Label("StarCnt"));
        // Spending 3 with only 2 stars returns false and leaves both the label and the saved count
        // at 2.
        Assert.False(Total.UseStar(3));
        Assert.Equal("2", Label("StarCnt"));
        Assert.Equal(2, Saved().starCnt);
    }

    [Fact]
    public void AKoreanDeviceGetsKoreanLabelsAndPopupsUntilTheLanguageChanges()
    {
        // LANG is changed after the base constructor set English but before Play, so the language
        // read while the scene starts is Korean.
        Environment.SetEnvironmentVariable("LANG", "ko_KR.UTF-8");
        var game = Play();
        Assert.Equal("최고 점수", Label("BestLabel"));
        game.OnBackProgress();
        Assert.Equal("종료", Label("PopupTitle"));
        Assert.Equal("확인", Label("OKLabel"));

        LanguageLocalizeManager.Instance.SetLanguage("EN");
        Assert.Equal("Best", Label("BestLabel"));
    }

    [Fact]
    public void UnknownTextAndUnsupportedLanguagesFallBackToTheOriginal()
    {
        var manager = LanguageLocalizeManager.Instance;
        manager.SetLanguage("KO");
        Assert.Equal("취소", "Cancel".Localize());
        Assert.Equal("Not in the table", manager.Translate("Not in the table"));
        // An unsupported code makes Localize give back the original English, just as text missing
        // from the table does under a supported language.
        manager.SetLanguage("JP");
        Assert.Equal("Cancel", "Cancel".Localize());
    }
}
