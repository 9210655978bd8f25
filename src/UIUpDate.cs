using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle's enemy display: the turns left before the monster acts and its life gauge. Lives
/// on the "UIUpDate" object.
/// </summary>
public class UIUpDate : MonoBehaviour
{
    [SerializeField] Text textEnemyTurn;    // 敵の残りターン数
    [SerializeField] Image imageEnemyLife;  // 敵のライフゲージ

    /// <summary>
    /// Null when no "UIUpDate" object is in the scene.
    /// </summary>
    public static UIUpDate GetInstance()
    {
        GameObject obj = GameObject.Find("UIUpDate");
        if (obj != null)
        {
            return obj.GetComponent<UIUpDate>();
        }
        return null;
    }

    public void EnemyTurn(int turn)
    {
        textEnemyTurn.text = string.Format("剩余回合 {0}", turn);
    }

    /// <summary>
    /// rate: the share of life left (1 = full).
    /// </summary>
    public void EnemyLife(float rate)
    {
        imageEnemyLife.fillAmount = rate;
    }
}
