/*
 * Shows a help window that describes one of six abnormal statuses. A UI button passes an integer
 * status code to ShowHelp, which uses GetMessage to build the description from the player's
 * current counters and percentages in PlayerData. ShowHelp writes that text into the description
 * field and activates the base panel, and HideHelp deactivates the panel again. Both handlers play
 * the button sound through the SoundManager cached in Start, so neither can run before Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BadStatusHelpController : MonoBehaviour {

    /// <summary>
    /// 異常状態の種類
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// ShowHelp receives the integers 0 to 5 from buttons and casts them back to this enum, so
        /// reordering or inserting members changes which description a button shows.
        /// </summary>
        Confuse = 0,    // 混乱
        Bleed,          // 出血
        Poison,         // 毒
        Paralysis,      // 麻痺
        Stone,          // 石化
        Curse,          // 死の呪い
    }

    [SerializeField]
    GameObject  badStatusBasePanel;     // ウィンドウの親
    [SerializeField]
    GameObject  badStatusWindow;        // 異常状態ウィンドウの本体
    [SerializeField]
    UnityEngine.UI.Text textDescription;   // 説明文のテキスト
    [SerializeField]
    GameObject iconConfuse;             // アイコン・混乱
    [SerializeField]
    GameObject iconBleed;               // アイコン・出血
    [SerializeField]
    GameObject iconPoison;              // アイコン・毒
    [SerializeField]
    GameObject iconParalysis;           // アイコン・麻痺
    [SerializeField]
    GameObject iconStone;               // アイコン・石化
    [SerializeField]
    GameObject iconCurse;               // アイコン・死の呪い１

    SoundManager    soundManager;
    /// <summary>
    /// Both singletons are fetched once in Start. GetMessage reads the live status values from
    /// playerData on each call, so the text reflects the moment the window is opened.
    /// </summary>
    PlayerData      playerData;

    // Use this for initialization
    void Start () {
        soundManager = SoundManager.GetInstance();
        playerData = PlayerData.GetInstance();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// 説明ウィンドウの出現
    /// </summary>
    public void ShowHelp( int type )
    {
        // ボタン効果音
        soundManager.PlaySE(SoundManager.SE.ButtonPush);

        // An integer outside 0 to 5 casts to an unnamed enum value. GetMessage then returns an
        // empty string and GetIconObject returns null.
        string message = GetMessage((Type)type);                // 表示文字列の取得
        GameObject icon = GetIconObject((Type)type);            // アイコン情報の取得

        // テキストの反映
        textDescription.text = message;

        // ウィンドウ全体をアクティブにする
        badStatusBasePanel.SetActive(true);
    }

    // ウィンドウ消す
    public void HideHelp()
    {
        // ボタン効果音
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        badStatusBasePanel.SetActive(false);
    }

    /// <summary>
    /// アイコンオブジェクトを返す
    /// </summary>
    /// <param name="type">異常状態の種類</param>
    GameObject GetIconObject( Type type )
    {
        GameObject icon = null;

        switch ( type )
        {
            case Type.Confuse:      icon = iconConfuse;    break;
            case Type.Bleed:        icon = iconBleed;      break;
            case Type.Poison:       icon = iconPoison;     break;
            case Type.Paralysis:    icon = iconParalysis;  break;
            case Type.Stone:        icon = iconStone;      break;
            case Type.Curse:        icon = iconCurse;      break;
        }

        return icon;
    }

    /// <summary>
    /// 異常状態に対応するメッセージを作る
    /// </summary>
    string GetMessage(Type type )
    {
        // The message starts empty, so Confuse, which has no text, and any out-of-range value both
        // return an empty string and leave the description blank.
        string message = string.Empty;

        switch ( type )
        {
            case Type.Confuse:
                break;
            case Type.Bleed:
                // PlayerData holds percentages as fractions. A BleedDamagePercent of 0.125 becomes
                // (int)12.5 = 12, because the cast truncates rather than rounds. CountBleed fills
                // the remaining-turn slot and MaxTurnBleed the total.
                message += string.Format("出血状态　还有{0}回合\n\n每回合后受到现有Hp{1}％的伤害。{2}回合后停止。", playerData.CountBleed, (int)(playerData.BleedDamagePercent * 100), playerData.MaxTurnBleed );
                break;
            case Type.Poison:
                message += string.Format("猛毒状態\n\n每回合后受到MaxHp{0}％的伤害。战斗结束后也将持续。", (int)(playerData.PoisonDamagePercent * 100) );
                break;
            case Type.Paralysis:
                message += string.Format("麻痹状态\n\n有{0}％的几率行动遭到强制取消。战斗结束后自动解除状态。", (int)(playerData.ParalysisPercent * 100) );
                break;
            case Type.Stone:
                // Unlike the other values, StoneMinusPercent is inserted unscaled as a multiplier,
                // so 0.5 prints as 0.5 times.
                message += string.Format("石化状态　还有{0}回合死亡\n\n攻击、防御、回避、魔法的全部效果获得{1}倍补正。{2}回合后游戏结束。", playerData.CountStone, playerData.StoneMinusPercent, playerData.MaxTurnStone );
                break;
            case Type.Curse:
                message += string.Format("死亡诅咒状态　还有{0}回合死亡\n\n{1}回合后游戏结束。打倒该敌人可解除状态。", playerData.CountCurse, playerData.MaxTurnCurse );
                break;
            default:
                break;
        }

        return message;
    }


}
