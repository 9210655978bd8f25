/// <summary>
/// One row of the growth table: what a level-up adds. Id is the PlayerData.GrowthType value.
/// </summary>
public class GrowthTypeData
{
    public int Id;
    public string Name;
    public int Hp;
    public int Atk;
    public int Def;
    public int Mag;
    public int Agi;
}
