using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Equipment cell that forwards clicks to the equip window, or to the shop when no equip window
/// is assigned.
/// </summary>
public class EquipSelect : MonoBehaviour
{
    public enum Type
    {
        EquipSlot,  // 装備中の欄
        ItemSlot,   // 持ち物の欄
    }

    [SerializeField]
    private EquipWindowController equipWindowController;
    [SerializeField]
    private ShopEvent shopEvent;
    #region PROPERTY
    public Type SlotType { get; set; }
    public EquipItemInfo ItemInfo { get; set; }
    public int ItemIndex { get; set; }
    #endregion PROPERTY
    private SoundManager soundManager;

    void Start()
    {
        // The click trigger is added at runtime, as ItemSelect does.
        EventTrigger trigger = gameObject.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        entry.callback.AddListener((eventData) => { OnClickImage(); });
        trigger.triggers.Add(entry);
        soundManager = SoundManager.GetInstance();
    }

    public void OnClickImage()
    {
        soundManager.PlaySE(SoundManager.SE.ButtonPush);
        // An empty cell holds no ItemInfo, so clicks on it only play the sound.
        if (ItemInfo != null)
        {
            if (equipWindowController != null) equipWindowController.OnClickItem(gameObject, ItemInfo);
            else shopEvent.OnClickEquip(gameObject, ItemInfo);
        }
    }
}
