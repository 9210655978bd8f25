using UnityEngine;

/// <summary>
/// A monster: a row of the monster table (MonsterStatus), or the copy of a row that one battle
/// uses (BattleEvent). Turn counts the player's turns left before the monster acts.
/// </summary>
public class MonsterData
{
    public int Monsterid;
    public string MonsterName;
    public string Imagename;
    public int MonsterAtt;
    public int Turn;
    public int Monsterhp;
    public int Monstermaxhp;
    public int Monsteratk;
    public int Monsterdef;
    public int Monsteragi;
    public int Monstermag;
    public int Monsterate;
    public int Actrate01;
    public int Actrate02;
    public int Actrate03;
    public int Actrate04;
    public int Actrate05;
    public int Actrate06;
    public int Actrate07;
    public int Actrate08;
    public int Actrate09;
    public int Actrate10;
    public int Monstergold;
    public int Monsterexp;
    public int Monsterdrop;
    public int Droprate;
    public float DownDefPercent;            // share of defence removed (0.3 = -30%)
    public MonsterData orgMonsterData;      // the table row this battle copy was made from

    public MonsterData()
    {
    }

    /// <summary>
    /// Copies a table row for one battle; the row itself stays unchanged.
    /// </summary>
    public MonsterData(MonsterData org)
    {
        Monsterid = org.Monsterid;
        MonsterName = org.MonsterName;
        Imagename = org.Imagename;
        MonsterAtt = org.MonsterAtt;
        Turn = org.Turn;
        Monsterhp = org.Monsterhp;
        Monstermaxhp = org.Monsterhp;
        Monsteratk = org.Monsteratk;
        Monsterdef = org.Monsterdef;
        Monsteragi = org.Monsteragi;
        Monstermag = org.Monstermag;
        Monsterate = org.Monsterate;
        Actrate01 = org.Actrate01;
        Actrate02 = org.Actrate02;
        Actrate03 = org.Actrate03;
        Actrate04 = org.Actrate04;
        Actrate05 = org.Actrate05;
        Actrate06 = org.Actrate06;
        Actrate07 = org.Actrate07;
        Actrate08 = org.Actrate08;
        Actrate09 = org.Actrate09;
        Actrate10 = org.Actrate10;
        Monstergold = org.Monstergold;
        Monsterexp = org.Monsterexp;
        Monsterdrop = org.Monsterdrop;
        Droprate = org.Droprate;
        DownDefPercent = 0;
        orgMonsterData = org;
    }

    /// <summary>
    /// Counts down the turns left; true when the monster's turn has come.
    /// </summary>
    public bool MinusTurn(int turn)
    {
        Turn -= turn;
        return IsMonsterTurn();
    }

    public void AddTurn(int turn)
    {
        Turn += turn;
    }

    /// <summary>
    /// After the monster acted: back to the full interval of its table row.
    /// </summary>
    public void ResetTurn()
    {
        Turn = orgMonsterData.Turn;
    }

    public bool IsMonsterTurn()
    {
        return Turn <= 0;
    }

    public bool IsDead()
    {
        return Monsterhp <= 0;
    }

    public void AddDamage(int damage)
    {
        Monsterhp = Mathf.Max(0, Monsterhp - damage);
    }

    /// <summary>
    /// Heals up to the max HP and returns the HP actually healed.
    /// </summary>
    public int AddHp(int hp)
    {
        int before = Monsterhp;
        Monsterhp = Mathf.Max(before, Mathf.Min(Monstermaxhp, before + hp));
        return Monsterhp - before;
    }

    public void AddDownDefPercent(float percent)
    {
        DownDefPercent = Mathf.Min(1f, DownDefPercent + percent);
    }

    /// <summary>
    /// Per-turn change of battle effects: the defence-down of the Stab skill lasts the whole
    /// battle, so nothing changes here.
    /// </summary>
    public void UpdateSkillParamByTurn()
    {
    }
}
