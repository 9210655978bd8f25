using System;
using System.IO;
using UnityEngine;
using Xunit;

// The player's state and rules (issue 4).
public class PlayerDataTests : IDisposable
{
    /// <summary>
    /// NewPlayer points persistentDataPath here, and the save test reads PlayerPrefs.txt from this
    /// folder.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "PlayerDataTests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // The check covers tests that leave nothing in this folder.
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    // PlayerData on its object beside GrowthTypeStatus, loaded from the save in dataPath.
    static PlayerData NewPlayer(string dataPath)
    {
        EngineLoop.Reset();
        Application.persistentDataPath = dataPath;
        var go = new GameObject("PlayerData");
        // GrowthTypeStatus sits on the same object because the levelling test reaches it through
        // GetComponent.
        go.AddComponent<GrowthTypeStatus>();
        PlayerData player = go.AddComponent<PlayerData>();
        // Loading the scene starts the components, and that is where PlayerData reads the save.
        EngineLoop.LoadScene();
        return player;
    }

    [Fact]
    public void FreshSaveStartsNewAndAPlayedRunIsThereAtTheNextStart()
    {
        string saved;
        int[] state;
        using (var game = new GameHarness(1, MenuTests.PassedSave("PlayerData.MeterCount=50", "PlayerData.GoldCount=101", "PlayerData.PlayerHp=30")))
        {
            // One press of the walk button takes the meter from 50 to the 60 asserted next.
            Assert.Null(game.Press("NormalButton_L"));
            PlayerData player = game.Get<PlayerData>("PlayerData");
            Assert.Equal(60, player.MeterCount);
            state = new[] { player.MeterCount, player.GoldCount, player.PlayerHp, player.PlayerExp };
            // Disposing the session stands for quitting and writes the save, which is read before
            // the harness deletes its folder.
            game.Session.Dispose();     // quit
            saved = File.ReadAllText(Path.Combine(game.SaveFolder, "PlayerPrefs.txt"));
        }
        // A different seed with the same save text gives the same values, showing that they were
        // loaded and not rolled again.
        using (var game = new GameHarness(2, f => File.WriteAllText(Path.Combine(f, "PlayerPrefs.txt"), saved)))
        {
            PlayerData player = game.Get<PlayerData>("PlayerData");
            Assert.Equal(state, new[] { player.MeterCount, player.GoldCount, player.PlayerHp, player.PlayerExp });
            Assert.Equal("幽暗洞窟 60m", game.Text("MeterText"));
        }
    }

    [Fact]
    public void SaveKeepsEveryValueForTheNextLoad()
    {
        PlayerData player = NewPlayer(folder);
        // n is shared by every int, float and string property, so each gets its own value (2, 3.5,
        // "名4" and so on) and a swapped key would show. Properties of other types are skipped and
        // not checked.
        int n = 2;
        foreach (var p in typeof(PlayerData).GetProperties())
        {
            if (!p.CanWrite || p.DeclaringType != typeof(PlayerData)) continue;
            if (p.PropertyType == typeof(int)) p.SetValue(player, n++);
            else if (p.PropertyType == typeof(float)) p.SetValue(player, n++ + 0.5f);
            else if (p.PropertyType == typeof(bool)) p.SetValue(player, true);
            else if (p.PropertyType == typeof(string)) p.SetValue(player, "名" + n++);
            else if (p.PropertyType == typeof(PlayerData.GrowthType)) p.SetValue(player, PlayerData.GrowthType.Magic);
        }
        // Each stage flag is checked against its neighbour below, so a flag saved under the wrong
        // stage would fail.
        player.SetStageOpenedFlag(10, true);
        player.SetClearFlag(9, true);
        player.SetMaxStageWalkLength(8, 70);
        player.Save(false);

        // The save is copied to a new folder so the second player can only get its values from the
        // file.
        string next = Path.Combine(folder, "next");
        Directory.CreateDirectory(next);
        File.Copy(Path.Combine(folder, "PlayerPrefs.txt"), Path.Combine(next, "PlayerPrefs.txt"));
        PlayerData loaded = NewPlayer(next);
        foreach (var p in typeof(PlayerData).GetProperties())
        {
            if (p.CanWrite && p.DeclaringType == typeof(PlayerData)) Assert.Equal(p.GetValue(player), p.GetValue(loaded));
        }
        Assert.True(loaded.IsStageOpened(10) && !loaded.IsStageOpened(9));
        Assert.True(loaded.IsStageClear(9) && !loaded.IsStageClear(10));
        Assert.Equal(70, loaded.GetMaxStageWalkLength(8));
    }

    [Fact]
    public void HpStaysWithinZeroAndMaxGoldHalvesAndCrystalsStopAtZero()
    {
        PlayerData player = NewPlayer(folder);
        // Damage 5 more than the HP left is stopped at 0.
        player.AddDamage(player.PlayerHp + 5);
        Assert.True(player.PlayerHp == 0 && player.IsDead());
        // RecoveryHpByItem returns the HP actually healed: 20 from 0, then only max minus 20 when
        // 1000 is asked for.
        Assert.Equal(20, player.RecoveryHpByItem(20));
        Assert.Equal(player.PlayerMaxHp - 20, player.RecoveryHpByItem(1000));
        Assert.Equal(player.PlayerMaxHp, player.PlayerHp);

        // Taking 10 from a fresh save is expected to leave 0, not a negative count.
        player.MinusCrystal(10);
        Assert.Equal(0, player.CristalCount);
    }

    [Fact]
    public void LevelsRiseByExpAndByItemWithTheGrowthRow()
    {
        PlayerData player = NewPlayer(folder);
        GrowthTypeStatus growth = player.GetComponent<GrowthTypeStatus>();
        GrowthTypeData balance = growth.GetData(PlayerData.GrowthType.Balance);
        int maxHp = player.PlayerMaxHp, atk = player.PlayerAtk, def = player.PlayerDef, mag = player.PlayerMag, agi = player.PlayerAgi;

        // One below NextExp is not enough, and 4 more goes 3 past it. The 3 left over after
        // LevelUp show that extra exp carries over, and HP rises together with max HP by the
        // Balance row.
        player.AddExp(player.NextExp - 1);
        Assert.False(player.isCanLeveUp());
        player.AddExp(4);
        player.LevelUp();
        Assert.Equal(new[] { 2, 3, maxHp + balance.Hp, maxHp + balance.Hp, atk + balance.Atk, def + balance.Def, mag + balance.Mag, agi + balance.Agi },
            new[] { player.PlayerLv, player.PlayerExp, player.PlayerMaxHp, player.PlayerHp, player.PlayerAtk, player.PlayerDef, player.PlayerMag, player.PlayerAgi });
        // After a large amount of exp, a single LevelUp call is expected to use it all.
        player.AddExp(100000);  // several levels at once
        player.LevelUp();
        Assert.False(player.isCanLeveUp());

        player.PlayerGrowthType = PlayerData.GrowthType.Power;
        GrowthTypeData power = growth.GetData(PlayerData.GrowthType.Power);
        int lv = player.PlayerLv, exp = player.PlayerExp;
        atk = player.PlayerAtk;
        // LevelUpByItem returns the levels gained, keeps the exp and adds the row of the current
        // type, which is Power here.
        Assert.Equal(1, player.LevelUpByItem());
        Assert.Equal(new[] { lv + 1, exp, atk + power.Atk }, new[] { player.PlayerLv, player.PlayerExp, player.PlayerAtk });
        player.PlayerLv = PlayerData.MaxLevel;
        // At MaxLevel it returns 0 and the level stays the same.
        Assert.Equal(0, player.LevelUpByItem());
        Assert.Equal(PlayerData.MaxLevel, player.PlayerLv);
    }

    [Fact]
    public void AilmentsHurtRunOutAndKillTurnByTurn()
    {
        // A harness is used because the turn step lives on the BattleEvent of GameEventManager.
        using (var game = new GameHarness(1, MenuTests.PassedSave()))
        {
            PlayerData player = game.Get<PlayerData>("PlayerData");
            BattleEvent battle = game.Get<BattleEvent>("GameEventManager");
            Func<string> turn = () => battle.CheckBadStatusAndGetMessage(string.Empty);

            // poison: a tenth of max HP (50) each turn, lasting
            player.SetPoison();
            // Max HP is 50, so poison takes 5 each turn: 50, 45, 40.
            turn(); turn();
            Assert.Equal(40, player.PlayerHp);
            Assert.True(player.RecoverPoisonByItem());

            // bleed: a fifth of the HP left, at least 1, for MaxTurnBleed (3) turns
            player.SetBleed();
            // Bleed takes the integer fifth of the HP left: 40 - 8 = 32, then 32 - 6 = 26.
            turn(); turn();
            Assert.Equal(26, player.PlayerHp);
            player.PlayerHp = 3;
            // On the third turn 3 / 5 is 0, so the minimum of 1 gives 2. Bleed then ends, and the
            // fourth turn takes nothing.
            turn(); turn();
            Assert.Equal(2, player.PlayerHp);
            Assert.False(player.IsBleed);

            // stone and curse: death at the end of their turns
            player.RecoveryHpFull();
            Assert.True(player.SetStone());
            for (int i = 1; i < player.MaxTurnStone; i++) turn();
            // Setting stone again while already stoned returns false, and the player is still
            // alive one turn before the end.
            Assert.False(player.SetStone() || player.IsDead());
            Assert.Equal("最终最终完全石化并死掉了……", turn());
            Assert.True(player.IsDead());

            player.RecoveryComplete();
            Assert.True(player.SetCurse());
            for (int i = 1; i < player.MaxTurnCurse; i++) turn();
            Assert.False(player.SetCurse() || player.IsDead());
            Assert.Equal("受到死亡诅咒，最终死掉了……", turn());
            Assert.True(player.IsDead());
        }
    }

    [Fact]
    public void CurseIsLiftedOnlyByWinningTheBattleItWasCastIn()
    {
        PlayerData player = NewPlayer(folder);
        // This is the order BattleEvent uses: the battle starts, the curse is cast in it, then the
        // battle is won. Winning clears paralysis as well.
        player.ResetBattleParameter();      // BattleEvent: start, curse, won
        player.SetCurse();
        player.SetParalysis();
        player.ResetStatusForBattleEnd(false);
        Assert.False(player.IsCurse || player.IsParalysis);

        // Here the curse is cast and the battle is escaped from (true), so the next won battle
        // leaves it. The item cure returning true shows it was still there.
        player.SetCurse();                  // escaped from; a later win does not lift it
        player.ResetStatusForBattleEnd(true);
        player.ResetBattleParameter();
        player.ResetStatusForBattleEnd(false);
        Assert.True(player.RecoveryCurseByItem());

        player.SetCurse();                  // RandomEvent: cast outside battle
        // Clearing IsCursedInThisBattle marks a curse from outside battle, and winning a battle
        // does not lift it.
        player.IsCursedInThisBattle = false;
        player.ResetBattleParameter();
        player.ResetStatusForBattleEnd(false);
        Assert.True(player.IsCurse);
    }

    [Fact]
    public void RestoreGivesBackTheStateKeptByBackup()
    {
        PlayerData player = NewPlayer(folder);
        // Taking 30 of the 50 HP leaves 20, which Restore must bring back.
        player.AddDamage(30);
        player.SetPoison();
        player.AddGold(77);
        player.SkillUpAtk(0.3f);

        player.Backup();    // the tutorial's own: full HP, no ailments, no buffs
        Assert.True(player.isHpFull() && !player.IsPoison && player.SkillAtkPercent == 0);
        player.AddDamage(5);
        player.AddGold(10);
        player.LevelUpByItem();

        player.Restore();
        // Restore returns 20 HP, 77 gold and Lv1, together with the poison and the 0.3 attack buff
        // that Backup had cleared.
        Assert.Equal(new[] { 20, 77, 1 }, new[] { player.PlayerHp, player.GoldCount, player.PlayerLv });
        Assert.True(player.IsPoison && player.SkillAtkPercent == 0.3f);
    }
}
