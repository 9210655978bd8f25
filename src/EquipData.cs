/*
 * Holds one equipment record as plain public fields and derives typed views from its raw integer
 * codes: the equip kind, the element attribute, the special resistance and a sell price. The enums
 * name those codes. The Is* helpers group kinds (weapon, armor, wand) and resistances, so callers
 * need not compare codes themselves. GetEquipType is the one check on the kind code, and each
 * kind-grouping helper goes through it.
 */
using UnityEngine;

public class EquipData
{
    /// <summary>
    /// Kind codes start at 1, so valid stored values run from 1 (Dagger) to 13 (Wand); Max is 14
    /// and only marks the upper bound.
    /// </summary>
    public enum Type
    {
        Dagger = 1,
        Sword,
        Spear,
        Axe,
        TwoHandedSword,
        TwoHandedAxe,
        Shield,
        Helm,
        Armor,
        AccessoryA,
        AccessoryB,
        TwoHandedNuckle,
        Wand,
        Max,
    }

    public enum AttributeType
    {
        None = 0,
        Water = 1,
        Fire,
        Dragon,
        Light,
    }

    public enum SpecialFumcType
    {
        None = 0,
        ResistPoison,
        ResistParalysis,
        ResistBleed,
        ResistStone,
        ResistCurse,
        /// <summary>
        /// ResistAll counts as every single resistance: each IsResist* check below accepts its own
        /// code or this one.
        /// </summary>
        ResistAll,
    }

    public int EquipID;
    public string EquipImage;
    public string EquipName;
    public int EquipRare;
    public int EquipType;
    public int EquipAtt;
    public int EquipCard1;
    public int EquipCard2;
    public int EquipCard3;
    public int EquipAtk;
    public int EquipDef;
    public int EquipMag;
    public int EquipAgi;
    public int SpecialFunc;
    public int EquipPrice;
    public string EquipComment1;
    public string EquipComment2;

    public EquipData.Type GetEquipType()
    {
        // Out-of-range codes (0, negatives, 14 and above) are only logged. The cast below still
        // returns them, and the grouping helpers then report false for every group.
        if (EquipType <= 0 || EquipType >= (int)EquipData.Type.Max)
        {
            Debug.LogErrorFormat("{0} 's EquipType is invalidate!", EquipName);
        }

        return (EquipData.Type)EquipType;
    }

    public int SellPrice
    {
        // Integer division truncates: a price of 100 sells for 20, and 99 sells for 19.
        get { return EquipPrice / 5; }
    }

    /// <summary>
    /// Wand is not counted as a weapon here; IsWand reports it separately, and the two accessory
    /// kinds belong to no group.
    /// </summary>
    public bool IsWeapon()
    {
        bool isResult = false;
        switch (GetEquipType())
        {
            case EquipData.Type.Dagger:
            case EquipData.Type.Sword:
            case EquipData.Type.Spear:
            case EquipData.Type.Axe:
            case EquipData.Type.TwoHandedSword:
            case EquipData.Type.TwoHandedAxe:
            case EquipData.Type.TwoHandedNuckle:isResult = true; break;
        }

        return isResult;
    }

    public bool IsArmor()
    {
        bool isResult = false;
        switch (GetEquipType())
        {
            case EquipData.Type.Shield:
            case EquipData.Type.Armor:
            case EquipData.Type.Helm:isResult = true; break;
        }

        return isResult;
    }

    public bool IsWand()
    {
        bool isResult = false;
        switch (GetEquipType())
        {
            case EquipData.Type.Wand:isResult = true; break;
        }
        return isResult;
    }

    public EquipData.SpecialFumcType SpecialEffect
    {
        get { return (EquipData.SpecialFumcType) SpecialFunc; }
    }

    public bool IsResistPoison()
    {
        return SpecialEffect == EquipData.SpecialFumcType.ResistPoison || SpecialEffect == EquipData.SpecialFumcType.ResistAll;
    }

    public bool IsResistParalysis()
    {
        return SpecialEffect == EquipData.SpecialFumcType.ResistParalysis || SpecialEffect == EquipData.SpecialFumcType.ResistAll;
    }

    public bool IsResistBleed()
    {
        return SpecialEffect == EquipData.SpecialFumcType.ResistBleed || SpecialEffect == EquipData.SpecialFumcType.ResistAll;
    }

    public bool IsResistStone()
    {
        return SpecialEffect == EquipData.SpecialFumcType.ResistStone || SpecialEffect == EquipData.SpecialFumcType.ResistAll;
    }

    public bool IsResistCurse()
    {
        return SpecialEffect == EquipData.SpecialFumcType.ResistCurse || SpecialEffect == EquipData.SpecialFumcType.ResistAll;
    }

    public EquipData.AttributeType Attribute
    {
        get { return (EquipData.AttributeType) EquipAtt; }
    }

    public EquipData.AttributeType AttackAttribute
    {
        get
        {
            EquipData.AttributeType result = EquipData.AttributeType.None;
            // Water and Fire swap with each other, Dragon and Light map to themselves, and any
            // other code, None included, yields None; an equip stored with EquipAtt 1 (Water)
            // attacks as Fire.
            switch (Attribute)
            {
                case EquipData.AttributeType.Water :
                    result = EquipData.AttributeType.Fire;
                    break;
                case EquipData.AttributeType.Fire :
                    result = EquipData.AttributeType.Water;
                    break;
                case EquipData.AttributeType.Dragon :
                    result = EquipData.AttributeType.Dragon;
                    break;
                case EquipData.AttributeType.Light:
                    result = EquipData.AttributeType.Light;
                    break;
            }

            return result;

        }
    }
}
