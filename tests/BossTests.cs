/*
 * Drives the game scene through GameHarness from a written save to check boss fights: a boss met
 * one step past its meter, the stage 6 final three with their speech and the new run after the
 * ending, the clear window at the goals of stages 7 and 9 with its item and warp buttons, and the
 * arena's chained steps. Start writes the save file into the harness folder before the scene reads
 * it. Play and Next then feed word commands, and the small getters read the scene's monster,
 * captions and the saved prefs file. Each test runs inside a using block, so the harness is
 * disposed after its asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Bosses (issue 9, job 4: at their meters, stage 6's last bosses and the ending) and the clear
/// window with the arena, stages 9-10 (job 15), played through the scene as the program plays it.
/// </summary>
public class BossTests
{
    /// <summary>
    /// A save past the tutorial, out of battle on stage 1 at 140 m, a player who fells any boss with
    /// one Blow card (atk 9000, 9000 HP, def 500), the club worn, five Blow Lv1 cards, stage 1 opened;
    /// "key=value" entries replace or add keys.
    /// </summary>
    static GameHarness Start(params string[] keys)
    {
        // Keys are written as Class.Field, the form the save file uses. Keys given to Start
        // overwrite these, because the dictionary indexer replaces an existing entry.
        var all = new Dictionary<string, string>
        {
            ["TutorialController.Phase"] = "19", ["TutorialController.IsPassed"] = "1",
            ["PlayerData.StageNumber"] = "1", ["PlayerData.MeterCount"] = "140", ["PlayerData.StageOpenedFlag1"] = "1",
            ["PlayerData.PlayerAtk"] = "9000", ["PlayerData.PlayerMaxHp"] = "9000", ["PlayerData.PlayerHp"] = "9000",
            ["PlayerData.PlayerDef"] = "500", ["EquipLoad.EquipSlot"] = "103:0,0,0,0,0,0", ["EquipLoad.ListItem"] = "",
        };
        // Card id 13 fills all five hand slots, so any of them can be dragged as card0.
        for (int i = 0; i < 5; i++) all["CardManager.CardID" + i] = "13";
        foreach (string k in keys)
        {
            // Each entry splits at its first '=', so a value may itself hold '='. An entry with no
            // '=' makes IndexOf return -1, and Substring then throws.
            all[k.Substring(0, k.IndexOf('='))] = k.Substring(k.IndexOf('=') + 1);
        }
        // Each pair becomes a tab-joined line typed int when the value parses as an int and string
        // otherwise. For example MeterCount 140 gives "int\tPlayerData.MeterCount\t140", while ""
        // and "103:0,0,0,0,0,0" are written as strings.
        return new GameHarness(1, folder => File.WriteAllLines(Path.Combine(folder, "PlayerPrefs.txt"),
            all.Select(p => (int.TryParse(p.Value, out _) ? "int" : "string") + "\t" + p.Key + "\t" + p.Value)));
    }

    /// <summary>Plays input word lines; asserts each was taken.</summary>
    static void Play(GameHarness game, params string[] lines)
    {
        foreach (string line in lines)
        {
            string[] w = line.Split(' ');
            // A line is space-separated words: "next", "press <button>", "drag <from> <to>", or
            // any other first word, which is taken as a tap "<word> <window> <index>" with the
            // index parsed as an int.
            string why = w[0] == "next" ? game.Next() : w[0] == "press" ? game.Press(w[1])
                : w[0] == "drag" ? game.Drag(w[1], w[2]) : game.Tap(w[1], int.Parse(w[2]));
            // A null result means the input was taken. Any other string is the harness's reason,
            // and it goes into the failure message, so the first refused line stops the test.
            Assert.True(why == null, line + ": " + why);
        }
    }

    /// <summary>
    /// Each step is asserted like any other Play line. A count of zero or less does nothing.
    /// </summary>
    static void Next(GameHarness game, int times)
    {
        for (int i = 0; i < times; i++) Play(game, "next");
    }

    static int MonsterId(GameHarness game)
    {
        // The id is read from the monster data held by the battle component on GameEventManager,
        // so it is whatever monster that component has set up at the moment.
        return game.Get<BattleEvent>("GameEventManager")._MonsterData.Monsterid;
    }

    static string Label(GameHarness game, string button)
    {
        // A caption is the Text component of the object named after the button plus "Text".
        return game.Get<UnityEngine.UI.Text>(button + "Text").text;
    }

    static string[] Saved(GameHarness game)
    {
        // Reads back the file the game wrote, so tests can check persisted keys as raw type, key
        // and value lines.
        return File.ReadAllLines(Path.Combine(game.SaveFolder, "PlayerPrefs.txt"));
    }

    [Theory]
    [InlineData(140, 151, "哥布林头目", "黑暗仍然延续到更深处。", "前进", false)]
    public void ABossWaitsAtItsMeterAndItsWinGoesOnFromThere(int meter, int bossId, string boss, string after, string forward, bool cleared)
    {
        // One forward press moves 10 m, so a save at 140 m meets the boss at 150 m.
        using (var game = Start("PlayerData.MeterCount=" + meter))
        {
            Play(game, "press NormalButton_L");
            Assert.Equal("幽暗洞窟 " + (meter + 10) + "m", game.Text("MeterText"));
            Assert.Equal(bossId, MonsterId(game));
            Assert.Equal(boss + "在观望。", game.Text("MainText"));
            // With 9000 attack the boss falls to one card. On stage 1 the walk goes on, so the
            // forward caption returns and the stage is not marked cleared.
            Play(game, "drag card0 monster");
            Assert.Equal(after, game.Text("MainText"));
            Assert.Equal(forward, Label(game, "NormalButton_L"));
            Assert.Equal(cleared, game.Get<PlayerData>("PlayerData").IsStageClear(1));
        }
    }

    [Theory]
    [InlineData(9, 110, 0)]
    public void TheBossNumberComesFromTheStageTable(int stage, int meter, int boss)
    {
        using (var game = Start())
        {
            // Stage and meter are set directly on PlayerData without walking, and GetBossNumber
            // reads them as they are: stage 9 at 110 m gives boss number 0.
            PlayerData player = game.Get<PlayerData>("PlayerData");
            player.StageNumber = stage;
            player.MeterCount = meter;
            Assert.Equal(boss, game.Get<BattleEvent>("GameEventManager").GetBossNumber());
        }
    }

    [Fact]
    public void Stage6LastBossesTalkFightAndEndInTheEndingAndTheNextStartIsANewRunWithTheClearKept()
    {
        // The save starts with 57 turns, a best of 100 and 2 clears. After the win the saved best
        // is 61, which replaces 100 because it is lower, and the clear count becomes 3.
        using (var game = Start("PlayerData.StageNumber=6", "PlayerData.MeterCount=190", "PlayerData.TurnCount=57",
            "PlayerData.MinClearTurn=100", "PlayerData.ClearCount=2"))
        {
            Play(game, "press NormalButton_L");
            Assert.Equal("魔王希克\n「拥有不死之身者啊，我一直在等你！」", game.Text("MainText"));
            Assert.Equal((655, "魔王城 200m"), (MonsterId(game), game.Text("MeterText")));
            Assert.NotNull(game.Drag("card0", "monster"));              // no play while it talks
            // Three next steps end the boss's speech, and after them the card can be played.
            Next(game, 3);
            Assert.Equal("魔王希克在观望。", game.Text("MainText"));
            Play(game, "drag card0 monster");
            Assert.Equal("魔王希克\n「……我输了……」", game.Text("MainText"));
            Play(game, "next");
            Assert.Equal("「真是了不起，我的孩子勇者啊……」", game.Text("MainText"));
            Next(game, 10);

            // the win, then the next boss 10 m on
            Assert.Equal("国王巴托斯\n「你怎么会在这里？你是怎么离开那地方的……？」", game.Text("MainText"));
            // The three final bosses, ids 655, 656 and 657, stand 10 m apart at 200, 210 and 220
            // m.
            Assert.Equal((656, "魔王城 210m"), (MonsterId(game), game.Text("MeterText")));
            // Newlines in the status are turned into " / " so the whole status compares as one
            // line. Level and gold here already include what the first boss gave.
            Assert.Equal("勇者  Lv7 / HP 9048/9048 / 1275G  魔石0", game.Text("StatusText").Replace("\n", " / "));
            Next(game, 7);
            Play(game, "drag card0 monster");                          // no words after this one

            Assert.Equal("恶灵・巴托斯\n「真没想到我会再次现出这种丑陋的姿态……」", game.Text("MainText"));
            Assert.Equal((657, "魔王城 220m"), (MonsterId(game), game.Text("MeterText")));
            Next(game, 2);
            Play(game, "drag card0 monster");
            Assert.Equal("恶灵・巴托斯\n「怎么可能……身为勇者后代的我，竟然输给了肮脏血统的继承人……」", game.Text("MainText"));
            Play(game, "next");
            Assert.Equal("恶灵・巴托斯\n「啊啊……终于……我可以死去了……」", game.Text("MainText"));
            Play(game, "next");
            // The harness reports that the ending scene is absent and loads the game scene again.
            // The loop below reads that reloaded scene.
            Assert.Contains("! scene EndingScene is not part of this code: GameScene is loaded again", game.Screen);

            for (int start = 0; start < 2; start++)                   // after the ending, and the next start
            {
                Assert.Equal("幽暗洞窟 0m", game.Text("MeterText"));
                Assert.Equal("黑暗仍然延续到更深处。", game.Text("MainText"));
                Assert.Equal("勇者  Lv10 / HP 9072/9072 / 3825G  魔石0", game.Text("StatusText").Replace("\n", " / "));
                Assert.Contains("NormalButton_L", game.PressableButtons());
                Assert.True(game.Get<PlayerData>("PlayerData").IsStageClear(6));
                // Subset only requires these lines to be among the saved lines, in any order and
                // alongside other keys.
                Assert.Subset(new HashSet<string>(Saved(game)), new HashSet<string> { "int\tPlayerData.ClearFlag6\t1",
                    "int\tPlayerData.ClearCount\t3", "int\tPlayerData.MinClearTurn\t61", "int\tPlayerData.TurnCount\t0" });
                // The second pass runs the same asserts after Restart, so the clear, the count,
                // the best turn and the zeroed turn count must have been saved, not just held in
                // memory.
                game.Restart();
            }
        }
    }

    [Theory]
    [InlineData(7, 390, "深渊之主", "已踏破黑暗深渊！", "虚空回廊 0m")]      // stage 7's goal, walked to
    [InlineData(9, 90, "斗技场之王", "已踏破斗技场！", "魔神斗技场 0m")]     // the arena's: its steps go on by themselves
    public void AGoalOfTheLastStagesShowsTheClearWindowWhoseItemAndWarpButtonsLeadOn(int stage, int meter, string boss, string cleared, string opened)
    {
        // The stage's opened flag is set in the save together with its stage and meter.
        using (var game = Start("PlayerData.StageNumber=" + stage, "PlayerData.MeterCount=" + meter,
            "PlayerData.StageOpenedFlag" + stage + "=1"))
        {
            // Only stage 7 walks to its boss. On stage 9 the scene is already facing the boss when
            // it loads.
            if (stage < 9) Play(game, "press NormalButton_L");
            Assert.Equal(boss + "在观望。", game.Text("MainText"));
            Play(game, "drag card0 monster");
            Assert.Equal(cleared + "\n可传送至已开放的区域。", game.Text("ClearText"));
            // While the clear window is up, the forward button can't be pressed, so play goes on
            // only through this window.
            Assert.DoesNotContain("NormalButton_L", game.PressableButtons());

            // ClearItemButton hides the clear text behind the item window. Closing that window
            // brings the same clear text back.
            Play(game, "press ClearItemButton");
            Assert.Null(game.Text("ClearText"));
            Play(game, "press ItemButton");                            // the item window closes
            Assert.Equal(cleared + "\n可传送至已开放的区域。", game.Text("ClearText"));

            Play(game, "press ClearWarpButton");
            // Exactly one screen line starts with "warp: ". Its last entry is numbered 3 and names
            // the following stage at 0 m: for stage 7 that is 虚空回廊, for stage 9 it is 魔神斗技场.
            Assert.EndsWith(", 3 " + opened, game.Screen.Split('\n').Single(l => l.StartsWith("warp: ")));
            // Warp entry 0 takes the player to stage 1 at 0 m. The clear window goes, and the
            // forward button comes back.
            Play(game, "tap warp 0");
            Assert.Equal("已传送至幽暗洞窟。", game.Text("MainText"));
            Assert.Equal("幽暗洞窟 0m", game.Text("MeterText"));
            Assert.Null(game.Text("ClearText"));
            Assert.Contains("NormalButton_L", game.PressableButtons());
        }
    }

    [Fact]
    public void InTheArenaEachStepFollowsTheLastAndItsWarpLeavesTheFightForADestinationOnly()
    {
        // A stage 10 save at 50 m moves on by itself to the boss at 60 m, and its win moves on
        // again to 70 m.
        using (var game = Start("PlayerData.StageNumber=10", "PlayerData.MeterCount=50", "PlayerData.StageOpenedFlag10=1"))
        {
            // the start goes straight on to the next step: boss 3 at 60 m; its win to the step after
            Assert.Equal(("魔神双子在观望。", "魔神斗技场 60m"), (game.Text("MainText"), game.Text("MeterText")));
            Play(game, "drag card0 monster");
            Assert.Equal("魔神斗技场 70m", game.Text("MeterText"));
        }
        // A second save at 30 m meets the boss at 40 m, where the right battle button is captioned
        // as warp.
        using (var game = Start("PlayerData.StageNumber=10", "PlayerData.MeterCount=30", "PlayerData.StageOpenedFlag10=1"))
        {
            Assert.Equal(("魔神龙在观望。", "魔神斗技场 40m"), (game.Text("MainText"), game.Text("MeterText")));
            Assert.Equal("传送", Label(game, "BattleButton_R"));
            Play(game, "press BattleButton_R");
            Assert.Equal("要传送到哪里？", game.Text("WarpMainText"));
            Play(game, "press WarpCloseButton");            // closed: the same fight goes on
            Assert.Equal(("魔神龙在观望。", 1052), (game.Text("MainText"), MonsterId(game)));
            // Among the Battle and Normal buttons, only the two battle buttons can be pressed, so
            // the fight is still on after the window closed.
            Assert.Equal(new[] { "BattleButton_L", "BattleButton_R" },
                game.PressableButtons().Where(b => b.StartsWith("Battle") || b.StartsWith("Normal")));
            // Only choosing a destination ends the fight: the battle flag is off and the meter
            // reads stage 1 at 0 m.
            Play(game, "press BattleButton_R", "tap warp 0");
            Assert.False(game.Get<BattleEvent>("GameEventManager").IsInBattle);
            Assert.Equal("幽暗洞窟 0m", game.Text("MeterText"));
        }
    }
}
