/*
 * Checks the master data tables and MonsterData without playing any input. One test walks every
 * stage to collect each monster id the code can draw and checks that the id and its drop resolve.
 * Another checks the cards and skills named by effects and by equipment. A third calls
 * MonsterData's turn counter and HP bounds directly. The table tests take their components from a
 * fresh GameHarness and fail on read errors found in the captured Debug.Entries log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The data tables and their records (issue 3): every table loads, and every row the code looks
/// up on stages 1-10 is there; MonsterData's battle rules.
/// </summary>
public class DataTests
{
    static void AssertNoLog(string part)
    {
        // Fails when any captured log message contains the given part, and lists the matching
        // messages in the failure.
        Assert.Empty(Debug.Entries.Where(e => e.message.Contains(part)).Select(e => e.message));
    }

    [Fact]
    public void EveryMonsterItemAndEquipmentDrawnOnStages1To10IsInTheTables()
    {
        // a new save: the tutorial also draws its monster, herb and club
        using (var game = new GameHarness(1))
        {
            MonsterStatus monsters = game.Get<MonsterStatus>("MasterData");
            ItemStatus items = game.Get<ItemStatus>("MasterData");
            EquipStatus equips = game.Get<EquipStatus>("MasterData");
            StageDataStatus stages = game.Get<StageDataStatus>("MasterData");
            BattleEvent battle = game.Get<BattleEvent>("GameEventManager");
            PlayerData player = game.Get<PlayerData>("PlayerData");
            ItemLoad itemLoad = game.Get<ItemLoad>("ItemLoad");
            EquipLoad equipLoad = game.Get<EquipLoad>("EquipLoad");

            // The list starts with id 999, so that id is looked up together with the stage ids.
            var ids = new List<int> { 999 };
            for (int stage = 1; stage <= PlayerData.MaxStage; stage++)
            {
                StageData data = stages.GetData(stage);
                Assert.NotNull(data);
                // normal (both halves), rare, cross, coffin, goddess and mimic
                foreach (int k in Enumerable.Range(0, 22).Concat(new[] { 30, 31, 40, 41, 80, 81, 90, 91 }))
                {
                    // Ids are stage * 100 + slot. For example, stage 3 with slot 40 gives 340.
                    ids.Add(stage * 100 + k);
                }
                // the bosses, where BattleEvent finds them along the stage
                player.StageNumber = stage;
                // Meters go in 10 m steps up to 20 m past the stage length, so a boss at or just
                // past the goal is found too. A boss id is stage * 100 + 50 + its number: stage 6
                // with boss number 7 gives 657.
                for (int meter = 0; meter <= data.Length + 20; meter += 10)
                {
                    player.MeterCount = meter;
                    if (battle.IsBossBattle()) ids.Add(stage * 100 + 50 + battle.GetBossNumber());
                }
                // The two treasure lists must not be empty. The accessory and crystal-box calls
                // are not checked here; any read error they log is caught by the log checks at the
                // end.
                Assert.NotEmpty(itemLoad.CreateTreasureItemList(stage));
                Assert.NotEmpty(equipLoad.CreateTreasureItemList(stage));
                equipLoad.ShowEquipAccessory(stage);
                equipLoad.ShowCrystalTreasureBoxItem(stage);
            }
            // 656 and 657 are the stage 6 bosses BossTests meets at 210 and 220 m, so the meter
            // walk must reach them.
            Assert.Contains(656, ids);
            Assert.Contains(657, ids);

            foreach (int id in ids)
            {
                MonsterData monster = monsters.GetMonsterData(id);
                Assert.Equal(id, monster.Monsterid);
                if (monster.Monsterdrop > 0)
                {
                    // A drop below 100 is looked up as an item and 100 or more as equipment, so
                    // drop 5 must be in the item table and 101 in the equipment table. Zero or
                    // less means no drop and is skipped.
                    Assert.True(monster.Monsterdrop < 100 ? items.GetItemData(monster.Monsterdrop) != null : equips.GetItemData(monster.Monsterdrop) != null,
                        "drop " + monster.Monsterdrop + " of monster " + id);
                }
            }
            foreach (EquipData equip in equips.listEquip)
            {
                // The result is discarded. Only what the call logs matters, and the
                // invalid-message check below looks for it.
                equip.GetEquipType();
            }
            AssertNoLog("Excel Data Read Error!");
            AssertNoLog("is invalidate!");
        }
    }

    [Fact]
    public void EveryCardAndSkillTheEquipmentNamesIsThere()
    {
        using (var game = new GameHarness(1))
        {
            List<EquipData> equips = game.Get<EquipStatus>("MasterData").listEquip;
            var cards = ((Entity_CardData)Resources.Load("Data/CardData")).sheets[0].list;
            SkillLoad skills = game.Get<SkillLoad>("CardManager");

            for (int id = 257; id <= 264; id++)
            {
                Assert.Contains(equips, equip => equip.EquipID == id);    // EquipLoad's bracelets
            }
            // Each effect from Slash to Guard, by enum value, needs a card for levels 1-5 with id
            // level * 10 + effect (effect 3 at level 2 gives 23) and skill data for numbers 3 to
            // 5.
            for (int effect = (int)CardStatus.Effect.Slash; effect <= (int)CardStatus.Effect.Guard; effect++)
            {
                for (int level = 1; level <= 5; level++)
                {
                    Assert.Contains(cards, card => card.CardID == level * 10 + effect && card.CardEffect == effect);
                }
                for (int number = 3; number <= 5; number++)
                {
                    Assert.NotNull(skills.GetSkillData((CardStatus.Effect)effect, number));
                }
            }
            foreach (EquipData equip in equips)
            {
                // Card slots holding 0 are empty and skipped. Every other id must be one of the
                // loaded cards.
                foreach (int card in new[] { equip.EquipCard1, equip.EquipCard2, equip.EquipCard3 }.Where(c => c > 0))
                {
                    Assert.Contains(cards, c => c.CardID == card);
                }
            }
        }
    }

    [Fact]
    public void MonsterTurnsCountDownAndResetAndItsHpStaysWithinZeroAndMax()
    {
        var row = new MonsterData { Monsterid = 100, Turn = 3, Monsterhp = 20 };
        // The working monster is built from a row with 3 turns and 20 HP, and the checks below run
        // on it alone.
        var monster = new MonsterData(row);

        // MinusTurn returns true only when the count runs out: 3 to 2 and 2 to 1 give false, and 1
        // to 0 gives true.
        Assert.False(monster.MinusTurn(1));
        Assert.False(monster.MinusTurn(1));
        Assert.True(monster.MinusTurn(1));
        Assert.True(monster.IsMonsterTurn());
        monster.ResetTurn();
        Assert.Equal(3, monster.Turn);
        // After the reset to 3, adding 2 makes 5. Taking 4 leaves 1, which gives false, and taking
        // 1 more gives true.
        monster.AddTurn(2);
        Assert.False(monster.MinusTurn(4));
        Assert.True(monster.MinusTurn(1));

        // 25 damage on 20 HP stops at 0. Healing 8 returns 8, then healing 100 returns only the 12
        // left up to the maximum of 20.
        monster.AddDamage(25);
        Assert.Equal(0, monster.Monsterhp);
        Assert.True(monster.IsDead());
        Assert.Equal(8, monster.AddHp(8));
        Assert.Equal(12, monster.AddHp(100));
        Assert.Equal(20, monster.Monsterhp);
    }
}
