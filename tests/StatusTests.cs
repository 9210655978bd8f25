using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// Issue 9 job 10 (the status window, its growth-type button, the ailment help) and issue 7's rule
// that each total is the base stat plus what the worn equipment adds.
public class StatusTests
{
    static readonly string[] Icons = { "IconConfuse", "IconBleed", "IconPoison", "IconParalysis", "IconStone", "IconCurse" };

    // A save past the tutorial on stage 1: Lv3, 40/66 HP, 1234 G, 7 crystals, base atk 8, def 5,
    // mag 5, agi 5, the club worn; lines given ("type\tkey\tvalue") come after and win.
    static GameHarness Start(params string[] lines)
    {
        var save = new List<string> { "int\tTutorialController.Phase\t19", "int\tTutorialController.IsPassed\t1",
            "int\tPlayerData.StageNumber\t1", "int\tPlayerData.MeterCount\t50", "int\tPlayerData.PlayerLv\t3",
            "int\tPlayerData.PlayerExp\t12", "int\tPlayerData.PlayerHp\t40", "int\tPlayerData.PlayerMaxHp\t66",
            "int\tPlayerData.GoldCount\t1234", "int\tPlayerData.CristalCount\t7",
            "string\tEquipLoad.EquipSlot\t103:0,0,0,0,0,0", "string\tEquipLoad.ListItem\t" };
        save.AddRange(lines);
        return new GameHarness(1, folder => File.WriteAllLines(Path.Combine(folder, "PlayerPrefs.txt"), save));
    }

    static string Totals(GameHarness h)
    {
        return h.Text("StatusMainText").Replace("\n", " / ");
    }

    static string[] IconsShowing(GameHarness h)
    {
        return Icons.Where(h.PressableButtons().Contains).ToArray();
    }

    [Fact]
    public void StatusWindowShowsLevelMoneyAndTotalsAndFollowsTheEquipment()
    {
        using (var h = Start("string\tEquipLoad.ListItem\t105:0"))
        {
            Assert.Equal("勇者  Lv3\nHP 40/66\n1234G  魔石7", h.Text("StatusText"));
            Assert.Empty(IconsShowing(h));          // no ailment, no icon
            Assert.Null(h.Text("StatusMainText"));
            Assert.Null(h.Press("StatusButton"));
            Assert.Equal("攻击力 14 / 防御力 5 / 魔法力 5 / 回避率 5 / 经验值 12/90 / 成长类型 平衡型", Totals(h));
            Assert.Contains("GrowTypeButton", h.PressableButtons());
            Assert.DoesNotContain("NormalButton_L", h.PressableButtons());
            Assert.Null(h.Press("StatusButton"));   // pressed again it closes
            Assert.Null(h.Text("StatusMainText"));
            Assert.Contains("NormalButton_L", h.PressableButtons());

            Assert.Null(h.Press("ItemButton"));     // the wooden shield (def 3) from the bag
            Assert.Null(h.Press("ItemChangeButton2"));
            Assert.Null(h.Tap("bag", 0));
            Assert.Null(h.Press("EquipButton"));
            Assert.Null(h.Press("StatusButton"));
            Assert.Equal("攻击力 14 / 防御力 8 / 魔法力 5 / 回避率 5 / 经验值 12/90 / 成长类型 平衡型", Totals(h));
            Assert.Null(h.Text("EquipMainText"));   // the status window took the equipment window's place
        }
    }

    // Every worn piece counts, each slot once: the iron sword+3 (atk 12+3), the wand (atk 1, mag 5),
    // the iron helm (def 5), the robe (def 4, mag 6), two copper rings (agi 2 each); stone halves all four.
    [Theory]
    [InlineData(1, "攻击力 12 / 防御力 7 / 魔法力 8 / 回避率 4")]
    public void TotalsAreBasePlusEveryWornPiece(int stone, string totals)
    {
        using (var h = Start("string\tEquipLoad.EquipSlot\t109:3,104:0,115:0,117:0,108:0,108:0", "int\tPlayerData.IsStone\t" + stone,
            "int\tPlayerData.CountStone\t5"))
        {
            Assert.Null(h.Press("StatusButton"));
            Assert.StartsWith(totals + " / 经验值", Totals(h));
        }
    }

    [Fact]
    public void GrowthTypeButtonTakesTheNextTypeWrapsAndIsSaved()
    {
        using (var h = Start())
        {
            Assert.Null(h.Press("StatusButton"));
            foreach (string name in new[] { "力量型", "魔法型", "平衡型", "力量型" })
            {
                Assert.Null(h.Press("GrowTypeButton"));
                Assert.EndsWith("成长类型 " + name, h.Text("StatusMainText"));
            }
            h.Restart();
            Assert.Equal(PlayerData.GrowthType.Power, h.Get<PlayerData>("PlayerData").PlayerGrowthType);
            Assert.Null(h.Press("StatusButton"));
            Assert.EndsWith("成长类型 力量型", h.Text("StatusMainText"));
        }
    }

    // Only the icon of the ailment the player has shows; it opens the help with that ailment's
    // text and counters, which closes again.
    [Theory]
    [InlineData("IsPoison", "猛毒", "IconPoison", "猛毒状態\n\n每回合后受到MaxHp10％的伤害。战斗结束后也将持续。")]
    [InlineData("IsBleed", "出血", "IconBleed", "出血状态　还有2回合\n\n每回合后受到现有Hp20％的伤害。3回合后停止。")]
    [InlineData("IsParalysis", "麻痹", "IconParalysis", "麻痹状态\n\n有30％的几率行动遭到强制取消。战斗结束后自动解除状态。")]
    [InlineData("IsStone", "石化", "IconStone", "石化状态　还有4回合死亡\n\n攻击、防御、回避、魔法的全部效果获得0.5倍补正。10回合后游戏结束。")]
    [InlineData("IsCurse", "死亡诅咒", "IconCurse", "死亡诅咒状态　还有7回合死亡\n\n10回合后游戏结束。打倒该敌人可解除状态。")]
    public void AilmentIconShowsOnlyWithItsAilmentAndOpensItsHelp(string key, string name, string icon, string help)
    {
        using (var h = Start("int\tPlayerData." + key + "\t1", "int\tPlayerData.CountBleed\t2",
            "int\tPlayerData.CountStone\t4", "int\tPlayerData.CountCurse\t7"))
        {
            Assert.EndsWith("\n" + name, h.Text("StatusText"));
            Assert.Equal(new[] { icon }, IconsShowing(h));
            Assert.Null(h.Press(icon));
            Assert.Equal(help, h.Text("BadStatusText"));
            Assert.DoesNotContain("NormalButton_L", h.PressableButtons());
            Assert.Null(h.Press("BadStatusCloseButton"));
            Assert.Null(h.Text("BadStatusText"));
            Assert.Contains("NormalButton_L", h.PressableButtons());
        }
    }
}
