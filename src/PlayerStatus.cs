using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's totals (base stats from PlayerData, worn equipment, the battle's skill buffs and
/// stone) and the status texts: the always-shown line, the status window and the stage meter.
/// </summary>
public class PlayerStatus : MonoBehaviour
{
    public EquipLoad equipLoad;

    [SerializeField] StageDataStatus _StageDataStatus;
    [SerializeField] Button button;         // its StatusMainText is the status window's text
    [SerializeField] Text textStatus;       // 名前・Lv・HP・所持金・魔石・状態異常
    [SerializeField] Text textMeter;        // ステージ名と距離
    [SerializeField] Color colorStatusUp = Color.yellow;   // スキル・ガードで上がった値の色

    [Header("陷阱回避率：基础值（加上回避率）")]
    [SerializeField] int trapAvoidBase = 50;

    const int MeterPerStep = 10;    // 一歩の距離(m)

    PlayerData playerData;
    SoundManager soundManager;

    // 装備品の合計 (StatusCalc)
    int equipAtk;
    int equipDef;
    int equipMag;
    int equipAgi;

    [SerializeField] GameObject[] badStatusIcons;   // 状態異常アイコン (BadStatusHelpController.Type の順): 掛かっているものだけ表示

    /// <summary>
    /// Null when no "PlayerStatus" object is in the scene.
    /// </summary>
    public static PlayerStatus GetInstance()
    {
        GameObject obj = GameObject.Find("PlayerStatus");
        if (obj != null)
        {
            return obj.GetComponent<PlayerStatus>();
        }
        return null;
    }

    void Awake()
    {
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();
    }

    void Start()
    {
        ShowStatus(false);
    }

    #region 合計値
    /// <summary>
    /// (base + equipment) raised by the Slash skill's share.
    /// </summary>
    public int AtkTotal
    {
        get { return ApplyStone((playerData.PlayerAtk + equipAtk) * (1 + playerData.SkillAtkPercent)); }
    }

    /// <summary>
    /// base + equipment + the Guard card's defence.
    /// </summary>
    public int DefTotal
    {
        get { return ApplyStone(playerData.PlayerDef + equipDef + playerData.GuardDef); }
    }

    /// <summary>
    /// (base + equipment) raised by the Spell skill's share.
    /// </summary>
    public int MagTotal
    {
        get { return ApplyStone((playerData.PlayerMag + equipMag) * (1 + playerData.SkillMagicPercent)); }
    }

    /// <summary>
    /// Percent chance to avoid a monster's attack: base agility + equipment + the Guard skill.
    /// </summary>
    public int AvoidRate
    {
        get { return ApplyStone(playerData.PlayerAgi + equipAgi + playerData.SkillAvoidPlus); }
    }

    /// <summary>
    /// Percent chance to disarm a treasure trap or dodge a floor trap.
    /// </summary>
    public int TrapAvoidRate
    {
        get { return trapAvoidBase + AvoidRate; }
    }

    int ApplyStone(float value)
    {
        if (playerData.IsStone)
        {
            value *= playerData.StoneMinusPercent;
        }
        return (int)value;
    }

    /// <summary>
    /// Sums what the worn equipment adds (attack with the blacksmith's plus).
    /// </summary>
    public void StatusCalc()
    {
        equipAtk = 0;
        equipDef = 0;
        equipMag = 0;
        equipAgi = 0;
        foreach (EquipLoad.EquipType type in Enum.GetValues(typeof(EquipLoad.EquipType)))
        {
            EquipItemInfo item = equipLoad.GetEquipSlotItem(type);
            if (item == null)
            {
                continue;
            }
            equipAtk += item.Atk;
            equipDef += item.Def;
            equipMag += item.Mag;
            equipAgi += item.EquipData.EquipAgi;
        }
    }

    /// <summary>
    /// The equipment has changed: its share of the totals is summed again and the status texts
    /// show the new totals.
    /// </summary>
    public void ChangeParamByEquip()
    {
        ShowStatus(false);
    }
    #endregion

    #region 表示
    /// <summary>
    /// Writes the status texts. isOpen: a battle turn is open (BattleEvent passes true then); the
    /// totals that the battle's skills and guard raise are shown in colorStatusUp.
    /// </summary>
    public void ShowStatus(bool isOpen)
    {
        StatusCalc();

        string status = string.Format("{0}  Lv{1}\nHP {2}/{3}\n{4}G  魔石{5}",
            playerData.PlayerName, playerData.PlayerLv,
            playerData.PlayerHp, playerData.PlayerMaxHp,
            playerData.GoldCount, playerData.CristalCount);
        string badStatus = GetBadStatusString();
        if (badStatus.Length > 0)
        {
            status += "\n" + badStatus;
        }
        textStatus.text = status;
        bool[] isBadStatus = { false, playerData.IsBleed, playerData.IsPoison, playerData.IsParalysis, playerData.IsStone, playerData.IsCurse };
        for (int i = 0; i < badStatusIcons.Length; i++) badStatusIcons[i].SetActive(isBadStatus[i]);

        GrowthTypeData growthType = playerData.GetComponent<GrowthTypeStatus>().GetData(playerData.PlayerGrowthType);
        button.StatusMainText.text = string.Format(
            "攻击力 {0}\n防御力 {1}\n魔法力 {2}\n回避率 {3}\n经验值 {4}/{5}\n成长类型 {6}",
            GetTotalString(AtkTotal, isOpen && playerData.SkillAtkPercent > 0),
            GetTotalString(DefTotal, isOpen && playerData.GuardDef > 0),
            GetTotalString(MagTotal, isOpen && playerData.SkillMagicPercent > 0),
            GetTotalString(AvoidRate, isOpen && playerData.SkillAvoidPlus > 0),
            playerData.PlayerExp, playerData.NextExp,
            growthType.Name);
    }

    string GetTotalString(int value, bool isUp)
    {
        return isUp ? Lib.GetStringWithColorTag(value.ToString(), colorStatusUp) : value.ToString();
    }

    string GetBadStatusString()
    {
        string text = string.Empty;
        if (playerData.IsPoison) text += "猛毒 ";
        if (playerData.IsBleed) text += "出血 ";
        if (playerData.IsParalysis) text += "麻痹 ";
        if (playerData.IsStone) text += "石化 ";
        if (playerData.IsCurse) text += "死亡诅咒 ";
        return text.TrimEnd();
    }

    /// <summary>
    /// ステージ名と距離
    /// </summary>
    public void ShowMeter()
    {
        textMeter.text = string.Format("{0} {1}m",
            _StageDataStatus.GetStageName(playerData.StageNumber), playerData.MeterCount);
    }

    /// <summary>
    /// One step forward.
    /// </summary>
    public void CountUp()
    {
        playerData.CountUpMeter(MeterPerStep);
        ShowMeter();
    }
    #endregion

    /// <summary>
    /// The status window's growth-type button: the next type of the growth table (after the last
    /// comes the first again); the status text shows its name.
    /// </summary>
    public void OnClickGrowType()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        PlayerData.GrowthType[] types = (PlayerData.GrowthType[])Enum.GetValues(typeof(PlayerData.GrowthType));
        int index = Array.IndexOf(types, playerData.PlayerGrowthType);
        playerData.PlayerGrowthType = types[(index + 1) % types.Length];
        playerData.Save(false);

        ShowStatus(false);
    }
}
