/*
 * Shows four tutorial panels one at a time, starting with the first. Each button handler plays the
 * button sound when a SoundManager was found, then switches the panel, returns to the title scene,
 * or destroys this object.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    [SerializeField] private SceneFadeManager sceneFadeManager;
    [SerializeField] private GameObject tutorial01;
    [SerializeField] private GameObject tutorial02;
    [SerializeField] private GameObject tutorial03;
    [SerializeField] private GameObject tutorial04;

    private SoundManager soundManager;
    // Start is called before the first frame update
    void Start()
    {
        //SEマネージャーの取得
        soundManager = SoundManager.GetInstance();
        SwitchPanel(tutorial01);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// SoundManager.GetInstance may have returned null in Start, so the sound is skipped in that
    /// case.
    /// </summary>
    private void PlaySE()
    {
        if (soundManager != null)
        {
            soundManager.PlaySE(SoundManager.SE.ButtonPush);
        }
    }
    /// <summary>
    /// Activates only the panel passed in and hides the other three; an object that is none of them
    /// hides all four.
    /// </summary>
    private void SwitchPanel(GameObject showObject)
    {
        tutorial01.SetActive(tutorial01 == showObject);
        tutorial02.SetActive(tutorial02 == showObject);
        tutorial03.SetActive(tutorial03 == showObject);
        tutorial04.SetActive(tutorial04 == showObject);
    }
    public void OnClickBackTitle()
    {
        PlaySE();
        sceneFadeManager.MoveScene(NormalEvent.SceneTitle);
    }
    public void OnClickNextTo1()
    {
        PlaySE();
        SwitchPanel(tutorial01);
    }
    public void OnClickNextTo2()
    {
        PlaySE();
        SwitchPanel(tutorial02);
    }
    public void OnClickNextTo3()
    {
        PlaySE();
        SwitchPanel(tutorial03);
    }
    public void OnClickNextTo4()
    {
        PlaySE();
        SwitchPanel(tutorial04);
    }
    /// <summary>
    /// Behaves exactly like OnClickBackTitle, sound included.
    /// </summary>
    public void OnClickNextToTitle()
    {
        OnClickBackTitle();
    }
    public void OnClickBackTo1()
    {
        PlaySE();
        SwitchPanel(tutorial01);
    }
    public void OnClickBackTo2()
    {
        PlaySE();
        SwitchPanel(tutorial02);
    }
    /// <summary>
    /// Destroys this GameObject instead of changing the scene.
    /// </summary>
    public void OnClickBack()
    {
        PlaySE();
        Destroy(gameObject);
    }
}
