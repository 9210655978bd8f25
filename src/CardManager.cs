using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The battle's hand of five cards (the objects tagged card0 to card4). A card dragged onto the
/// monster is used, one dropped on a card of the same effect and level merges one level up.
/// </summary>
public class CardManager : MonoBehaviour
{
    public const int CardCount = 5;
    public const int MaxCardLevel = 5;
    const int SkillCardCount = 3;   // 同じ種類のカードがこの枚数以上でスキル発動可能

    const string data_file = "Data/CardData";
    const string imagePath = "Images/Card/";
    const string KEY_CARD_ID = "CardManager.CardID{0}";  // CardManager.CardID0 ～ CardManager.CardID4

    [SerializeField] Color colorCard = Color.white;        // カードの通常色
    [SerializeField] Color colorSkillCard = Color.yellow;  // スキルに使うカードの色

    Entity_CardData cardData;
    GameObject[] cards = new GameObject[CardCount];
    CardStatus[] cardStatus = new CardStatus[CardCount];
    int[] backupCardId;     // Backupで退避した手札（null: 退避なし）
    bool isEnableCard;      // ドラッグを受け付けるか
    bool isTutorial;        // チュートリアル中は配り直さず空きにする
    int dragIndex = -1;     // ドラッグ中のカード

    SkillLoad skillLoad;
    CardAction cardAction;
    BattleEvent battleEvent;
    PlayerData playerData;
    SoundManager soundManager;

    public static CardManager GetInstance()
    {
        GameObject obj = GameObject.Find("CardManager");
        if (obj != null)
        {
            return obj.GetComponent<CardManager>();
        }
        return null;
    }

    void Awake()
    {
        cardData = Resources.Load(data_file) as Entity_CardData;
        if (cardData == null)
        {
            Debug.Log("Excel Data Read Error!");
        }
        skillLoad = GetComponent<SkillLoad>();
        cardAction = GetComponent<CardAction>();
        battleEvent = BattleEvent.GetInstance();
        playerData = PlayerData.GetInstance();
        soundManager = SoundManager.GetInstance();

        for (int i = 0; i < CardCount; i++)
        {
            cards[i] = GameObject.FindGameObjectWithTag("card" + i);
            cardStatus[i] = cards[i].GetComponent<CardStatus>();
        }
        cardAction.Getcardposition();

        Load();
    }

    void Start()
    {
        // ドラッグはItemSelectのクリックと同じく実行時に追加する
        for (int i = 0; i < CardCount; i++)
        {
            int index = i;
            AddTrigger(cards[i], EventTriggerType.BeginDrag, (data) => OnBeginDrag(index));
            AddTrigger(cards[i], EventTriggerType.Drag, OnDrag);
            AddTrigger(cards[i], EventTriggerType.EndDrag, OnEndDrag);
            AddTrigger(cards[i], EventTriggerType.Drop, (data) => OnDropCard(data, index));
        }
        AddTrigger(battleEvent.Monster, EventTriggerType.Drop, OnDropMonster);
    }

    void AddTrigger(GameObject obj, EventTriggerType type, Action<BaseEventData> action)
    {
        EventTrigger trigger = obj.GetComponent<EventTrigger>();
        if (trigger == null)
        {
            trigger = obj.AddComponent<EventTrigger>();
        }
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = type;
        entry.callback.AddListener((data) => { action(data); });
        trigger.triggers.Add(entry);
    }

    #region 表示

    /// <summary>
    /// Shows or hides the card screen. Outside the tutorial the hand is kept full: empty slots
    /// are dealt from the worn equipment. In the tutorial the hand is what TutorialSetCard dealt
    /// and a used card leaves its slot empty.
    /// </summary>
    public void ShowCardScreen(bool tutorial, bool show)
    {
        isTutorial = tutorial;
        battleEvent._Button.CardScreen.SetActive(show);
        if (!tutorial)
        {
            for (int i = 0; i < CardCount; i++)
            {
                if (cardStatus[i].CardID == 0)
                {
                    DealCard(i);
                }
            }
        }
    }

    public void SetEnableCard(bool isEnable)
    {
        isEnableCard = isEnable;
    }

    /// <summary>
    /// Puts a card into a slot (0 = empty slot, hidden) and shows its picture, name and level.
    /// </summary>
    void SetCard(int index, int cardId)
    {
        Entity_CardData.Param param = GetCardData(cardId);
        CardStatus status = cardStatus[index];
        status.CopyCardData(param);
        status.IsSkillDisable = param == null;
        cards[index].SetActive(param != null);
        if (param == null)
        {
            return;
        }
        status.CardImage = param.CardImage;
        cards[index].GetComponent<Image>().sprite = Resources.Load<Sprite>(imagePath + param.CardImage);
        cards[index].GetComponent<Image>().color = colorCard;
        cards[index].transform.GetComponentInChildren<Text>(true).text =
            string.Format("{0}\nLv{1}", param.CardName, GetLevel(cardId));
    }

    Entity_CardData.Param GetCardData(int cardId)
    {
        if (cardId == 0)
        {
            return null;
        }
        foreach (var param in cardData.sheets[0].list)
        {
            if (param.CardID == cardId)
            {
                return param;
            }
        }
        return null;
    }

    static int GetLevel(int cardId)
    {
        return cardId / 10;
    }

    static int GetCardId(int level, int effect)
    {
        return level * 10 + effect;
    }

    #endregion

    #region 配る

    /// <summary>
    /// 装備からカードを全て配り直す
    /// </summary>
    public void ResetCardAll()
    {
        for (int i = 0; i < CardCount; i++)
        {
            SetCard(i, DrawCardId());
        }
    }

    /// <summary>
    /// Deals a slot again after its card was used or merged; in the tutorial it stays empty.
    /// </summary>
    void DealCard(int index)
    {
        SetCard(index, isTutorial ? 0 : DrawCardId());
    }

    /// <summary>
    /// A random one of the cards (card ids) the worn pieces name in EquipCard1..3; 0 when none.
    /// </summary>
    int DrawCardId()
    {
        var listCard = new System.Collections.Generic.List<int>();
        EquipLoad equipLoad = PlayerStatus.GetInstance().equipLoad;
        for (int i = 0; i < 6; i++)
        {
            EquipItemInfo item = equipLoad.GetEquipSlotItem((EquipLoad.EquipType)i);
            if (item == null) continue;
            if (item.EquipData.EquipCard1 > 0) listCard.Add(item.EquipData.EquipCard1);
            if (item.EquipData.EquipCard2 > 0) listCard.Add(item.EquipData.EquipCard2);
            if (item.EquipData.EquipCard3 > 0) listCard.Add(item.EquipData.EquipCard3);
        }
        if (listCard.Count == 0)
        {
            return 0;
        }
        return listCard[UnityEngine.Random.Range(0, listCard.Count)];
    }

    /// <summary>
    /// チュートリアルの固定の手札（0: 空き）
    /// </summary>
    public void TutorialSetCard(int card0, int card1, int card2, int card3, int card4)
    {
        // A tutorial resumed from a save did not pass OnNone's Backup: keep the loaded hand aside
        // here, so Restore and Save still see the player's own hand.
        if (backupCardId == null)
        {
            Backup();
        }
        isTutorial = true;
        SetCard(0, card0);
        SetCard(1, card1);
        SetCard(2, card2);
        SetCard(3, card3);
        SetCard(4, card4);
    }

    /// <summary>
    /// Raises every card by num levels up to MaxCardLevel; true when any card rose.
    /// </summary>
    public bool LevelUp(int num)
    {
        bool isLevelUp = false;
        for (int i = 0; i < CardCount; i++)
        {
            int cardId = cardStatus[i].CardID;
            if (cardId == 0) continue;
            int level = Mathf.Min(MaxCardLevel, GetLevel(cardId) + num);
            if (level != GetLevel(cardId))
            {
                SetCard(i, GetCardId(level, cardStatus[i].CardEffect));
                isLevelUp = true;
            }
        }
        return isLevelUp;
    }

    /// <summary>
    /// Lowers every card by num levels, down to level 1.
    /// </summary>
    public void LevelDown(int num)
    {
        for (int i = 0; i < CardCount; i++)
        {
            int cardId = cardStatus[i].CardID;
            if (cardId == 0) continue;
            int level = Mathf.Max(1, GetLevel(cardId) - num);
            SetCard(i, GetCardId(level, cardStatus[i].CardEffect));
        }
    }

    public void Backup()
    {
        backupCardId = GetHand();
    }

    public void Restore()
    {
        isTutorial = false;
        if (backupCardId == null) return;
        SetHand(backupCardId);
        backupCardId = null;
    }

    int[] GetHand()
    {
        int[] hand = new int[CardCount];
        for (int i = 0; i < CardCount; i++)
        {
            hand[i] = cardStatus[i].CardID;
        }
        return hand;
    }

    void SetHand(int[] hand)
    {
        for (int i = 0; i < CardCount; i++)
        {
            SetCard(i, hand[i]);
        }
    }

    #endregion

    #region スキル

    /// <summary>
    /// An empty slot counts toward no skill; every card in the hand does.
    /// </summary>
    public void ResetSkillDisableFlag()
    {
        for (int i = 0; i < CardCount; i++)
        {
            cardStatus[i].IsSkillDisable = cardStatus[i].CardID == 0;
        }
    }

    /// <summary>
    /// The skill the hand allows: three or more cards of one effect give that effect's skill for
    /// their number; null when none.
    /// </summary>
    public Entity_SkillData.Param GetSkillData()
    {
        for (int effect = (int)CardStatus.Effect.Slash; effect <= (int)CardStatus.Effect.Guard; effect++)
        {
            int count = CountSkillCard((CardStatus.Effect)effect);
            if (count >= SkillCardCount)
            {
                Entity_SkillData.Param skillData = skillLoad.GetSkillData((CardStatus.Effect)effect, count);
                if (skillData != null)
                {
                    return skillData;
                }
            }
        }
        return null;
    }

    int CountSkillCard(CardStatus.Effect effect)
    {
        int count = 0;
        for (int i = 0; i < CardCount; i++)
        {
            if (IsSkillCard(i, effect)) count++;
        }
        return count;
    }

    bool IsSkillCard(int index, CardStatus.Effect effect)
    {
        return !cardStatus[index].IsSkillDisable && cardStatus[index].EffectType == effect;
    }

    public string GetSkillDescription(Entity_SkillData.Param skillData)
    {
        CardStatus.Effect effect = (CardStatus.Effect)skillData.EffectType;
        int percent = (int)(skillData.EffectVolume * 100 + 0.5f);
        string effectText = string.Empty;
        switch (effect)
        {
            case CardStatus.Effect.Slash:
                effectText = string.Format("本场战斗中攻击力提升{0}%", percent);
                break;
            case CardStatus.Effect.Stab:
                effectText = string.Format("本场战斗中敌人的防御力降低{0}%", percent);
                break;
            case CardStatus.Effect.Blow:
                effectText = string.Format("敌人的剩余回合数增加{0}", (int)skillData.EffectVolume);
                break;
            case CardStatus.Effect.Spell:
                effectText = string.Format("本场战斗中魔力提升{0}%", percent);
                break;
            case CardStatus.Effect.Heal:
                effectText = string.Format("恢复最大HP的{0}%", percent);
                break;
            case CardStatus.Effect.Guard:
                effectText = string.Format("本场战斗中回避提升{0}", (int)skillData.EffectVolume);
                break;
        }
        return string.Format("{0}\n消耗{1}张{2}卡牌，{3}。", skillData.Name, skillData.Number, GetEffectName(effect), effectText);
    }

    static string GetEffectName(CardStatus.Effect effect)
    {
        switch (effect)
        {
            case CardStatus.Effect.Slash: return "斩击";
            case CardStatus.Effect.Stab: return "刺突";
            case CardStatus.Effect.Blow: return "打击";
            case CardStatus.Effect.Spell: return "魔法";
            case CardStatus.Effect.Heal: return "恢复";
            case CardStatus.Effect.Guard: return "防御";
        }
        return string.Empty;
    }

    /// <summary>
    /// Lights the skill's cards and shows the skill mark (Button.SkillButton) with its name.
    /// </summary>
    public void ShowSkill(CardStatus.Effect effect)
    {
        for (int i = 0; i < CardCount; i++)
        {
            cards[i].GetComponent<Image>().color = IsSkillCard(i, effect) ? colorSkillCard : colorCard;
        }
        battleEvent._Button.SkillButton.SetActive(true);
        Entity_SkillData.Param skillData = GetSkillData();
        if (skillData != null)
        {
            battleEvent._Button.SkillButtonText.text = skillData.Name;
        }
    }

    public void HideSkill()
    {
        for (int i = 0; i < CardCount; i++)
        {
            cards[i].GetComponent<Image>().color = colorCard;
        }
        battleEvent._Button.SkillButton.SetActive(false);
    }

    /// <summary>
    /// The skill's cards are spent and dealt again; the turn passes once that is shown.
    /// BattleEvent.OnCkickUseSkill applies the skill's effect itself.
    /// </summary>
    public void UseSkill(CardStatus.Effect effect)
    {
        SetEnableCard(false);
        StartCoroutine(UseSkillStart(effect));
    }

    IEnumerator UseSkillStart(CardStatus.Effect effect)
    {
        yield return new WaitForSeconds(battleEvent.intervalPlayerAttackPre);
        for (int i = 0; i < CardCount; i++)
        {
            if (IsSkillCard(i, effect))
            {
                DealCard(i);
            }
        }
        HideSkill();
        yield return new WaitForSeconds(battleEvent.intervalPlayerAttackAfter);
        battleEvent.AddTurn(1);
    }

    #endregion

    #region ドラッグ

    int GetCardIndex(GameObject obj)
    {
        for (int i = 0; i < CardCount; i++)
        {
            if (cards[i] == obj) return i;
        }
        return -1;
    }

    void OnBeginDrag(int index)
    {
        dragIndex = isEnableCard ? index : -1;
    }

    void OnDrag(BaseEventData data)
    {
        if (!isEnableCard || dragIndex < 0) return;
        Vector2 pos = ((PointerEventData)data).position;
        Transform card = cards[dragIndex].transform;
        card.position = new Vector3(pos.x, pos.y, card.position.z);
    }

    void OnEndDrag(BaseEventData data)
    {
        dragIndex = -1;
        cardAction.ResetCardPos();
    }

    /// <summary>
    /// A card dropped on the monster is used. In the tutorial's merge step attacks are blocked.
    /// </summary>
    void OnDropMonster(BaseEventData data)
    {
        if (!isEnableCard) return;
        int index = GetCardIndex(((PointerEventData)data).pointerDrag);
        if (index < 0 || cardStatus[index].CardID == 0) return;
        if (TutorialController.GetInstance().IsDisableAttack())
        {
            soundManager.PlaySE(SoundManager.SE.AttackMiss);
            return;
        }
        SetEnableCard(false);
        StartCoroutine(UseCard(index));
    }

    /// <summary>
    /// A card dropped on another of the same effect and level merges into it one level up; the
    /// dragged card's slot is dealt again and no turn passes.
    /// </summary>
    void OnDropCard(BaseEventData data, int targetIndex)
    {
        if (!isEnableCard) return;
        int index = GetCardIndex(((PointerEventData)data).pointerDrag);
        if (index < 0 || index == targetIndex) return;
        int cardId = cardStatus[index].CardID;
        if (cardId == 0 || cardStatus[targetIndex].CardID == 0) return;
        if (cardId != cardStatus[targetIndex].CardID || GetLevel(cardId) >= MaxCardLevel)
        {
            soundManager.PlaySE(SoundManager.SE.AttackMiss);
            return;
        }

        SetCard(targetIndex, cardId + 10);
        DealCard(index);
        soundManager.PlaySE(SoundManager.SE.CardMatch);
        battleEvent.SetMessage(string.Format("卡牌合成了！{0}的等级变为{1}了！",
            cardStatus[targetIndex].CardName, GetLevel(cardStatus[targetIndex].CardID)));

        // チュートリアルの合成ステップは合成で次へ進む
        TutorialController tutorial = TutorialController.GetInstance();
        if (tutorial.IsDisableAttack())
        {
            SetEnableCard(false);
            tutorial.PlayNext();
        }
        else
        {
            battleEvent.SkillCheck();
        }
    }

    #endregion

    #region カード使用

    IEnumerator UseCard(int index)
    {
        CardStatus card = cardStatus[index];
        CardStatus.Effect effect = card.EffectType;
        MonsterData monster = battleEvent._MonsterData;
        PlayerStatus playerStatus = PlayerStatus.GetInstance();
        string playerName = playerData.PlayerName;

        battleEvent._NormalEvent.DisableInput();
        battleEvent.SetMessage(string.Format("{0}使用了{1}！", playerName, card.CardName));
        yield return new WaitForSeconds(battleEvent.intervalPlayerAttackPre);

        float wait = 0;
        switch (effect)
        {
            case CardStatus.Effect.Heal:
                // Heal: the magic total times CardPower, as a monster heals by its magic
                int heal = Mathf.Max(1, (int)(playerStatus.MagTotal * card.CardPower));
                heal = playerData.RecoveryHpByItem(heal);
                soundManager.PlaySE(SoundManager.SE.HpRecoverry);
                battleEvent.SetMessage(string.Format("{0}的HP恢复了{1}！", playerName, heal));
                playerStatus.ShowStatus(false);
                wait = battleEvent.StartPlayerHealAnimation();
                break;
            case CardStatus.Effect.Guard:
                // Guard: CardPower times the defence without a guard already on; the count-down in
                // BattleEvent.AddTurn runs on this very turn, hence EffectTurn + 1.
                int guard = Mathf.Max(1, (int)((playerStatus.DefTotal - playerData.GuardDef) * card.CardPower));
                playerData.GuardDef = guard;
                playerData.GuardTurn = card.EffectTurn + 1;
                soundManager.PlaySE(SoundManager.SE.Avoid);
                battleEvent.SetMessage(string.Format("{0}的防御力在{1}回合内提升了{2}！", playerName, card.EffectTurn, guard));
                playerStatus.ShowStatus(false);
                wait = battleEvent.StartPlayerGuardAnimation();
                break;
            default:
                soundManager.PlaySE(effect == CardStatus.Effect.Spell ? SoundManager.SE.Magic_Flame : SoundManager.SE.Stab);
                yield return new WaitForSeconds(battleEvent.ShowAttackAnimation(effect));
                int damage = GetDamage(card, monster, playerStatus);
                monster.AddDamage(damage);
                battleEvent.UpdateMonsterHpGauge();
                battleEvent.SetMessage(string.Format("给{0}造成了{1}伤害！", monster.MonsterName, damage));
                break;
        }
        yield return new WaitForSeconds(wait);

        DealCard(index);
        yield return new WaitForSeconds(battleEvent.intervalPlayerAttackAfter);
        battleEvent.AddTurn(1);
    }

    /// <summary>
    /// Damage of Slash, Stab, Blow (attack total) and Spell (magic total) cards.
    /// </summary>
    int GetDamage(CardStatus card, MonsterData monster, PlayerStatus playerStatus)
    {
        int power = card.EffectType == CardStatus.Effect.Spell ? playerStatus.MagTotal : playerStatus.AtkTotal;

        // Attribute rule: against a monster with an attribute (MonsterAtt != 0), a worn weapon whose
        // EquipData.AttackAttribute equals MonsterAtt makes the multiplier AttackWeaponPlusRate
        // instead of 1, and each other worn piece that matches adds AttackOtherPlusRate to it.
        float rate = 1;
        float otherRate = 0;
        if (monster.MonsterAtt != 0)
        {
            EquipLoad equipLoad = playerStatus.equipLoad;
            for (int i = 0; i < 6; i++)
            {
                EquipItemInfo item = equipLoad.GetEquipSlotItem((EquipLoad.EquipType)i);
                if (item == null || (int)item.EquipData.AttackAttribute != monster.MonsterAtt) continue;
                if (i == (int)EquipLoad.EquipType.Weapon)
                {
                    rate = battleEvent.AttackWeaponPlusRate;
                }
                else
                {
                    otherRate += battleEvent.AttackOtherPlusRate;
                }
            }
        }

        // The monster's defence, less DownDefPercent, counts half, as the player's does against a
        // normal attack.
        int def = (int)(monster.Monsterdef * (1f - monster.DownDefPercent)) / 2;
        return Mathf.Max(1, (int)(power * card.CardPower * (rate + otherRate)) - def);
    }

    #endregion

    #region 保存

    /// <summary>
    /// Writes the hand; during the tutorial the player's own hand kept by Backup.
    /// </summary>
    public void Save()
    {
        int[] hand = backupCardId != null ? backupCardId : GetHand();
        for (int i = 0; i < CardCount; i++)
        {
            PreviewLabs.PlayerPrefs.SetInt(string.Format(KEY_CARD_ID, i), hand[i]);
        }
    }

    /// <summary>
    /// Without a saved hand the slots stay empty; the first ShowCardScreen outside the tutorial
    /// deals them from the equipment.
    /// </summary>
    void Load()
    {
        int[] hand = new int[CardCount];
        // 旧データ対応
        if (!PreviewLabs.PlayerPrefs.HasKey(string.Format(KEY_CARD_ID, 0)))
        {
            for (int i = 0; i < CardCount; i++)
            {
                hand[i] = UnityEngine.PlayerPrefs.GetInt(string.Format(KEY_CARD_ID, i), 0);
            }
            SetHand(hand);
            Save();
            return;
        }
        for (int i = 0; i < CardCount; i++)
        {
            hand[i] = PreviewLabs.PlayerPrefs.GetInt(string.Format(KEY_CARD_ID, i), 0);
        }
        SetHand(hand);
    }

    #endregion
}
