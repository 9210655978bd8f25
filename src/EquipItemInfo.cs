using UnityEngine;

/// <summary>
/// One piece of equipment the player has: its table row and the attack the blacksmith added.
/// The plus is attack points: "短剑+3" has EquipAtk + 3.
/// </summary>
public class EquipItemInfo
{
    private const int MaxPowerUpRate = 2;

    private int plus;

    public EquipItemInfo(EquipData equipData, int plus)
    {
        this.EquipData = equipData;
        this.plus = plus;
    }

    public EquipData EquipData { get; private set; }

    public int Id
    {
        get { return EquipData.EquipID; }
    }

    public string Name
    {
        get { return plus > 0 ? EquipData.EquipName + PlusNumber : EquipData.EquipName; }
    }

    public int Atk
    {
        get { return EquipData.EquipAtk + plus; }
    }

    public int Def
    {
        get { return EquipData.EquipDef; }
    }

    public int Mag
    {
        get { return EquipData.EquipMag; }
    }

    public int PlusAtk
    {
        get { return plus; }
    }

    public string PlusNumber
    {
        get { return "+" + plus; }
    }

    public bool IsCanPowerUp()
    {
        return EquipData.IsWeapon() && plus < EquipData.EquipAtk * MaxPowerUpRate;
    }

    public void PowerUp()
    {
        // 攻撃力の半分（切り上げ、最低1）
        int step = Mathf.Max(1, (EquipData.EquipAtk + 1) / 2);
        plus = Mathf.Clamp(plus + step, 0, EquipData.EquipAtk * MaxPowerUpRate);
    }
}
