/*
 * Each test builds a save with PassedSave, starts a GameHarness on it, presses named buttons and
 * then checks the texts shown, the buttons that can be pressed and the PlayerData values. Many
 * tests call Restart afterwards to show that the result was written to the save. GameOver and
 * Options are fixtures that start the game at the game-over window or with the option window open.
 * GameAdManager.VideoFails and BillingStandIn.Paid are static switches that some tests set to
 * choose whether the advert or the purchase succeeds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The game-over window (issue 9, job 12) and the option menu (job 13, issue 7's options part).
public class MenuTests
{
    // A save past the tutorial on stage 1, with the given "key=value" int keys.
    internal static Action<string> PassedSave(params string[] keys)
    {
        // The three fixed keys put the save past the tutorial on stage 1, and the caller's keys
        // follow them. Every '=' is replaced, so an entry needs exactly one '=' to give the key
        // and value columns.
        var all = new[] { "TutorialController.Phase=19", "TutorialController.IsPassed=1", "PlayerData.StageNumber=1" }.Concat(keys);
        // Each entry becomes one tab-separated line, so "PlayerData.GoldCount=101" is written as
        // "int", "PlayerData.GoldCount" and "101" joined by tabs.
        return folder => File.WriteAllLines(Path.Combine(folder, "PlayerPrefs.txt"), all.Select(k => "int\t" + k.Replace('=', '\t')));
    }

    // The save left by quitting at the game-over window: out of battle at 0 HP.
    static GameHarness GameOver(int crystals = 12)
    {
        // 0 HP at 50 m with 101 gold is what the game-over choices below act on. The crystal count
        // decides whether rebirth can be paid for.
        var game = new GameHarness(1, PassedSave("PlayerData.MeterCount=50", "PlayerData.PlayerHp=0",
            "PlayerData.GoldCount=101", "PlayerData.CristalCount=" + crystals));
        // This guard fails early if the save did not open at the game-over window.
        Assert.Equal("勇者倒下了……", game.Text("GameOverText"));
        return game;
    }

    /// <summary>
    /// Rebirth takes 10 crystals, so 12 becomes 2. RestartButton halves the gold with integer
    /// division, so 101 becomes 50.
    /// </summary>
    [Theory]
    [InlineData("RebirthButton", "幽暗洞窟 50m", "101G  魔石2")]              // 10 crystals, stay where you fell
    [InlineData("RestartNoMinusGoldButton", "幽暗洞窟 0m", "101G  魔石12")]   // after the advert, from the stage's start
    [InlineData("RestartButton", "幽暗洞窟 0m", "50G  魔石12")]              // half the gold lost
    [InlineData("BackTitleButton", "幽暗洞窟 0m", "50G  魔石12")]
    public void GameOverChoiceGoesOnWithFullHp(string button, string meter, string money)
    {
        using (var game = GameOver())
        {
            Assert.Null(game.Press(button));
            if (button == "BackTitleButton") Assert.Contains("scene TitleScene", game.Screen);
            // The checks run before and after Restart, so the chosen outcome must hold both in the
            // live scene and in the save.
            for (int run = 0; run < 2; run++)
            {
                Assert.Null(game.Text("GameOverText"));
                Assert.Equal("勇者  Lv1\nHP 50/50\n" + money, game.Text("StatusText"));
                Assert.Equal(meter, game.Text("MeterText"));
                Assert.Contains("NormalButton_L", game.PressableButtons());
                game.Restart();
            }
        }
    }

    [Fact]
    public void GameOverRefusesRebirthWithoutCrystalsAndRestartWithoutTheAdvert()
    {
        // Nine crystals is one short of the ten that rebirth takes.
        using (var game = GameOver(crystals: 9))
        {
            // Press only reports whether the button could be pressed. The refusal shows in the
            // unchanged state checked below.
            Assert.Null(game.Press("RebirthButton"));
            // With the advert video failing, the restart that keeps the gold must not happen.
            GameAdManager.VideoFails = true;
            Assert.Null(game.Press("RestartNoMinusGoldButton"));

            Assert.Equal("勇者倒下了……", game.Text("GameOverText"));
            Assert.Equal("这次的抵达地点\n幽暗洞窟  50m", game.Text("MainText"));
            Assert.Equal("勇者  Lv1\nHP 0/50\n101G  魔石9", game.Text("StatusText"));
            // The gold-halving restart is still offered, so the player is never left without a way
            // on.
            Assert.Contains("RestartButton", game.PressableButtons());
        }
    }

    [Fact]
    public void TheStoneWindowSellsAPackOfTenCrystalsWhenPaid()
    {
        using (var game = GameOver(crystals: 2))
        {
            // BuyStone opens the stone window. Paid is set only before the purchase button itself
            // is pressed.
            Assert.Null(game.Press("BuyStone"));
            BillingStandIn.Paid = true;
            Assert.Null(game.Press("StoneAddBuyButton"));
            // 2 crystals plus a pack of 10 gives 12.
            Assert.Equal("持有魔石：12个", game.Text("StoneAddText"));
            game.Restart();
            Assert.Equal(12, game.Get<PlayerData>("PlayerData").CristalCount);
        }
    }

    static GameHarness Options()
    {
        var game = new GameHarness(1, PassedSave());
        Assert.Null(game.Press("OptionButton"));
        return game;
    }

    /// <summary>
    /// A button's highlight is read from its label's Text color: green marks the current choice and
    /// white the others.
    /// </summary>
    static Color ColorOf(GameHarness game, string label)
    {
        return game.Get<Text>(label).color;
    }

    [Fact]
    public void VolumeButtonsSetTheVolumeAndTheHighlightFollowsIt()
    {
        using (var game = Options())
        {
            // Volume 3 starts highlighted in a fresh option window.
            Assert.Equal(Color.green, ColorOf(game, "BgmButton3Text"));
            Assert.Null(game.Press("BgmButton1"));
            Assert.Equal(1, game.Get<SoundManager>("SoundManager").Volume);
            // Pressing BgmButton1 moves the highlight to BgmButton1 and takes it off BgmButton3.
            Assert.Equal(new[] { Color.green, Color.white }, new[] { ColorOf(game, "BgmButton1Text"), ColorOf(game, "BgmButton3Text") });

            Assert.Null(game.Press("FontNormalButton"));
            Assert.Equal(new[] { Color.green, Color.white }, new[] { ColorOf(game, "FontNormalButtonText"), ColorOf(game, "FontDotButtonText") });

            // The option window is reopened after Restart to show that the volume and its
            // highlight come back from the save.
            game.Restart();
            Assert.Null(game.Press("OptionButton"));
            Assert.Equal(1, game.Get<SoundManager>("SoundManager").Volume);
            Assert.Equal(new[] { Color.green, Color.white }, new[] { ColorOf(game, "BgmButton1Text"), ColorOf(game, "BgmButton3Text") });
        }
    }

    [Fact]
    public void NameChangeRefusesAnEmptyNameAndCutsALongOne()
    {
        using (var game = Options())
        {
            Assert.Null(game.Press("NameChangeButton"));
            Assert.Equal("勇者", game.Text("NameInputField"));
            // An empty name is accepted as input, but NameEntryButton then returns a reason
            // instead of null.
            Assert.Null(game.Type(""));
            Assert.NotNull(game.Press("NameEntryButton"));

            // Nine characters are cut to the first six as they are typed.
            Assert.Null(game.Type("一二三四五六七八九"));
            Assert.Equal("一二三四五六", game.Text("NameInputField"));
            Assert.Null(game.Press("NameEntryButton"));
            Assert.Null(game.Text("NameInputField"));
            game.Restart();
            Assert.StartsWith("一二三四五六  Lv1", game.Text("StatusText"));
        }
    }

    [Fact]
    public void HelpPagesTurnCloseAndLeadToTheTitle()
    {
        using (var game = Options())
        {
            Assert.Null(game.Press("TutorialButton"));
            Assert.Equal("游戏说明（1/4）", game.Text("Tutorial01Text"));
            // 01Next gives page 2, 02Next page 3, 03Back page 2, 02Next page 3 and 03Next page 4.
            foreach (string page in new[] { "01Next", "02Next", "03Back", "02Next", "03Next" }) Assert.Null(game.Press("Tutorial" + page));
            Assert.Equal("游戏说明（4/4）", game.Text("Tutorial04Text"));
            // Only the current page's text shows, so page 3 is hidden once page 4 is open.
            Assert.Null(game.Text("Tutorial03Text"));
            Assert.Null(game.Press("Tutorial04First"));
            Assert.Equal("游戏说明（1/4）", game.Text("Tutorial01Text"));

            Assert.Null(game.Press("TutorialCloseButton"));
            Assert.Null(game.Text("Tutorial01Text"));
            // Closing the help returns to the option window, as BgmButton3 can be pressed again.
            Assert.Contains("BgmButton3", game.PressableButtons());

            Assert.Null(game.Press("TutorialButton"));
            // The title button on page 1 changes the scene and also closes the help.
            Assert.Null(game.Press("Tutorial01Title"));
            Assert.Contains("scene TitleScene", game.Screen);
            Assert.Null(game.Text("Tutorial01Text"));
        }
    }

    [Fact]
    public void BackToTitleKeepsTheGameAndDataResetAsksFirst()
    {
        using (var game = new GameHarness(1, PassedSave("PlayerData.GoldCount=101", "PlayerData.MeterCount=50")))
        {
            Assert.Null(game.Press("OptionButton"));
            Assert.Null(game.Press("OptionBackTitleButton"));
            Assert.Contains("scene TitleScene", game.Screen);
            // Going to the title keeps the run, so the 50 m reached is still shown.
            Assert.Equal("幽暗洞窟 50m", game.Text("MeterText"));

            Assert.Null(game.Press("OptionButton"));
            Assert.Null(game.Press("DataResetButton"));
            Assert.Equal("要删除全部数据吗？", game.Text("DialogText"));
            // The right-hand dialog button declines the reset, so 101G is kept.
            Assert.Null(game.Press("DialogButtonR"));
            Assert.Null(game.Text("DialogText"));
            Assert.Contains("101G", game.Text("StatusText"));

            Assert.Null(game.Press("DataResetButton"));
            // The left-hand button confirms the reset, and the game starts again from the opening
            // lines with 0 gold and 0 crystals.
            Assert.Null(game.Press("DialogButtonL"));
            Assert.Equal("暗骑士\n「继承暗黑之血者啊。」", game.Text("MainText"));
            Assert.Equal("勇者  Lv1\nHP 50/50\n0G  魔石0", game.Text("StatusText"));
        }
    }

    [Fact]
    public void AdRemovalAndRestoreUnpaidShowTheErrorAndLeaveAdsOn()
    {
        using (var game = Options())
        {
            Assert.Null(game.Press("AdDeleteButton"));
            // Without payment the purchase shows its error in MainText and closes the option
            // window, so the next line reopens it.
            Assert.Equal("当前无法进行购买。请确认设备的购买设置。", game.Text("MainText"));
            Assert.Null(game.Press("OptionButton"));
            // The code keeps the restore button hidden (復元ボタンは非表示); its handler answers unpaid.
            Assert.DoesNotContain("RestoreAdDeleteButton", game.PressableButtons());
            // The handler is called directly because its button cannot be pressed, and Wait lets
            // the session run before the reply is read.
            game.Get<OptionWindowController>("Option").OnClickRestoreAdDelete();
            game.Wait();
            Assert.Equal("发生错误。", game.Text("MainText"));
            Assert.False(game.Get<PlayerData>("PlayerData").IsDeletedAd);
            Assert.Null(game.Press("OptionButton"));
            Assert.Contains("AdDeleteButton", game.PressableButtons());

            BillingStandIn.Paid = true;
            Assert.Null(game.Press("AdDeleteButton"));
            Assert.Equal("非常感谢您的购买。", game.Text("MainText"));
            game.Restart();
            // The purchase flag outlives Restart, and afterwards neither ad button is offered.
            Assert.True(game.Get<PlayerData>("PlayerData").IsDeletedAd);
            Assert.Null(game.Press("OptionButton"));
            Assert.DoesNotContain("AdDeleteButton", game.PressableButtons());
            Assert.DoesNotContain("RestoreAdDeleteButton", game.PressableButtons());
        }
    }
}
