/*
 * Holds one card's data on its GameObject. CopyCardData fills it from an Entity_CardData.Param
 * row, and EffectType exposes CardEffect as the Effect enum.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CardStatus : MonoBehaviour
{
    public enum Effect
    {
        /// <summary>
        /// EffectType casts CardEffect directly, so these numbers must match the CardEffect values
        /// in the card data.
        /// </summary>
        Dummy = 0,	// 未設定
        Slash = 1,	// スラッシュ
        Stab  = 2,	// スタブ
        Blow  = 3,	// ブロー
        Spell = 4,	// スペル
        Heal  = 5,	// ヒール
        Guard = 6	// ガード
    };

    public int CardID;
    public string CardImage;
    public int CardAnim;
    public int CardEffect;
    public float CardPower;
    public int EffectTurn;
    public string CardComment;
    public string CardName;
    public string CardDesc;
    public bool IsSkillDisable;

    public Effect EffectType { get { return (Effect)CardEffect; } }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// カードデータのコピー
    /// </summary>
    /// <param name="cardData"></param>
    public void CopyCardData(Entity_CardData.Param cardData)
    {
        // A null row zeroes the numeric fields and clears the comment, which makes EffectType
        // Dummy. CardName, CardDesc, CardImage and IsSkillDisable keep whatever they held before.
        if(cardData == null)
        {
            CardAnim = 0;
            CardID = 0;
            CardEffect = 0;
            CardPower = 0;
            EffectTurn = 0;
            CardComment = string.Empty;
            return;
        }

        // CardImage and IsSkillDisable are never touched by this copy.
        CardAnim = cardData.CardAnim;
        CardID = cardData.CardID;
        CardEffect = cardData.CardEffect;
        CardPower = cardData.CardPower;
        EffectTurn = cardData.EffectTurn;
        CardComment = cardData.CardComment;
        CardName = cardData.CardName;
        CardDesc = cardData.CardDesc;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
