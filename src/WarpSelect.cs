using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button for a single stage in the warp window. It passes itself to the controller so the
/// controller can read StageNumber and IsHalf.
/// </summary>
public class WarpSelect : MonoBehaviour
{
    [SerializeField] WarpWindowController warpWindowController;
    public int StageNumber { get; set; }

    public bool IsHalf { get; set; }

    public Text Text { get; set; }
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void OnClick()
    {
        warpWindowController.OnClickStageButton(this);
    }
}
