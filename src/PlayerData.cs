using UnityEngine;

/// <summary>
/// The player's state and rules: progress through the stages, level and stats, money, ailments
/// and the battle buffs.
/// </summary>
public class PlayerData : MonoBehaviour
{
    /// <summary>
    /// 成長タイプ: the values are the Ids of the growth table's rows.
    /// </summary>
    public enum GrowthType
    {
        Balance = 0,    // バランス
        Power = 1,      // パワー
        Magic = 2,      // マジック
    }

    public const int MaxStage = 10;             // stages 1..10 (9 and 10 are the arena)
    public const int MaxLevel = 999;
    const int ArenaStageNumber = 9;

    [SerializeField] ItemLoad itemLoad;
    [SerializeField] EquipLoad equipLoad;

    [Header("新数据的初始值")]
    [SerializeField] string defaultPlayerName = "勇者";
    [SerializeField] int defaultMaxHp = 50;
    [SerializeField] int defaultAtk = 8;
    [SerializeField] int defaultDef = 5;
    [SerializeField] int defaultMag = 5;
    [SerializeField] int defaultAgi = 5;

    [Header("状态异常")]
    [SerializeField] public float PoisonDamagePercent = 0.1f;  // 猛毒: share of MaxHp lost each turn
    [SerializeField] public float BleedDamagePercent = 0.2f;   // 出血: share of current Hp lost each turn (at least 1)
    [SerializeField] public int MaxTurnBleed = 3;              // 出血: turns it lasts
    [SerializeField] public float ParalysisPercent = 0.3f;     // 麻痺: chance to lose the turn
    [SerializeField] public float StoneMinusPercent = 0.5f;    // 石化: multiplier on atk/def/avoid/magic
    [SerializeField] public int MaxTurnStone = 10;             // 石化: turns until death
    [SerializeField] public int MaxTurnCurse = 10;             // 死の呪い: turns until death

    /// <summary>
    /// Everything that is saved, and that Backup/Restore swap.
    /// </summary>
    class Data
    {
        // 進行
        public int StageNumber = 1;
        public int MeterCount;
        public int TurnCount;
        public int MinClearTurn;        // 0: not cleared yet
        public int ClearCount;
        public int PlayCount;
        public bool[] StageOpenedFlag = new bool[MaxStage + 1];
        public bool[] ClearFlag = new bool[MaxStage + 1];
        public int[] MaxStageWalkLength = new int[MaxStage + 1];
        // プレイヤー
        public string PlayerName;
        public int PlayerLv = 1;
        public int PlayerExp;
        public int PlayerHp;
        public int PlayerMaxHp;
        public int PlayerAtk;
        public int PlayerDef;
        public int PlayerMag;
        public int PlayerAgi;
        public GrowthType PlayerGrowthType = GrowthType.Balance;
        public int GoldCount;
        public int CristalCount;
        public bool IsDeletedAd;
        // 状態異常
        public bool IsPoison;
        public bool IsBleed;
        public int CountBleed;
        public bool IsParalysis;
        public bool IsStone;
        public int CountStone;
        public bool IsCurse;
        public int CountCurse;
        public bool IsCursedInThisBattle;
        // 戦闘中のスキル効果
        public float SkillAtkPercent;
        public float SkillMagicPercent;
        public int SkillAvoidPlus;
        public int GuardDef;
        public int GuardTurn;

        public Data Copy()
        {
            Data copy = (Data)MemberwiseClone();
            copy.StageOpenedFlag = (bool[])StageOpenedFlag.Clone();
            copy.ClearFlag = (bool[])ClearFlag.Clone();
            copy.MaxStageWalkLength = (int[])MaxStageWalkLength.Clone();
            return copy;
        }
    }

    Data data = new Data();
    Data backup;    // the real state while the tutorial plays

    #region 保存キー
    const string KEY_STAGE_NUMBER = "PlayerData.StageNumber";
    const string KEY_METER_COUNT = "PlayerData.MeterCount";
    const string KEY_TURN_COUNT = "PlayerData.TurnCount";
    const string KEY_MIN_CLEAR_TURN = "PlayerData.MinClearTurn";
    const string KEY_CLEAR_COUNT = "PlayerData.ClearCount";
    const string KEY_PLAY_COUNT = "PlayerData.PlayCount";
    const string KEY_STAGE_OPENED_FLAG = "PlayerData.StageOpenedFlag";        // + stage number
    const string KEY_CLEAR_FLAG = "PlayerData.ClearFlag";                     // + stage number
    const string KEY_MAX_STAGE_WALK_LENGTH = "PlayerData.MaxStageWalkLength"; // + stage number
    const string KEY_PLAYER_NAME = "PlayerData.PlayerName";
    const string KEY_PLAYER_LV = "PlayerData.PlayerLv";
    const string KEY_PLAYER_EXP = "PlayerData.PlayerExp";
    const string KEY_PLAYER_HP = "PlayerData.PlayerHp";
    const string KEY_PLAYER_MAXHP = "PlayerData.PlayerMaxHp";
    const string KEY_PLAYER_ATK = "PlayerData.PlayerAtk";
    const string KEY_PLAYER_DEF = "PlayerData.PlayerDef";
    const string KEY_PLAYER_MAG = "PlayerData.PlayerMag";
    const string KEY_PLAYER_AGI = "PlayerData.PlayerAgi";
    const string KEY_GROWTH_TYPE = "PlayerData.GrowthType";
    const string KEY_GOLD_COUNT = "PlayerData.GoldCount";
    const string KEY_CRISTAL_COUNT = "PlayerData.CristalCount";
    const string KEY_IS_DELETED_AD = "PlayerData.IsDeletedAd";
    const string KEY_IS_POISON = "PlayerData.IsPoison";
    const string KEY_IS_BLEED = "PlayerData.IsBleed";
    const string KEY_COUNT_BLEED = "PlayerData.CountBleed";
    const string KEY_IS_PARALYSIS = "PlayerData.IsParalysis";
    const string KEY_IS_STONE = "PlayerData.IsStone";
    const string KEY_COUNT_STONE = "PlayerData.CountStone";
    const string KEY_IS_CURSE = "PlayerData.IsCurse";
    const string KEY_COUNT_CURSE = "PlayerData.CountCurse";
    const string KEY_IS_CURSED_IN_THIS_BATTLE = "PlayerData.IsCursedInThisBattle";
    const string KEY_SKILL_ATK_PERCENT = "PlayerData.SkillAtkPercent";
    const string KEY_SKILL_MAGIC_PERCENT = "PlayerData.SkillMagicPercent";
    const string KEY_SKILL_AVOID_PLUS = "PlayerData.SkillAvoidPlus";
    const string KEY_GUARD_DEF = "PlayerData.GuardDef";
    const string KEY_GUARD_TURN = "PlayerData.GuardTurn";
    #endregion

    #region プロパティ
    public int StageNumber { get { return data.StageNumber; } set { data.StageNumber = value; } }
    public int MeterCount { get { return data.MeterCount; } set { data.MeterCount = value; } }    // metres

    public string PlayerName { get { return data.PlayerName; } set { data.PlayerName = value; } }
    public int PlayerLv { get { return data.PlayerLv; } set { data.PlayerLv = value; } }
    public int PlayerExp { get { return data.PlayerExp; } set { data.PlayerExp = value; } }     // exp gathered toward the next level
    public int PlayerHp { get { return data.PlayerHp; } set { data.PlayerHp = value; } }
    public int PlayerMaxHp { get { return data.PlayerMaxHp; } set { data.PlayerMaxHp = value; } }
    public int PlayerAtk { get { return data.PlayerAtk; } set { data.PlayerAtk = value; } }
    public int PlayerDef { get { return data.PlayerDef; } set { data.PlayerDef = value; } }
    public int PlayerMag { get { return data.PlayerMag; } set { data.PlayerMag = value; } }
    public int PlayerAgi { get { return data.PlayerAgi; } set { data.PlayerAgi = value; } }
    // Not named GrowthType: the enum above already has that name.
    public GrowthType PlayerGrowthType { get { return data.PlayerGrowthType; } set { data.PlayerGrowthType = value; } }

    /// <summary>
    /// Exp needed for the next level (PlayerExp counts from 0 again after each level).
    /// </summary>
    public int NextExp { get { return PlayerLv * PlayerLv * 10; } }

    public int GoldCount { get { return data.GoldCount; } set { data.GoldCount = value; } }
    public int CristalCount { get { return data.CristalCount; } set { data.CristalCount = value; } }
    public bool IsDeletedAd { get { return data.IsDeletedAd; } set { data.IsDeletedAd = value; } }

    public bool IsPoison { get { return data.IsPoison; } set { data.IsPoison = value; } }
    public bool IsBleed { get { return data.IsBleed; } set { data.IsBleed = value; } }
    public int CountBleed { get { return data.CountBleed; } set { data.CountBleed = value; } }      // damage turns left
    public bool IsParalysis { get { return data.IsParalysis; } set { data.IsParalysis = value; } }
    public bool IsStone { get { return data.IsStone; } set { data.IsStone = value; } }
    public int CountStone { get { return data.CountStone; } set { data.CountStone = value; } }      // turns left until death
    public bool IsCurse { get { return data.IsCurse; } set { data.IsCurse = value; } }
    public int CountCurse { get { return data.CountCurse; } set { data.CountCurse = value; } }      // turns left until death
    public bool IsCursedInThisBattle { get { return data.IsCursedInThisBattle; } set { data.IsCursedInThisBattle = value; } }

    public float SkillAtkPercent { get { return data.SkillAtkPercent; } set { data.SkillAtkPercent = value; } }       // 0.3 = +30%
    public float SkillMagicPercent { get { return data.SkillMagicPercent; } set { data.SkillMagicPercent = value; } } // 0.3 = +30%
    public int SkillAvoidPlus { get { return data.SkillAvoidPlus; } set { data.SkillAvoidPlus = value; } }           // avoid points
    public int GuardDef { get { return data.GuardDef; } set { data.GuardDef = value; } }                             // defence points
    public int GuardTurn { get { return data.GuardTurn; } set { data.GuardTurn = value; } }                          // turns GuardDef lasts
    #endregion

    /// <summary>
    /// Null when no "PlayerData" object is in the scene.
    /// </summary>
    public static PlayerData GetInstance()
    {
        GameObject obj = GameObject.Find("PlayerData");
        if (obj != null)
        {
            return obj.GetComponent<PlayerData>();
        }
        return null;
    }

    /// <summary>
    /// 全データ削除: wipes every saved key (all classes share the store) and writes the empty file.
    /// </summary>
    public static void ResetAllData()
    {
        PreviewLabs.PlayerPrefs.DeleteAll();
        PreviewLabs.PlayerPrefs.Flush();
    }

    void Awake()
    {
        Load();
    }

    #region 進行
    public void CountUpMeter(int meter)
    {
        MeterCount += meter;
    }

    public void ResetMeter()
    {
        MeterCount = 0;
    }

    /// <summary>
    /// 次のステージの入口へ
    /// </summary>
    public void WarpNextStage()
    {
        StageNumber++;
        MeterCount = 0;
    }

    /// <summary>
    /// The current stage is one of the arena's (9, 10).
    /// </summary>
    public bool IsStageArena()
    {
        return StageNumber >= ArenaStageNumber;
    }

    /// <summary>
    /// Inside the arena: past its entrance (meter 0), where the fights run one after another and
    /// the warp is the way out.
    /// </summary>
    public bool IsInArena()
    {
        return IsStageArena() && MeterCount > 0;
    }

    /// <summary>
    /// Keeps the farthest distance walked on the stage: a shorter length leaves it unchanged.
    /// </summary>
    public void SetMaxStageWalkLength(int stage, int length)
    {
        if (data.MaxStageWalkLength[stage] < length)
        {
            data.MaxStageWalkLength[stage] = length;
        }
    }

    public int GetMaxStageWalkLength(int stage)
    {
        return data.MaxStageWalkLength[stage];
    }

    public void SetStageOpenedFlag(int stage, bool isOpened)
    {
        data.StageOpenedFlag[stage] = isOpened;
    }

    public bool IsStageOpened(int stage)
    {
        return data.StageOpenedFlag[stage];
    }

    public void SetClearFlag(int stage, bool isClear)
    {
        data.ClearFlag[stage] = isClear;
    }

    public bool IsStageClear(int stage)
    {
        return data.ClearFlag[stage];
    }

    public void AddTurn()
    {
        data.TurnCount++;
    }

    /// <summary>
    /// Records this run's turns when it is the fewest so far.
    /// </summary>
    public void RegisterMinClearTurn()
    {
        if (data.MinClearTurn == 0 || data.TurnCount < data.MinClearTurn)
        {
            data.MinClearTurn = data.TurnCount;
        }
    }

    public void AddClearCount()
    {
        data.ClearCount++;
    }

    public void AddPlayCount()
    {
        data.PlayCount++;
    }

    /// <summary>
    /// After the last boss: the next run starts at stage 1 with its own turn count. Level, items,
    /// money, opened stages, clear flags and records are kept.
    /// </summary>
    public void ResetGameClear()
    {
        StageNumber = 1;
        MeterCount = 0;
        data.TurnCount = 0;
    }

    /// <summary>
    /// Restart after a game over (the caller has put the meter back to the stage's start): the run
    /// starts again, so its turn count does. Stage, level and records are kept.
    /// </summary>
    public void ResetGameOver()
    {
        data.TurnCount = 0;
    }
    #endregion

    #region レベル・HP
    public void AddExp(int exp)
    {
        PlayerExp += exp;
    }

    public bool isCanLeveUp()
    {
        return PlayerExp >= NextExp && PlayerLv < MaxLevel;
    }

    /// <summary>
    /// Raises the level as long as the exp allows, each level by the row of the growth type.
    /// </summary>
    public void LevelUp()
    {
        while (isCanLeveUp())
        {
            PlayerExp -= NextExp;
            GrowUp();
        }
    }

    /// <summary>
    /// One level without exp. Returns the levels gained (0 at the top level).
    /// </summary>
    public int LevelUpByItem()
    {
        if (PlayerLv >= MaxLevel)
        {
            return 0;
        }
        GrowUp();
        return 1;
    }

    void GrowUp()
    {
        GrowthTypeData growth = GetComponent<GrowthTypeStatus>().GetData(PlayerGrowthType);
        PlayerLv++;
        PlayerMaxHp += growth.Hp;
        PlayerHp += growth.Hp;
        PlayerAtk += growth.Atk;
        PlayerDef += growth.Def;
        PlayerMag += growth.Mag;
        PlayerAgi += growth.Agi;
    }

    public void AddDamage(int damage)
    {
        PlayerHp = Mathf.Max(0, PlayerHp - damage);
    }

    public bool IsDead()
    {
        return PlayerHp <= 0;
    }

    public bool isHpFull()
    {
        return PlayerHp >= PlayerMaxHp;
    }

    public void RecoveryHpFull()
    {
        PlayerHp = PlayerMaxHp;
    }

    /// <summary>
    /// Returns the HP actually recovered (up to max HP).
    /// </summary>
    public int RecoveryHpByItem(int volume)
    {
        int recover = Mathf.Clamp(volume, 0, PlayerMaxHp - PlayerHp);
        PlayerHp += recover;
        return recover;
    }

    /// <summary>
    /// 完全回復: full HP and no ailments. True when anything was recovered.
    /// </summary>
    public bool RecoveryComplete()
    {
        bool isRecover = !isHpFull() || IsPoison || IsBleed || IsParalysis || IsStone || IsCurse;
        RecoveryHpFull();
        RecoveryAllStatus();
        return isRecover;
    }

    /// <summary>
    /// Lifts every ailment; HP stays as it is.
    /// </summary>
    public void RecoveryAllStatus()
    {
        IsPoison = false;
        IsBleed = false;
        CountBleed = 0;
        IsParalysis = false;
        IsStone = false;
        CountStone = 0;
        IsCurse = false;
        CountCurse = 0;
        IsCursedInThisBattle = false;
    }
    #endregion

    #region お金
    public void AddGold(int gold)
    {
        GoldCount += gold;
    }

    public void MinusGold(int gold)
    {
        GoldCount = Mathf.Max(0, GoldCount - gold);
    }

    public void LostHalfGold()
    {
        GoldCount = GoldCount / 2;
    }

    public void AddCrystal(int count)
    {
        CristalCount += count;
    }

    public void MinusCrystal(int count)
    {
        CristalCount = Mathf.Max(0, CristalCount - count);
    }
    #endregion

    #region 状態異常
    public void SetPoison()
    {
        IsPoison = true;
    }

    /// <summary>
    /// A new cut starts the MaxTurnBleed turns again.
    /// </summary>
    public void SetBleed()
    {
        IsBleed = true;
        CountBleed = MaxTurnBleed;
    }

    public void SetParalysis()
    {
        IsParalysis = true;
    }

    /// <summary>
    /// False when already stoned (the count goes on).
    /// </summary>
    public bool SetStone()
    {
        if (IsStone)
        {
            return false;
        }
        IsStone = true;
        CountStone = MaxTurnStone;
        return true;
    }

    /// <summary>
    /// False when already cursed. A curse cast here counts as cast in this battle; a caller outside
    /// battle clears IsCursedInThisBattle.
    /// </summary>
    public bool SetCurse()
    {
        if (IsCurse)
        {
            return false;
        }
        IsCurse = true;
        CountCurse = MaxTurnCurse;
        IsCursedInThisBattle = true;
        return true;
    }

    /// <summary>
    /// Ailments that change or hurt as turns pass.
    /// </summary>
    public bool isBadStatusForTurnDamage()
    {
        return IsPoison || IsBleed || IsStone || IsCurse;
    }

    /// <summary>
    /// One turn passes for the ailments: the counts go down and a bleed whose turns are used up
    /// stops. The poison and bleed damage itself is dealt by the caller (BattleEvent), after this.
    /// </summary>
    public void ChangeStatusByTurn()
    {
        if (IsBleed)
        {
            if (CountBleed <= 0)
            {
                IsBleed = false;
            }
            else
            {
                CountBleed--;
            }
        }
        if (IsStone)
        {
            CountStone--;
        }
        if (IsCurse)
        {
            CountCurse--;
        }
    }

    public bool IsStoneDead()
    {
        return IsStone && CountStone <= 0;
    }

    public bool IsCurseDead()
    {
        return IsCurse && CountCurse <= 0;
    }

    public bool RecoverPoisonByItem()
    {
        if (!IsPoison)
        {
            return false;
        }
        IsPoison = false;
        return true;
    }

    public bool RecoveryStoneByItem()
    {
        if (!IsStone)
        {
            return false;
        }
        IsStone = false;
        CountStone = 0;
        return true;
    }

    public bool RecoveryCurseByItem()
    {
        if (!IsCurse)
        {
            return false;
        }
        IsCurse = false;
        CountCurse = 0;
        IsCursedInThisBattle = false;
        return true;
    }

    /// <summary>
    /// End of a battle: paralysis ends; a curse cast in this battle is lifted by winning it (not by
    /// escaping).
    /// </summary>
    public void ResetStatusForBattleEnd(bool isEscape)
    {
        IsParalysis = false;
        if (!isEscape && IsCursedInThisBattle)
        {
            IsCurse = false;
            CountCurse = 0;
        }
        IsCursedInThisBattle = false;
    }

    /// <summary>
    /// Clears what only lasts one battle (at its start and back on the normal screen): the skill
    /// buffs, the guard, paralysis and the this-battle mark of a curse.
    /// </summary>
    public void ResetBattleParameter()
    {
        SkillAtkPercent = 0;
        SkillMagicPercent = 0;
        SkillAvoidPlus = 0;
        GuardDef = 0;
        GuardTurn = 0;
        IsParalysis = false;
        IsCursedInThisBattle = false;
    }
    #endregion

    #region スキル
    public void SkillUpAtk(float volume)
    {
        SkillAtkPercent += volume;
    }

    public void SkillUpMagic(float volume)
    {
        SkillMagicPercent += volume;
    }

    public void SkillUpAvoid(float volume)
    {
        SkillAvoidPlus += (int)volume;
    }

    /// <summary>
    /// Heals volume (a share) of max HP. number is the skill's card count; its row's volume
    /// already says how much.
    /// </summary>
    public void SkillHeal(float volume, int number)
    {
        RecoveryHpByItem((int)(PlayerMaxHp * volume));
    }

    /// <summary>
    /// One turn passes for the guard: GuardDef ends when GuardTurn reaches 0.
    /// </summary>
    public void UpdateSkillParamByTurn()
    {
        if (GuardTurn > 0)
        {
            GuardTurn--;
        }
        if (GuardTurn <= 0)
        {
            GuardDef = 0;
        }
    }
    #endregion

    #region 保存
    public void Save(bool isLoad)
    {
        TutorialController tutorial = TutorialController.GetInstance();
        if (tutorial == null || tutorial.IsPassed)
        {
            SaveData();
        }
        if (isLoad)
        {
            itemLoad.Save();
            equipLoad.Save(true);
            CardManager.GetInstance().Save();
        }
        PreviewLabs.PlayerPrefs.Flush();
    }

    void SaveData()
    {
        PreviewLabs.PlayerPrefs.SetInt(KEY_STAGE_NUMBER, data.StageNumber);
        PreviewLabs.PlayerPrefs.SetInt(KEY_METER_COUNT, data.MeterCount);
        PreviewLabs.PlayerPrefs.SetInt(KEY_TURN_COUNT, data.TurnCount);
        PreviewLabs.PlayerPrefs.SetInt(KEY_MIN_CLEAR_TURN, data.MinClearTurn);
        PreviewLabs.PlayerPrefs.SetInt(KEY_CLEAR_COUNT, data.ClearCount);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAY_COUNT, data.PlayCount);
        for (int stage = 1; stage <= MaxStage; stage++)
        {
            PreviewLabs.PlayerPrefs.SetInt(KEY_STAGE_OPENED_FLAG + stage, Lib.GetIntValueByBool(data.StageOpenedFlag[stage]));
            PreviewLabs.PlayerPrefs.SetInt(KEY_CLEAR_FLAG + stage, Lib.GetIntValueByBool(data.ClearFlag[stage]));
            PreviewLabs.PlayerPrefs.SetInt(KEY_MAX_STAGE_WALK_LENGTH + stage, data.MaxStageWalkLength[stage]);
        }
        PreviewLabs.PlayerPrefs.SetString(KEY_PLAYER_NAME, data.PlayerName);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_LV, data.PlayerLv);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_EXP, data.PlayerExp);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_HP, data.PlayerHp);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAXHP, data.PlayerMaxHp);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_ATK, data.PlayerAtk);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_DEF, data.PlayerDef);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_MAG, data.PlayerMag);
        PreviewLabs.PlayerPrefs.SetInt(KEY_PLAYER_AGI, data.PlayerAgi);
        PreviewLabs.PlayerPrefs.SetInt(KEY_GROWTH_TYPE, (int)data.PlayerGrowthType);
        PreviewLabs.PlayerPrefs.SetInt(KEY_GOLD_COUNT, data.GoldCount);
        PreviewLabs.PlayerPrefs.SetInt(KEY_CRISTAL_COUNT, data.CristalCount);
        PreviewLabs.PlayerPrefs.SetInt(KEY_IS_DELETED_AD, Lib.GetIntValueByBool(data.IsDeletedAd));
        PreviewLabs.PlayerPrefs.SetInt(KEY_IS_POISON, Lib.GetIntValueByBool(data.IsPoison));
        PreviewLabs.PlayerPrefs.SetInt(KEY_IS_BLEED, Lib.GetIntValueByBool(data.IsBleed));
        PreviewLabs.PlayerPrefs.SetInt(KEY_COUNT_BLEED, data.CountBleed);
        PreviewLabs.PlayerPrefs.SetInt(KEY_IS_PARALYSIS, Lib.GetIntValueByBool(data.IsParalysis));
        PreviewLabs.PlayerPrefs.SetInt(KEY_IS_STONE, Lib.GetIntValueByBool(data.IsStone));
        PreviewLabs.PlayerPrefs.SetInt(KEY_COUNT_STONE, data.CountStone);
        PreviewLabs.PlayerPrefs.SetInt(KEY_IS_CURSE, Lib.GetIntValueByBool(data.IsCurse));
        PreviewLabs.PlayerPrefs.SetInt(KEY_COUNT_CURSE, data.CountCurse);
        PreviewLabs.PlayerPrefs.SetInt(KEY_IS_CURSED_IN_THIS_BATTLE, Lib.GetIntValueByBool(data.IsCursedInThisBattle));
        PreviewLabs.PlayerPrefs.SetFloat(KEY_SKILL_ATK_PERCENT, data.SkillAtkPercent);
        PreviewLabs.PlayerPrefs.SetFloat(KEY_SKILL_MAGIC_PERCENT, data.SkillMagicPercent);
        PreviewLabs.PlayerPrefs.SetInt(KEY_SKILL_AVOID_PLUS, data.SkillAvoidPlus);
        PreviewLabs.PlayerPrefs.SetInt(KEY_GUARD_DEF, data.GuardDef);
        PreviewLabs.PlayerPrefs.SetInt(KEY_GUARD_TURN, data.GuardTurn);
    }

    void Load()
    {
        bool isOld = !PreviewLabs.PlayerPrefs.HasKey(KEY_STAGE_NUMBER);

        data = new Data();
        data.StageNumber = GetInt(isOld, KEY_STAGE_NUMBER, 1);
        data.MeterCount = GetInt(isOld, KEY_METER_COUNT, 0);
        data.TurnCount = GetInt(isOld, KEY_TURN_COUNT, 0);
        data.MinClearTurn = GetInt(isOld, KEY_MIN_CLEAR_TURN, 0);
        data.ClearCount = GetInt(isOld, KEY_CLEAR_COUNT, 0);
        data.PlayCount = GetInt(isOld, KEY_PLAY_COUNT, 0);
        for (int stage = 1; stage <= MaxStage; stage++)
        {
            data.StageOpenedFlag[stage] = Lib.IsFlagByInt(GetInt(isOld, KEY_STAGE_OPENED_FLAG + stage, 0));
            data.ClearFlag[stage] = Lib.IsFlagByInt(GetInt(isOld, KEY_CLEAR_FLAG + stage, 0));
            data.MaxStageWalkLength[stage] = GetInt(isOld, KEY_MAX_STAGE_WALK_LENGTH + stage, 0);
        }
        data.PlayerName = GetString(isOld, KEY_PLAYER_NAME, defaultPlayerName);
        data.PlayerLv = GetInt(isOld, KEY_PLAYER_LV, 1);
        data.PlayerExp = GetInt(isOld, KEY_PLAYER_EXP, 0);
        data.PlayerMaxHp = GetInt(isOld, KEY_PLAYER_MAXHP, defaultMaxHp);
        data.PlayerHp = GetInt(isOld, KEY_PLAYER_HP, data.PlayerMaxHp);
        data.PlayerAtk = GetInt(isOld, KEY_PLAYER_ATK, defaultAtk);
        data.PlayerDef = GetInt(isOld, KEY_PLAYER_DEF, defaultDef);
        data.PlayerMag = GetInt(isOld, KEY_PLAYER_MAG, defaultMag);
        data.PlayerAgi = GetInt(isOld, KEY_PLAYER_AGI, defaultAgi);
        data.PlayerGrowthType = (GrowthType)GetInt(isOld, KEY_GROWTH_TYPE, (int)GrowthType.Balance);
        data.GoldCount = GetInt(isOld, KEY_GOLD_COUNT, 0);
        data.CristalCount = GetInt(isOld, KEY_CRISTAL_COUNT, 0);
        data.IsDeletedAd = Lib.IsFlagByInt(GetInt(isOld, KEY_IS_DELETED_AD, 0));
        data.IsPoison = Lib.IsFlagByInt(GetInt(isOld, KEY_IS_POISON, 0));
        data.IsBleed = Lib.IsFlagByInt(GetInt(isOld, KEY_IS_BLEED, 0));
        data.CountBleed = GetInt(isOld, KEY_COUNT_BLEED, 0);
        data.IsParalysis = Lib.IsFlagByInt(GetInt(isOld, KEY_IS_PARALYSIS, 0));
        data.IsStone = Lib.IsFlagByInt(GetInt(isOld, KEY_IS_STONE, 0));
        data.CountStone = GetInt(isOld, KEY_COUNT_STONE, 0);
        data.IsCurse = Lib.IsFlagByInt(GetInt(isOld, KEY_IS_CURSE, 0));
        data.CountCurse = GetInt(isOld, KEY_COUNT_CURSE, 0);
        data.IsCursedInThisBattle = Lib.IsFlagByInt(GetInt(isOld, KEY_IS_CURSED_IN_THIS_BATTLE, 0));
        data.SkillAtkPercent = GetFloat(isOld, KEY_SKILL_ATK_PERCENT, 0);
        data.SkillMagicPercent = GetFloat(isOld, KEY_SKILL_MAGIC_PERCENT, 0);
        data.SkillAvoidPlus = GetInt(isOld, KEY_SKILL_AVOID_PLUS, 0);
        data.GuardDef = GetInt(isOld, KEY_GUARD_DEF, 0);
        data.GuardTurn = GetInt(isOld, KEY_GUARD_TURN, 0);

        // 旧データ対応: later loads read the new store
        if (isOld)
        {
            SaveData();
        }
    }

    static int GetInt(bool isOld, string key, int defaultValue)
    {
        return isOld ? UnityEngine.PlayerPrefs.GetInt(key, defaultValue) : PreviewLabs.PlayerPrefs.GetInt(key, defaultValue);
    }

    static float GetFloat(bool isOld, string key, float defaultValue)
    {
        return isOld ? UnityEngine.PlayerPrefs.GetFloat(key, defaultValue) : PreviewLabs.PlayerPrefs.GetFloat(key, defaultValue);
    }

    static string GetString(bool isOld, string key, string defaultValue)
    {
        return isOld ? UnityEngine.PlayerPrefs.GetString(key, defaultValue) : PreviewLabs.PlayerPrefs.GetString(key, defaultValue);
    }

    /// <summary>
    /// The tutorial keeps the real state aside and plays with its own: the same player at full HP,
    /// with no ailments and no battle buffs.
    /// </summary>
    public void Backup()
    {
        backup = data.Copy();
        RecoveryComplete();
        ResetBattleParameter();
    }

    public void Restore()
    {
        if (backup == null)
        {
            Load();
            return;
        }
        data = backup;
        backup = null;
    }
    #endregion
}
