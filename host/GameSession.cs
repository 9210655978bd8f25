using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UIButton = UnityEngine.UI.Button;

/// <summary>
/// Plays GameScene from typed input: builds and loads it, runs it until only input is awaited
/// after each input, and shows the screen as text. The program and the tests both use it.
/// </summary>
public sealed class GameSession : IDisposable
{
    public const string Words = "press <button|number>, tap <item|bag|slot|shop|shopequip|warp> <n>, " +
        "drag <card0-4> <monster|card0-4>, type <text>, next, wait, screen, quit";

    public GameScene Scene { get; private set; }

    readonly List<string> notes = new List<string>();
    readonly List<string> passedMessages = new List<string>();
    readonly List<GameObject> listedButtons = new List<GameObject>();
    string requestedScene;
    int logSeen;

    /// <summary>
    /// Starts the game with its save in saveFolder (Application.persistentDataPath) and, if given,
    /// the random seed.
    /// </summary>
    public GameSession(string saveFolder, int? seed = null)
    {
        Application.persistentDataPath = Path.GetFullPath(saveFolder);
        if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
        SceneManager.sceneLoadRequested += OnSceneLoadRequested;
        LoadGameScene();
        Settle();
    }

    public void Dispose()
    {
        SceneManager.sceneLoadRequested -= OnSceneLoadRequested;
        PreviewLabs.PlayerPrefs.Flush();
    }

    /// <summary>
    /// Loads GameScene again from the save, as the next start of the program would.
    /// </summary>
    public void Restart()
    {
        PreviewLabs.PlayerPrefs.Flush();
        LoadGameScene();
        Settle();
    }

    void OnSceneLoadRequested(string sceneName)
    {
        requestedScene = sceneName;
    }

    void LoadGameScene()
    {
        EngineLoop.Reset();
        logSeen = 0;
        Scene = GameScene.Build();
        EngineLoop.LoadScene();
    }

    /// <summary>
    /// Runs until only input is awaited; a scene asked for meanwhile is loaded (GameScene) or
    /// reported and replaced by GameScene (any other: not part of this code). The save store
    /// lives on across scenes as in the game, so it is written first.
    /// </summary>
    void Settle()
    {
        RunNotingMessages();
        while (requestedScene != null)
        {
            string name = requestedScene;
            requestedScene = null;
            CollectLog();
            if (name != GameScene.Name)
            {
                notes.Add(string.Format("scene {0} is not part of this code: GameScene is loaded again", name));
            }
            PreviewLabs.PlayerPrefs.Flush();
            LoadGameScene();
            RunNotingMessages();
        }
        CollectLog();
    }

    // Runs until idle a quarter second at a time, keeping the messages that went by on the way.
    void RunNotingMessages()
    {
        string last = TextOf("MainText");
        for (double end = EngineLoop.Now + 60; EngineLoop.Now < end && !EngineLoop.RunUntilIdle(0.25f);)
        {
            EngineLoop.Frame();
            string now = TextOf("MainText");
            if (now == null || now == last) continue;
            int count = passedMessages.Count;
            if (count > 0 && OneLine(now).StartsWith(passedMessages[count - 1])) passedMessages.RemoveAt(count - 1);
            passedMessages.Add(OneLine(now));
            last = now;
        }
    }

    void CollectLog()
    {
        List<Debug.Entry> entries = Debug.Entries;
        for (; logSeen < entries.Count; logSeen++)
        {
            if (entries[logSeen].type == LogType.Exception)
            {
                notes.Add("exception: " + FirstLine(entries[logSeen].message));
            }
        }
    }

    static string FirstLine(string s)
    {
        int n = s.IndexOf('\n');
        return n < 0 ? s : s.Substring(0, n).TrimEnd('\r');
    }

    /// <summary>
    /// Runs a handler of the game, reporting what it throws as Unity's console would.
    /// </summary>
    void Run(Action action)
    {
        try
        {
            action();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        Settle();
    }

    string Refuse(string what, string why)
    {
        notes.Add(what + " " + why);
        return what + " " + why;
    }

    // ---------------------------------------------------------------- input

    /// <summary>
    /// Presses a button by object name, or by its number in the last screen shown. Returns null
    /// when pressed, else why not.
    /// </summary>
    public string Press(string nameOrNumber)
    {
        GameObject target = null;
        int number;
        if (int.TryParse(nameOrNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
        {
            if (number < 1 || number > listedButtons.Count) return Refuse("button " + number, "is not in the list");
            target = listedButtons[number - 1];
        }
        else
        {
            foreach (GameObject go in ScreenAreas.InDrawOrder())
            {
                if (go.name != nameOrNumber || go.GetComponent<UIButton>() == null) continue;
                if (target == null || (!target.activeInHierarchy && go.activeInHierarchy)) target = go;
            }
            if (target == null) return Refuse(nameOrNumber, "is no button of this scene");
        }
        string why = ScreenAreas.WhyNotTouchable(target);
        if (why != null) return Refuse(target.name, why);
        Run(() => target.GetComponent<UIButton>().onClick.Invoke());
        return null;
    }

    /// <summary>The button that shows the battle's next message.</summary>
    public string Next()
    {
        return Press("ButtonNextMessage");
    }

    /// <summary>The cell of a window by index: item 0-29, bag 0-23, slot 0-5, shop 0-5,
    /// shopequip 0-5, warp 0-n.</summary>
    public GameObject Cell(string window, int index)
    {
        List<GameObject> cells;
        switch (window)
        {
            case "item": cells = Scene.ItemCells; break;
            case "bag": cells = Scene.BagCells; break;
            case "slot": cells = Scene.EquipSlotCells; break;
            case "shop": cells = Scene.ShopItemCells; break;
            case "shopequip": cells = Scene.ShopEquipCells; break;
            case "warp": cells = WarpCells(); break;
            default: return null;
        }
        return index >= 0 && index < cells.Count ? cells[index] : null;
    }

    List<GameObject> WarpCells()
    {
        var list = new List<GameObject>();
        foreach (Transform child in Scene.WarpSelectParent)
        {
            if (child.gameObject.activeSelf) list.Add(child.gameObject);
        }
        return list;
    }

    /// <summary>Taps a cell (see Cell). Returns null when tapped, else why not.</summary>
    public string Tap(string window, int index)
    {
        GameObject cell = Cell(window, index);
        string what = window + " " + index;
        if (cell == null) return Refuse(what, "is no cell");
        string why = ScreenAreas.WhyNotTouchable(cell);
        if (why != null) return Refuse(what, why);
        UIButton button = cell.GetComponent<UIButton>();
        if (button != null)
        {
            Run(() => button.onClick.Invoke());
            return null;
        }
        EventTrigger trigger = cell.GetComponent<EventTrigger>();
        if (trigger == null) return Refuse(what, "takes no touch");
        Run(() => trigger.OnPointerClick(new PointerEventData()));
        return null;
    }

    /// <summary>Drags card0-4 onto "monster" or onto another card. Returns null when done, else why not.</summary>
    public string Drag(string card, string target)
    {
        GameObject from = Array.Find(Scene.Cards, c => c.name == card);
        GameObject to = target == "monster" ? Scene.Monster : Array.Find(Scene.Cards, c => c.name == target);
        if (from == null) return Refuse(card, "is no card");
        if (to == null) return Refuse(target, "is no drop target (monster or card0-4)");
        string why = ScreenAreas.WhyNotTouchable(from);
        if (why != null) return Refuse(card, why);
        why = ScreenAreas.WhyNotTouchable(to);
        if (why != null) return Refuse(target, why);
        EventTrigger fromTrigger = from.GetComponent<EventTrigger>();
        EventTrigger toTrigger = to.GetComponent<EventTrigger>();
        if (fromTrigger == null) return Refuse(card, "can't be dragged");
        var data = new PointerEventData { pointerDrag = from };
        Run(() =>
        {
            fromTrigger.OnBeginDrag(data);
            if (toTrigger != null) toTrigger.OnDrop(data);
            fromTrigger.OnEndDrag(data);
        });
        return null;
    }

    /// <summary>Types into the input field that is showing. Returns null when typed, else why not.</summary>
    public string Type(string text)
    {
        InputField field = null;
        foreach (GameObject go in ScreenAreas.InDrawOrder())
        {
            InputField f = go.GetComponent<InputField>();
            if (f != null && go.activeInHierarchy) field = f;
        }
        if (field == null) return Refuse("input field", "is not showing");
        string why = ScreenAreas.WhyNotTouchable(field.gameObject);
        if (why != null) return Refuse(field.name, why);
        if (field.characterLimit > 0 && text.Length > field.characterLimit) text = text.Substring(0, field.characterLimit);
        Run(() =>
        {
            field.text = text;
            field.onValueChanged.Invoke(text);
            field.onEndEdit.Invoke(text);
        });
        return null;
    }

    /// <summary>Lets the game run on (time passes) until only input is awaited.</summary>
    public void Wait()
    {
        Settle();
    }

    /// <summary>
    /// Does one input line; returns what to show (refusals, exceptions, then the screen), or null
    /// for quit.
    /// </summary>
    public string Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return string.Empty;
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        string[] args = rest.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        int index;
        switch (words[0])
        {
            case "quit":
                return null;
            case "press":
                if (rest.Length == 0) return "press what? " + Words;
                Press(rest);
                break;
            case "next":
                Next();
                break;
            case "tap":
                if (args.Length != 2 || !int.TryParse(args[1], out index)) return "tap <item|bag|slot|shop|shopequip|warp> <n>";
                Tap(args[0], index);
                break;
            case "drag":
                if (args.Length != 2) return "drag <card0-4> <monster|card0-4>";
                Drag(args[0], args[1]);
                break;
            case "type":
                Type(rest);
                break;
            case "wait":
                Wait();
                break;
            case "screen":
                break;
            default:
                return "unknown input; the words are: " + Words;
        }
        return Screen();
    }

    // ---------------------------------------------------------------- the screen

    static readonly Regex Tags = new Regex("</?color[^>]*>");

    static string Plain(string text)
    {
        return Tags.Replace(text ?? string.Empty, string.Empty).Replace("\r", string.Empty).Trim();
    }

    static bool IsLabel(Text text)
    {
        Transform parent = text.transform.parent;
        return parent != null && (parent.GetComponent<UIButton>() != null || parent.GetComponent<CardStatus>() != null);
    }

    /// <summary>The texts showing (active, not empty), by object name, back to front; button and
    /// card labels are shown with their buttons and cards.</summary>
    public List<KeyValuePair<string, string>> ShowingTexts()
    {
        var list = new List<KeyValuePair<string, string>>();
        foreach (GameObject go in ScreenAreas.InDrawOrder())
        {
            if (!go.activeInHierarchy) continue;
            Text text = go.GetComponent<Text>();
            InputField field = go.GetComponent<InputField>();
            if ((text == null || IsLabel(text)) && field == null) continue;
            string plain = Plain(field != null ? field.text : text.text);
            if (plain.Length > 0) list.Add(new KeyValuePair<string, string>(go.name, plain));
        }
        return list;
    }

    /// <summary>The text of the named object as shown (tags removed), or null when not showing.</summary>
    public string TextOf(string objectName)
    {
        foreach (var pair in ShowingTexts())
        {
            if (pair.Key == objectName) return pair.Value;
        }
        return null;
    }

    /// <summary>The buttons that can be pressed now, back to front.</summary>
    public List<GameObject> PressableButtons()
    {
        var list = new List<GameObject>();
        foreach (GameObject go in ScreenAreas.InDrawOrder())
        {
            if (go.GetComponent<UIButton>() != null && go.activeInHierarchy && ScreenAreas.WhyNotTouchable(go) == null) list.Add(go);
        }
        return list;
    }

    static string LabelOf(GameObject button)
    {
        Text text = button.GetComponentInChildren<Text>();
        if (text != null && text.gameObject != button) return Plain(text.text);
        Image image = button.GetComponent<Image>();
        if (image != null && image.sprite != null) return image.sprite.name.Substring(image.sprite.name.LastIndexOf('/') + 1);
        return string.Empty;
    }

    static string OneLine(string text)
    {
        return text.Replace("\n", " / ");
    }

    /// <summary>
    /// The screen as text: notes since the last screen, the texts showing, the cards, the cells
    /// of an open window, and the buttons that can be pressed (numbered for "press N").
    /// </summary>
    public string Screen()
    {
        var sb = new StringBuilder();
        foreach (string note in notes) sb.Append("! ").AppendLine(note);
        notes.Clear();
        string shown = TextOf("MainText");
        foreach (string message in passedMessages)
        {
            if (shown == null || !OneLine(shown).StartsWith(message)) sb.Append("~ ").AppendLine(message);
        }
        passedMessages.Clear();
        sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "== {0}  {1:0.0}s ==", GameScene.Name, EngineLoop.Now));
        foreach (var pair in ShowingTexts())
        {
            sb.Append(pair.Key).Append(": ").AppendLine(OneLine(pair.Value));
        }

        GameObject gauge = Scene.Find("EnemyGauge");
        if (gauge.activeInHierarchy)
        {
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "EnemyGauge: {0:0}%", gauge.GetComponent<Image>().fillAmount * 100));
        }

        var cards = new List<string>();
        foreach (GameObject card in Scene.Cards)
        {
            CardStatus status = card.GetComponent<CardStatus>();
            if (card.activeInHierarchy && status.CardID > 0)
            {
                cards.Add(string.Format("{0} {1} Lv{2}", card.name, status.CardName, status.CardID / 10));
            }
        }
        if (cards.Count > 0) sb.Append("cards: ").AppendLine(string.Join(" | ", cards));

        AppendCells(sb, "item", Scene.ItemCells);
        AppendCells(sb, "slot", Scene.EquipSlotCells);
        AppendCells(sb, "bag", Scene.BagCells);
        AppendCells(sb, "shop", Scene.ShopItemCells);
        AppendCells(sb, "shopequip", Scene.ShopEquipCells);
        AppendCells(sb, "warp", WarpCells());

        listedButtons.Clear();
        listedButtons.AddRange(PressableButtons());
        var buttons = new List<string>();
        for (int i = 0; i < listedButtons.Count; i++)
        {
            string label = LabelOf(listedButtons[i]);
            buttons.Add(string.Format("[{0}] {1}{2}", i + 1, listedButtons[i].name, label.Length > 0 ? " 「" + OneLine(label) + "」" : string.Empty));
        }
        sb.Append("buttons: ").AppendLine(buttons.Count > 0 ? string.Join("  ", buttons) : "(none)");
        return sb.ToString();
    }

    void AppendCells(StringBuilder sb, string window, List<GameObject> cells)
    {
        var shown = new List<string>();
        bool open = false;
        for (int i = 0; i < cells.Count; i++)
        {
            GameObject cell = cells[i];
            if (!cell.activeInHierarchy) continue;
            open = true;
            string name = CellContent(cell);
            if (!string.IsNullOrEmpty(name)) shown.Add(i + " " + name);
        }
        if (open) sb.Append(window).Append(": ").AppendLine(shown.Count > 0 ? string.Join(", ", shown) : "(empty)");
    }

    string CellContent(GameObject cell)
    {
        ItemSelect itemSelect = cell.GetComponent<ItemSelect>();
        if (itemSelect != null)
        {
            ItemData data = itemSelect.ItemId > 0 ? Scene.ItemStatus.GetItemData(itemSelect.ItemId) : null;
            return data != null ? data.ItemName : null;
        }
        EquipSelect equipSelect = cell.GetComponent<EquipSelect>();
        if (equipSelect != null) return equipSelect.ItemInfo != null ? equipSelect.ItemInfo.Name : null;
        Text text = cell.GetComponentInChildren<Text>();
        return text != null ? Plain(text.text) : null;
    }
}
