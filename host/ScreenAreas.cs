using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parts of the screen, standing in for the layout that decides where a touch lands.
/// </summary>
[Flags]
public enum ScreenArea
{
    None = 0,
    Top = 1,            // status line and ailment icons
    Message = 2,        // the message window
    Cards = 4,          // the middle: the hand of cards, where the windows open
    Left = 8,           // command bar, left: forward, skill, the windows' use/equip buttons
    Right = 16,         // command bar, right: warp, escape, ignore
    ItemButton = 32,    // lower left corner
    StatusButton = 64,
    Option = 128,       // the menu button
    Other = 256,        // anything else (the monster, window contents not placed above)
    Bar = Left | Right | ItemButton | StatusButton,
    Middle = Cards | Left | Right,
    Game = Top | Message | Cards | Bar | Other,
    All = Game | Option,
}

/// <summary>
/// The one rule for input: a button, cell, card or field takes a touch only if it is active in
/// the hierarchy and no active raycast-blocking panel covering its area is drawn above it.
/// </summary>
public static class ScreenAreas
{
    /// <summary>Where things sit: the nearest of these names above an object (itself included).</summary>
    static readonly Dictionary<string, ScreenArea> Places = new Dictionary<string, ScreenArea>
    {
        ["StatusBar"] = ScreenArea.Top,
        ["MessageWindow"] = ScreenArea.Message,
        ["CardScreen"] = ScreenArea.Cards,
        ["ItemButton"] = ScreenArea.ItemButton,
        ["StatusButton"] = ScreenArea.StatusButton,
        ["NormalButton_L"] = ScreenArea.Left,
        ["BattleButton_L"] = ScreenArea.Left,
        ["TresureButton_L"] = ScreenArea.Left,
        ["TrapButton_L"] = ScreenArea.Left,
        ["ItemGetButton"] = ScreenArea.Left,
        ["RandomButton_L"] = ScreenArea.Left,
        ["ShopButton_L"] = ScreenArea.Left,
        ["NormalButton_R"] = ScreenArea.Right,
        ["BattleButton_R"] = ScreenArea.Right,
        ["TresureButton_R"] = ScreenArea.Right,
        ["TrapButton_R"] = ScreenArea.Right,
        ["TresureCancelButton"] = ScreenArea.Right,
        ["RandomButton_R"] = ScreenArea.Right,
        ["ShopButton_R"] = ScreenArea.Right,
        // the battle message's next button spans the bar
        ["ButtonNextMessage"] = ScreenArea.Left | ScreenArea.Right,
        // windows open in the middle; their action buttons lie over the command bar (the
        // tutorial lifts CardLock and AdvanceLock to let the herb be used, the club be equipped
        // and the skill be used)
        ["SkillMessageWindow"] = ScreenArea.Message,
        ["SkillUseButton"] = ScreenArea.Left,
        ["SkillCancelButton"] = ScreenArea.Right,
        ["ItemWindow"] = ScreenArea.Cards,
        ["ItemUseButton"] = ScreenArea.Left,
        ["ItemDisposeButton"] = ScreenArea.Left,
        ["ItemConfirmButton_L"] = ScreenArea.Left,
        ["ItemConfirmButton_R"] = ScreenArea.Right,
        ["EquipWindow"] = ScreenArea.Cards,
        ["EquipButton"] = ScreenArea.Left,
        ["EquipDisposeButton"] = ScreenArea.Left,
        ["EquipConfirmButton_L"] = ScreenArea.Left,
        ["EquipConfirmButton_R"] = ScreenArea.Right,
        ["StatusWindow"] = ScreenArea.Cards,
        ["GrowTypeButton"] = ScreenArea.Left,
        ["ShopWindow"] = ScreenArea.Cards,
        ["WarpWindow"] = ScreenArea.Cards,
        ["WarpCloseButton"] = ScreenArea.Right,
        ["ClearWindow"] = ScreenArea.Cards,
        ["StoneAddWindow"] = ScreenArea.Cards,
        ["BadStatusBasePanel"] = ScreenArea.Cards,
        ["GameOverWindow"] = ScreenArea.Cards,
        ["BuyStone"] = ScreenArea.Cards,
        ["OptionButton"] = ScreenArea.Option,
    };

    /// <summary>The raycast-blocking panels and what each covers while active.</summary>
    static readonly Dictionary<string, ScreenArea> Blockers = new Dictionary<string, ScreenArea>
    {
        // the game's own input locks
        ["ToutchCancelPanel"] = ScreenArea.Game,    // everything of the game screen below it; the next button lies above
        ["ButtonScreen"] = ScreenArea.Bar,
        ["OptionButtonScreen"] = ScreenArea.Option,
        // the tutorial's locks, one per part of the screen
        ["CardLock"] = ScreenArea.Cards,
        ["ItemLock"] = ScreenArea.ItemButton,
        ["StatusLock"] = ScreenArea.StatusButton | ScreenArea.Top,
        ["AdvanceLock"] = ScreenArea.Left,
        ["WarpLock"] = ScreenArea.Right,
        ["OptionLock"] = ScreenArea.Option,
        // open windows: the middle ones leave the item and status buttons free (they close
        // them), the shop leaves the bar to its buy and leave buttons
        ["SkillWindow"] = ScreenArea.Middle,
        ["ItemWindow"] = ScreenArea.Middle,
        ["EquipWindow"] = ScreenArea.Middle,
        ["StatusWindow"] = ScreenArea.Middle,
        ["WarpWindow"] = ScreenArea.Middle,
        ["ShopWindow"] = ScreenArea.Cards,
        ["ClearWindow"] = ScreenArea.Game,
        ["BadStatusBasePanel"] = ScreenArea.Game,
        ["GameOverWindow"] = ScreenArea.Game,
        ["StoneAddWindow"] = ScreenArea.Game,
        // command buttons over the ones made before them in the bar (see GameScene)
        ["BattleButton_L"] = ScreenArea.Left,
        ["BattleButton_R"] = ScreenArea.Right,
        ["ItemGetButton"] = ScreenArea.Left,
        ["TresureCancelButton"] = ScreenArea.Right,
        ["ItemConfirmButton_L"] = ScreenArea.Left,
        ["ItemConfirmButton_R"] = ScreenArea.Right,
        ["EquipConfirmButton_L"] = ScreenArea.Left,
        ["EquipConfirmButton_R"] = ScreenArea.Right,
        // over the whole screen
        ["OptionWindow"] = ScreenArea.All,
        ["DialogWindow"] = ScreenArea.All,
        ["NameEntryWindow"] = ScreenArea.All,
        ["LockScreenForPurchase"] = ScreenArea.All,
        ["TutorialHelp"] = ScreenArea.All,
        ["SceneFadeImage"] = ScreenArea.All,
    };

    static string BaseName(GameObject go)
    {
        string name = go.name;
        return name.EndsWith("(Clone)") ? name.Substring(0, name.Length - "(Clone)".Length) : name;
    }

    public static ScreenArea AreaOf(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            ScreenArea area;
            if (Places.TryGetValue(BaseName(t.gameObject), out area)) return area;
        }
        return ScreenArea.Other;
    }

    /// <summary>Every object of the scene, back to front.</summary>
    public static List<GameObject> InDrawOrder()
    {
        var list = new List<GameObject>();
        foreach (GameObject go in EngineLoop.Objects)
        {
            if (go && go.transform.parent == null) AddTree(go, list);
        }
        return list;
    }

    static void AddTree(GameObject go, List<GameObject> list)
    {
        list.Add(go);
        foreach (Transform child in go.transform) AddTree(child.gameObject, list);
    }

    /// <summary>The active panel drawn above target that covers its area, or null.</summary>
    public static GameObject CoveredBy(GameObject target)
    {
        List<GameObject> order = InDrawOrder();
        ScreenArea area = AreaOf(target);
        for (int i = order.IndexOf(target) + 1; i < order.Count; i++)
        {
            ScreenArea covers;
            if (order[i].activeInHierarchy && Blockers.TryGetValue(BaseName(order[i]), out covers) && (covers & area) != 0)
            {
                return order[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Why target can't take a touch now, or null when it can.
    /// </summary>
    public static string WhyNotTouchable(GameObject target)
    {
        if (!target || !target.activeInHierarchy) return "is not showing";
        var selectable = target.GetComponent<UnityEngine.UI.Selectable>();
        if (selectable != null && !selectable.interactable) return "is not interactable";
        GameObject cover = CoveredBy(target);
        if (cover != null) return "is covered by " + cover.name;
        return null;
    }
}
