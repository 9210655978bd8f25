using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 9 job 2 (walking, the half-way line, the goal's warp circle) and job 11 (the warp window),
// with issue 7's rules, played on a save past the tutorial.
public class WalkTests
{
    const string Walking = "勇者前往黑暗深处……";

    // Stage 1 (opened, as from its entrance) at the meter given; lines given ("type\tkey\tvalue") come after and win.
    static GameHarness Start(int meter, params string[] lines)
    {
        var save = new List<string> { "int\tTutorialController.Phase\t19", "int\tTutorialController.IsPassed\t1",
            "int\tPlayerData.StageNumber\t1", "int\tPlayerData.MeterCount\t" + meter,
            "int\tPlayerData.StageOpenedFlag1\t1" };
        save.AddRange(lines);
        return new GameHarness(1, folder => File.WriteAllLines(Path.Combine(folder, "PlayerPrefs.txt"), save));
    }

    static string Press(GameHarness h, string button, int seed)
    {
        UnityEngine.Random.InitState(seed);
        return h.Press(button);
    }

    // The warp window's cells as the screen lists them.
    static string Offered(GameHarness h)
    {
        return h.Screen.Split('\n').Single(l => l.StartsWith("warp: ")).Substring(6);
    }

    static string Label(GameHarness h, string button)
    {
        return h.Find(button + "Text").GetComponent<UnityEngine.UI.Text>().text;
    }

    // seeds drawn at 50 m: 1 a battle, 2 a random event (the chase), 55 the shop, 4 a chest
    [Theory]
    [InlineData(2, "RandomButton_L", "MainText")]
    [InlineData(55, "ShopButton_L", "MainText")]
    [InlineData(4, "TresureButton_L", "MainText")]
    public void ForwardWalksTenMetresAndTheDrawnEventFollows(int seed, string eventButton, string shown)
    {
        using (var h = Start(50))
        {
            Assert.Equal("前进", Label(h, "NormalButton_L"));
            Assert.Null(Press(h, "NormalButton_L", seed));
            Assert.Equal("幽暗洞窟 60m", h.Text("MeterText"));
            // an animation or a fade that never calls back leaves the walk standing here
            Assert.NotEqual(Walking, h.Text("MainText"));
            Assert.NotNull(h.Text(shown));
            Assert.Contains(eventButton, h.PressableButtons());
            Assert.DoesNotContain("NormalButton_L", h.PressableButtons());
            Assert.Equal(60, h.Get<PlayerData>("PlayerData").MeterCount);
        }
    }

    // The same event as the last step (not a battle), or a fourth battle in a row: nothing happens.
    [Theory]
    [InlineData(4, 400, 0)]     // a chest after a chest
    [InlineData(1, 100, 3)]     // a battle after three
    public void EmptyStepShowsTheStageLineThenTheHalfWayLine(int seed, int oldEvent, int battles)
    {
        using (var h = Start(90, "int\tNormalEvent.oldEventIndex\t" + oldEvent,
            "int\tNormalEvent.battleContinuingCount\t" + battles))
        {
            Assert.Contains("NormalButton_L", h.PressableButtons());
            UnityEngine.Random.InitState(seed);
            // pressed as the host does, but run a step at a time to see what shows on the way
            h.Find("NormalButton_L").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            EngineLoop.RunUntilIdle(0.15f);
            Assert.StartsWith("勇者前往", h.Text("MainText"));  // still typing the walk line
            Assert.True(h.Find("DungeonAnim01").activeSelf);
            Assert.Equal("幽暗洞窟 100m", h.Text("MeterText"));
            Assert.DoesNotContain("NormalButton_L", h.PressableButtons());

            EngineLoop.RunUntilIdle(1f);                    // the animation has ended
            Assert.Equal("四周一片寂静……什么也没有发生。", h.Text("MainText"));
            Assert.DoesNotContain("NormalButton_L", h.PressableButtons());

            h.Wait();                                       // back on the normal screen at 100 of 200 m
            Assert.Equal("已突破中间地带。", h.Text("MainText"));
            Assert.Contains("NormalButton_L", h.PressableButtons());
            Assert.Equal(100, h.Get<PlayerData>("PlayerData").GetMaxStageWalkLength(1));
        }
    }

    [Fact]
    public void GoalShowsTheWarpCircleAndEnterTakesThePlayerToTheNextStage()
    {
        using (var h = Start(200))
        {
            PlayerData p = h.Get<PlayerData>("PlayerData");
            Assert.Equal("魔法阵散发出耀眼的光芒。\n这似乎是超越时空的光柱。", h.Text("MainText"));
            Assert.Equal("进入", Label(h, "NormalButton_L"));
            Assert.True(h.Find("WarpAnimation").activeSelf);   // looping until stopped
            Assert.True(p.IsStageClear(1));

            Assert.Null(h.Press("NormalButton_L"));
            // the fade out and in have called back: the next stage's entrance
            Assert.Equal("地下水脉 0m", h.Text("MeterText"));
            Assert.Equal("已传送至地下水脉。", h.Text("MainText"));
            Assert.Equal("前进", Label(h, "NormalButton_L"));
            Assert.Contains("NormalButton_L", h.PressableButtons());
            Assert.False(h.Find("WarpAnimation").activeSelf);
            Assert.True(EngineLoop.RunUntilIdle());            // the circle's loop has stopped
            Assert.Equal((2, 0), (p.StageNumber, p.MeterCount));
            Assert.True(p.IsStageOpened(2));
        }
    }

    [Fact]
    public void WarpWindowTakesThePlayerToTheHalfWayPointAndTheEntrance()
    {
        using (var h = Start(100))
        {
            PlayerData p = h.Get<PlayerData>("PlayerData");
            Assert.Equal("已突破中间地带。", h.Text("MainText"));
            Assert.Null(Press(h, "NormalButton_L", 1));        // a battle at 110 m, run from
            Assert.Null(Press(h, "BattleButton_R", 1));
            Assert.Equal("幽暗洞窟 110m", h.Text("MeterText"));

            Assert.Null(h.Press("NormalButton_R"));
            Assert.Equal("要传送到哪里？", h.Text("WarpMainText"));
            Assert.Equal("0 幽暗洞窟 0m, 1 幽暗洞窟 100m", Offered(h));
            Assert.Null(h.Tap("warp", 1));
            Assert.Equal("幽暗洞窟 100m", h.Text("MeterText"));
            Assert.Equal("已传送至幽暗洞窟。", h.Text("MainText"));
            Assert.Null(h.Text("WarpMainText"));
            Assert.Equal((1, 100), (p.StageNumber, p.MeterCount));

            Assert.Null(h.Press("NormalButton_R"));
            Assert.Null(h.Tap("warp", 0));
            Assert.Equal("幽暗洞窟 0m", h.Text("MeterText"));
            Assert.Equal(0, p.MeterCount);
            Assert.Null(Press(h, "NormalButton_L", 4));        // and walks on from there
            Assert.Equal("幽暗洞窟 10m", h.Text("MeterText"));
        }
    }

    // Only opened stages, each with its half-way point once walked that far.
    [Theory]
    [InlineData("StageOpenedFlag3;MaxStageWalkLength1=100;MaxStageWalkLength2=120;MaxStageWalkLength3=130",
        "0 幽暗洞窟 0m, 1 幽暗洞窟 100m, 2 白骨墓所 0m")]
    public void WarpOffersOnlyOpenedStagesAndTheHalfWaysReached(string keys, string offered)
    {
        var lines = new List<string> { "int\tPlayerData.MaxStageWalkLength1\t90" };
        foreach (string key in keys.Split(';', System.StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = key.Split('=');
            lines.Add("int\tPlayerData." + kv[0] + "\t" + (kv.Length > 1 ? kv[1] : "1"));
        }
        using (var h = Start(0, lines.ToArray()))
        {
            Assert.Null(h.Press("NormalButton_R"));
            Assert.Equal(offered, Offered(h));
        }
    }
}
