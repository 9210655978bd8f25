/// <summary>
/// One row of the item table, as ItemStatus copies it.
/// </summary>
public class ItemData
{
    public enum TargetType
    {
        Player,
        Enemy,
    }

    // ItemType values of the table, in this order (0 = Antidote)
    public enum EffectType
    {
        Antidote,
        Blinding,
        CompleteRecovery,
        CurseCancelation,
        Damage,
        Escape,
        Healing,
        LevelUp,
        RandomBox,
        RecoverStone,
        LevelUpCard,
    }

    public int ItemID;
    public string ItemName;
    public string ItemImage;
    public int ItemType;
    public int ItemRare;
    public int ItemTarget;
    public int ItemAtt;
    public int EffectVolume;
    public int ItemPrice;
    public string ItemComment1;
    public string ItemComment2;

    public TargetType Target
    {
        get { return (TargetType)ItemTarget; }
    }

    public EffectType Type
    {
        get { return (EffectType)ItemType; }
    }

    public int SellPrice
    {
        // Same rule as EquipData.SellPrice: a fifth of the price, truncated.
        get { return ItemPrice / 5; }
    }
}
