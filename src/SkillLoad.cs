/*
 * Loads the skill table asset from Resources when the component wakes, sorts its first sheet by
 * Number, and answers lookups by effect type and number. GetSkillData reads the loaded table, so
 * it relies on Awake having loaded it.
 */
using UnityEngine;

public class SkillLoad : MonoBehaviour
{
    const string data_file = "Data/SkillData";
    Entity_SkillData skillData;

    /// <summary>
    /// エクセルデータ取得関数
    /// </summary>
    void GetExcelData()
    {
        //エクセルファイルを参照してデータを取得（全エンティティ）
        skillData = Resources.Load(data_file) as Entity_SkillData;
        //見つからない場合
        if (skillData == null)
        {
            Debug.Log("Excel Data Read Error!");
            return;
        }

        // Sorts Number from high to low, so Numbers 1, 3, 2 become 3, 2, 1.
        skillData.sheets[0].list.Sort((a, b) => b.Number - a.Number);
    }

    void Awake()
    {
        GetExcelData();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public Entity_SkillData.Param GetSkillData(CardStatus.Effect type,int num)
    {
        foreach (var l in skillData.sheets[0].list)
        {
            if (l.EffectType == (int)type && l.Number == num)
            {
                return l;
            }
        }
        // Returns null when no row matches both the effect type and the number.
        return null;
    }
}
