/*
 * Makes an item slot clickable. Start adds an EventTrigger with a PointerClick entry at runtime
 * that calls OnClickImage. OnClickImage plays a button sound and passes the slot object and its
 * ItemId to the item window controller, or to the shop event when no controller is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemSelect : MonoBehaviour
{
    [SerializeField]
    private ItemWindowController itemWindowController;
    [SerializeField]
    private ShopEvent shopEvent;
    #region PROPERTY
    public int ItemId { get; set; }
    public int ItemIndex { get; set; }
    #endregion PROPERTY
    private SoundManager soundManager;

    void Start()
    {
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        entry.callback.AddListener((eventData) => { OnClickImage(); });
        trigger.triggers.Add(entry);
        soundManager = SoundManager.GetInstance();
    }

    void Update()
    {
    }

    public void OnClickImage()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // An ItemId of 0 marks an empty slot, because UpdateItemList gives 0 to every slot past
        // the end of the inventory. A click on such a slot only plays the sound.
        if (ItemId > 0)
        {
            if (itemWindowController != null)itemWindowController.OnClickItem(gameObject, ItemId);
            else shopEvent.OnClickItem(gameObject, ItemId);
        }
    }
}
