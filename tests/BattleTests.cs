/*
 * Each test drives a GameHarness through the scene with word lines ("next", "press", "drag",
 * "tap"), starting either from a fresh save or from a save file that InBattle writes so the game
 * opens in a fight. InBattle takes a fixed table of save keys, lets the test replace or add
 * entries, and writes the result as the PlayerPrefs.txt file in the folder it is given. Hand and
 * With build those replacement lists. The assertions read back scene texts, component fields and
 * the save file. Restart is used to check that what was saved is exactly what comes back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// The tutorial (issue 9, job 1), the battle (job 3; issue 5's cards, issue 8's monster kinds) and
/// a fight saved and resumed (job 14), played through the scene as the program plays it.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// A save past the tutorial, in a fight with a copy of monster row 104 (毒蘑菇: 300 HP, atk 10,
    /// def 2, mag 4, 9 turns to its action, no special actions) on stage 1 at 20 m, wearing the
    /// starting club; "key=value" entries replace or add keys ("" = in battle).
    /// </summary>
    static Action<string> InBattle(params string[] keys)
    {
        // These defaults describe the save state named in the summary; the entry keyed "" is part
        // of that state even though no override list names it.
        var all = new Dictionary<string, string>
        {
            ["TutorialController.Phase"] = "19", ["TutorialController.IsPassed"] = "1", [""] = "1",
            ["PlayerData.StageNumber"] = "1", ["PlayerData.MeterCount"] = "20",
            ["Battle.orgMonsterDataId"] = "104", ["Battle.MonsterName"] = "毒蘑菇", ["Battle.Imagename"] = "Monster104",
            ["Battle.Turn"] = "9", ["Battle.Monsterhp"] = "300", ["Battle.Monstermaxhp"] = "300",
            ["Battle.Monsteratk"] = "10", ["Battle.Monsterdef"] = "2", ["Battle.Monstermag"] = "4",
            ["Battle.Monsteragi"] = "3", ["Battle.Monstergold"] = "8", ["Battle.Monsterexp"] = "6", ["Battle.Monsterdrop"] = "2",
        };
        // Overrides are applied in order, so when a key appears twice the later entry wins; With
        // relies on this to put extra keys after a hand.
        foreach (string k in keys)
        {
            // Each entry is split at its first '=' only, so everything after that sign is the
            // value. An entry with no '=' throws, because IndexOf returns -1 and Substring(0, -1)
            // is out of range.
            all[k.Substring(0, k.IndexOf('='))] = k.Substring(k.IndexOf('=') + 1);
        }
        // Each line is "type<TAB>key<TAB>value", with the type guessed from the value: "20" and
        // "1" become int, "0.5" becomes float, and a name or "120:0,131:0,0,0,0,0" becomes string.
        // Flags such as IsPassed are therefore written as int.
        return folder => File.WriteAllLines(Path.Combine(folder, "PlayerPrefs.txt"), all.Select(p =>
            (int.TryParse(p.Value, out _) ? "int" : float.TryParse(p.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? "float" : "string")
            + "\t" + p.Key + "\t" + p.Value));
    }

    /// <summary>
    /// This maps positions to slot keys. For example, Hand(13, 13, 23, 0, 0) gives
    /// "CardManager.CardID0=13" through "CardManager.CardID4=0".
    /// </summary>
    static string[] Hand(params int[] ids)
    {
        return ids.Select((id, i) => "CardManager.CardID" + i + "=" + id).ToArray();
    }

    /// <summary>
    /// The extra keys go after the hand, so they are applied last and override any earlier entry
    /// with the same key.
    /// </summary>
    static string[] With(string[] a, params string[] b)
    {
        return a.Concat(b).ToArray();
    }

    /// <summary>Plays one input word line; asserts it was taken.</summary>
    static void Play(GameHarness game, string line)
    {
        // The first word picks the harness call, and any word other than next, press or drag is
        // treated as a tap whose third word must parse as an int. Each call returns null when the
        // input was taken and a reason otherwise; that reason becomes the failure message.
        string[] w = line.Split(' ');
        string why = w[0] == "next" ? game.Next() : w[0] == "press" ? game.Press(w[1])
            : w[0] == "drag" ? game.Drag(w[1], w[2]) : game.Tap(w[1], int.Parse(w[2]));
        Assert.True(why == null, line + ": " + why);
    }

    static MonsterData Monster(GameHarness game)
    {
        // This is the live monster record held by the BattleEvent on GameEventManager, so the
        // tests can read its HP after each move and also change it.
        return game.Get<BattleEvent>("GameEventManager")._MonsterData;
    }

    static string Status(GameHarness game)
    {
        // Line breaks become " / " so the whole status compares as one line, for example "勇者  Lv1
        // / HP 50/50 / 0G  魔石0".
        return game.Text("StatusText").Replace("\n", " / ");
    }

    static string[] CardTexts(GameHarness game)
    {
        // This always returns five entries, one per slot card0 to card4. A slot whose object is
        // inactive in the hierarchy gives null, so a hidden card still takes part in array
        // comparisons.
        return Enumerable.Range(0, 5).Select(i => game.Find("card" + i).activeInHierarchy
            ? game.Get<UnityEngine.UI.Text>("card" + i + "Text").text : null).ToArray();
    }

    [Fact]
    public void TutorialPlaysEveryStepAndGivesTheRealStateBackAfterAQuitInTheMiddle()
    {
        using (var game = new GameHarness(1))
        {
            foreach (string line in new[] { "next", "next", "next", "next", "next", "next" }) Play(game, line);
            Assert.Equal("暗骑士\n「那是打击卡牌。能够给敌人造成伤害。你对我使用试试看。」", game.Text("MainText"));
            Assert.Equal("打击\nLv3", CardTexts(game)[2]);
            foreach (string line in new[] { "drag card2 monster", "drag card2 monster", "drag card2 monster", "next",
                "drag card2 monster", "drag card1 card3" }) Play(game, line);
            Assert.Equal("打击\nLv4", CardTexts(game)[3]);
            foreach (string line in new[] { "drag card3 monster", "press BattleButton_L" }) Play(game, line);
            Assert.Equal("震地击\n消耗3张打击卡牌，敌人的剩余回合数增加1。", game.Text("SkillMainText"));
            foreach (string line in new[] { "press SkillUseButton", "press ItemButton", "tap item 0", "press ItemUseButton" }) Play(game, line);
            Assert.Equal("暗骑士\n「没有武器可没办法好好战斗。再按一次左下方的道具按钮吧。」", game.Text("MainText"));

            game.Restart();             // quit in the middle and start again
            Assert.Equal("暗骑士\n「没有武器可没办法好好战斗。再按一次左下方的道具按钮吧。」", game.Text("MainText"));
            foreach (string line in new[] { "press ItemButton", "press ItemChangeButton2", "tap bag 0", "press EquipButton" }) Play(game, line);
            Assert.Equal("暗骑士\n「这样应该就能造成比之前更大的伤害了。」", game.Text("MainText"));
            // These nine steps finish the restarted tutorial and lead into the game scene checked
            // below.
            for (int i = 0; i < 9; i++) Play(game, "next");

            // GameScene again, with the new save's own state: the club worn, nothing carried, no turns
            Assert.Equal("黑暗仍然延续到更深处。", game.Text("MainText"));
            Assert.Contains("NormalButton_L", game.PressableButtons());
            Assert.True(game.Get<TutorialController>("GameManager").IsPassed);
            EquipLoad equip = game.Get<EquipLoad>("EquipLoad");
            Assert.Equal("棍棒", equip.GetEquipSlotItem(EquipLoad.EquipType.Weapon).Name);
            Assert.Empty(equip.ListItem);
            Assert.Empty(game.Get<ItemLoad>("ItemLoad").ListItem);
            // The save file itself must hold the turn count reset to 0, written with the int type
            // tag.
            Assert.Contains("int\tPlayerData.TurnCount\t0", File.ReadAllLines(Path.Combine(game.SaveFolder, "PlayerPrefs.txt")));
            Assert.Equal("勇者  Lv1 / HP 50/50 / 0G  魔石0", Status(game));
        }
    }

    [Fact]
    public void AFightIsPlayedWithCardsMergeAndSkillAndWonWithGoldExpLevelAndDrop()
    {
        // The monster has only 33 HP, and a drop rate of 100 makes the drop certain, so one more
        // card after the skill ends the fight.
        using (var game = new GameHarness(1, InBattle(With(Hand(13, 13, 23, 0, 0),
            "Battle.Monsterhp=33", "Battle.Monsterexp=10", "Battle.Droprate=100"))))
        {
            Assert.Equal(new[] { "打击\nLv1", "打击\nLv1", "打击\nLv2", "打击\nLv1", "打击\nLv1" }, CardTexts(game));
            Assert.Equal("剩余回合 9", game.Text("EnemyTurnText"));

            // Two equal Lv1 cards merge: the target card1 rises to Lv2, and slot 0 is filled again
            // with a Lv1 card.
            Play(game, "drag card0 card1");
            Assert.Equal("卡牌合成了！打击的等级变为2了！", game.Text("MainText"));
            Assert.Equal(new[] { "打击\nLv1", "打击\nLv2", "打击\nLv2", "打击\nLv1", "打击\nLv1" }, CardTexts(game));

            // 14 x 1.5 = 21, less 2 / 2 = 1, gives 20 damage, so 33 - 20 = 13. Playing the card
            // also moves the monster's count from 9 to 8.
            Play(game, "drag card1 monster");                // 14 atk x 1.5 - def 2 / 2
            Assert.Equal(13, Monster(game).Monsterhp);
            Assert.Equal("剩余回合 8", game.Text("EnemyTurnText"));

            Play(game, "press BattleButton_L");               // five Blow cards
            Assert.Equal("天崩地裂\n消耗5张打击卡牌，敌人的剩余回合数增加3。", game.Text("SkillMainText"));
            Play(game, "press SkillUseButton");
            Assert.Equal("剩余回合 10", game.Text("EnemyTurnText"));

            // The last 13 HP go, and the win pays out the row's gold of 8, enough experience for
            // Lv2 (HP 58/58), and drop item 2 into the item list.
            Play(game, "drag card0 monster");
            Assert.Equal("黑暗仍然延续到更深处。", game.Text("MainText"));
            Assert.Equal("勇者  Lv2 / HP 58/58 / 8G  魔石0", Status(game));
            Assert.Equal(new List<int> { 2 }, game.Get<ItemLoad>("ItemLoad").ListItem);
            Assert.Contains("NormalButton_L", game.PressableButtons());
            Assert.False(game.Get<BattleEvent>("GameEventManager").IsInBattle);
        }
    }

    [Fact]
    public void AFightSavedAtItsTurnResumesWithMonsterHandAndBuffs()
    {
        string[] before;
        using (var game = new GameHarness(1, InBattle(With(Hand(11, 24, 35, 16, 13),
            "Battle.DownDefPercent=0.5", "PlayerData.SkillAtkPercent=0.5", "PlayerData.PlayerHp=40"))))
        {
            // The halved defence and the 0.5 skill percent give 21 damage: 300 - 21 = 279.
            Play(game, "drag card4 monster");                // (14 x 1.5) x 1 - (2 x 0.5) / 2
            Assert.Equal(279, Monster(game).Monsterhp);
            before = CardTexts(game);
            game.Restart();

            Assert.Equal("毒蘑菇在观望。", game.Text("MainText"));
            Assert.Equal("剩余回合 8", game.Text("EnemyTurnText"));
            Assert.Equal("勇者  Lv1 / HP 40/50 / 0G  魔石0", Status(game));
            Assert.Equal(before, CardTexts(game));
            Assert.Equal(new[] { "斩击\nLv1", "魔法\nLv2", "恢复\nLv3", "防御\nLv1" }, before.Take(4));
            // After the restart the same card again deals 21 (279 - 21 = 258), which shows that
            // both buffs were saved and loaded back along with the monster and the hand.
            Play(game, "drag card0 monster");
            Assert.Equal(258, Monster(game).Monsterhp);
        }
    }

    [Fact]
    public void CardsHurtByAttackOrMagicTimesPowerLessDefenceWithAttributesAndHealAndGuard()
    {
        // ice spear (atk 20) and water shield, both water: they strike fire (2) monsters harder
        using (var game = new GameHarness(1, InBattle(With(Hand(22, 34, 35, 36, 0), "EquipLoad.EquipSlot=120:0,131:0,0,0,0,0",
            "Battle.MonsterAtt=2", "Battle.Monsterdef=10", "Battle.DownDefPercent=0.5", "PlayerData.PlayerHp=20"))))
        {
            PlayerData player = game.Get<PlayerData>("PlayerData");
            Play(game, "drag card0 monster");                // (int)(28 x 1.5 x (1.5 + 0.25)) - (10 x 0.5) / 2
            Assert.Equal(300 - 71, Monster(game).Monsterhp);
            // With the monster's attribute cleared, the magic card that follows gets no attribute
            // bonus, so its damage is just 10 - 2 = 8.
            Monster(game).MonsterAtt = 0;
            Play(game, "drag card1 monster");                // magic 5 x 2.0 - 2
            Assert.Equal(229 - 8, Monster(game).Monsterhp);
            Play(game, "drag card2 monster");                // heal: magic 5 x 2.0
            // The heal adds 10 to the saved 20 HP.
            Assert.Equal(30, player.PlayerHp);
            Play(game, "drag card3 monster");                // guard: defence 5 + 18 x 2.0 for 3 turns
            Assert.Equal(new[] { 46, 3 }, new[] { player.GuardDef, player.GuardTurn });
        }
    }

    [Fact]
    public void UnequalCardsDoNotMergeAndTwoOfAKindGiveNoSkill()
    {
        using (var game = new GameHarness(1, InBattle(Hand(13, 23, 14, 55, 55))))
        {
            // No skill button is offered, because the hand holds no set of matching cards that
            // gives a skill.
            Assert.DoesNotContain("BattleButton_L", game.PressableButtons());
            string[] hand = CardTexts(game);
            Play(game, "drag card0 card1");                  // other level
            Play(game, "drag card0 card2");                  // other kind
            Play(game, "drag card3 card4");                  // already Lv5
            Assert.Equal(hand, CardTexts(game));
            // None of the three drags counted as an attack, so the monster is still at full HP.
            Assert.Equal(300, Monster(game).Monsterhp);
        }
    }

    [Theory]
    [InlineData("Battle.Actrate00", 42, 287)]               // attack: atk 10 - def 5 / 2
    [InlineData("Battle.Actrate02", 41, 287)]               // strong attack: atk 10 - def 5 / 4
    [InlineData("Battle.Actrate03", 47, 287)]               // magic: mag 4 - magic 5 / 4
    [InlineData("Battle.Actrate04", 50, 295)]               // heals itself by mag x 2
    public void MonsterActsByItsRatesWhenItsTurnComes(string act, int playerHp, int monsterHp)
    {
        // A rate of 100 forces the named action, and Turn=1 makes the monster act right after the
        // first card. PlayerAgi=0 lets the monster act before the player can dodge. In every case
        // the card takes 300 - 287 = 13, and the heal then restores 4 x 2 = 8 for 295.
        using (var game = new GameHarness(1, InBattle(act + "=100", "Battle.Turn=1", "PlayerData.PlayerAgi=0")))
        {
            Play(game, "drag card0 monster");
            Assert.Equal(playerHp, game.Get<PlayerData>("PlayerData").PlayerHp);
            Assert.Equal(monsterHp, Monster(game).Monsterhp);
            Assert.Equal("剩余回合 3", game.Text("EnemyTurnText"));   // back to the row's 3 turns
        }
    }

    [Theory]
    [InlineData("Battle.Actrate06", "麻痹")]
    [InlineData("Battle.Actrate07", "石化")]
    [InlineData("Battle.Actrate08", "出血")]
    [InlineData("Battle.Actrate09", "死亡诅咒")]
    public void MonsterAilmentAttacksShowInTheStatus(string act, string ailment)
    {
        using (var game = new GameHarness(1, InBattle(act + "=100", "Battle.Turn=1", "PlayerData.PlayerAgi=0")))
        {
            Play(game, "drag card0 monster");
            // The ailment appears as the last " / " segment of the status line.
            Assert.EndsWith("/ " + ailment, Status(game));
        }
    }

    [Fact]
    public void MonsterRoarLowersTheCardsAndAFleeingMonsterEndsTheFight()
    {
        using (var game = new GameHarness(1, InBattle(With(Hand(13, 23, 33, 53, 13), "Battle.Actrate10=100", "Battle.Turn=1"))))
        {
            // After the monster's turn, slots 1 to 3 must show these levels.
            Play(game, "drag card0 monster");
            Assert.Equal(new[] { "打击\nLv1", "打击\nLv2", "打击\nLv4" }, CardTexts(game).Skip(1).Take(3));
        }
        using (var game = new GameHarness(1, InBattle("Battle.Actrate01=100", "Battle.Turn=1")))
        {
            // A fleeing monster ends the fight with nothing gained, so the status stays at its
            // starting values.
            Play(game, "drag card0 monster");
            Assert.Equal("黑暗仍然延续到更深处。", game.Text("MainText"));
            Assert.Equal("勇者  Lv1 / HP 50/50 / 0G  魔石0", Status(game));
        }
    }

    [Theory]
    [InlineData("PlayerData.PlayerHp=3", "Battle.Turn=1")]             // the monster's attack
    [InlineData("PlayerData.IsCurse=1", "PlayerData.CountCurse=1")]    // the curse's last turn
    public void DeathInAFightOpensTheGameOverWindow(string key1, string key2)
    {
        // Either route (the monster's hit at 3 HP, or a curse on its last count) has to end in the
        // game-over window.
        using (var game = new GameHarness(1, InBattle(key1, key2, "PlayerData.PlayerAgi=0")))
        {
            Play(game, "drag card0 monster");
            Assert.Equal("勇者倒下了……", game.Text("GameOverText"));
            Assert.Contains("RestartButton", game.PressableButtons());
        }
    }

    [Fact]
    public void EscapeEndsANormalFightFailsAgainstASwiftMonsterAndIsRefusedInABossFight()
    {
        // A monster with agility 0 cannot stop the escape, so the fight ends at once.
        using (var game = new GameHarness(1, InBattle("Battle.Monsteragi=0")))
        {
            Play(game, "press BattleButton_R");
            Assert.Equal("黑暗仍然延续到更深处。", game.Text("MainText"));
            Assert.False(game.Get<BattleEvent>("GameEventManager").IsInBattle);
        }
        using (var game = new GameHarness(1, InBattle("Battle.Monsteragi=50", "PlayerData.PlayerAgi=0")))
        {
            // A failed escape still lets the monster hit: 50 - 8 = 42.
            Play(game, "press BattleButton_R");             // the monster acts, its count drops by one only
            Assert.Equal(42, game.Get<PlayerData>("PlayerData").PlayerHp);
            Assert.Equal("剩余回合 8", game.Text("EnemyTurnText"));
        }
        // A meter count of 150 together with monster row 151 makes this a fight that refuses
        // escape. The refusal uses no card and leaves the fight open, so the next card still hits
        // for 13 (300 - 13 = 287).
        using (var game = new GameHarness(1, InBattle("PlayerData.MeterCount=150", "Battle.orgMonsterDataId=151", "Battle.Monsteragi=0")))
        {
            Play(game, "press BattleButton_R");
            Assert.Equal("无法从这场战斗中逃走……", game.Text("MainText"));
            Assert.True(game.Get<BattleEvent>("GameEventManager").IsInBattle);
            Play(game, "drag card0 monster");
            Assert.Equal(287, Monster(game).Monsterhp);
        }
    }

    [Fact]
    public void RareAndCrossMonstersComeFromTheirOwnIds()
    {
        using (var game = new GameHarness(1, InBattle()))
        {
            BattleEvent battle = game.Get<BattleEvent>("GameEventManager");
            // Repeating the draws checks that every rare or cross pick, not just the first, stays
            // inside its own id range.
            for (int i = 0; i < 4; i++)
            {
                battle.ShowEnemy(3, BattleEvent.EnemyType.Rare);
                Assert.InRange(battle._MonsterData.Monsterid, 320, 321);
                battle.ShowEnemy(3, BattleEvent.EnemyType.Cross);
                Assert.InRange(battle._MonsterData.Monsterid, 330, 331);
            }
        }
    }
}
