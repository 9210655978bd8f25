/*
 * Plays random events, the shop, treasure chests, and the item and equipment windows on a written
 * save, checking texts, buttons and the player, bag and equipment state after each input. Start
 * writes the save lines into the harness folder. Raise clears every event's images and windows,
 * seeds Unity's random generator, calls one event's raise method directly and waits, so a test can
 * open any event without walking to it. Outcomes that rest on chance are fixed by seeding the
 * generator right before the press that draws them, which is why those presses carry a seed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using EventType = RandomEvent.EventType;

// Issue 9 jobs 5-9 (random events, shop, treasure, item and equipment windows) and issue 6's bag
// and equipment rules, played on a save made past the tutorial.
public class EventAndWindowTests
{
    // Stage 1 at 50 m, 1000 G, 10 crystals, a herb, the club worn, five Blow Lv1 cards; lines
    // given ("type\tkey\tvalue") come after and win.
    static GameHarness Start(params string[] lines)
    {
        // ItemLoad.ListItem holds item ids joined by commas. EquipSlot holds one id:plus pair per
        // slot with 0 for empty, so 103:0 is the club without any upgrade.
        var save = new List<string> { "int\tTutorialController.Phase\t19", "int\tTutorialController.IsPassed\t1",
            "int\tPlayerData.StageNumber\t1", "int\tPlayerData.MeterCount\t50", "int\tPlayerData.GoldCount\t1000",
            "int\tPlayerData.CristalCount\t10", "string\tItemLoad.ListItem\t1",
            "string\tEquipLoad.EquipSlot\t103:0,0,0,0,0,0", "string\tEquipLoad.ListItem\t" };
        for (int i = 0; i < 5; i++) save.Add("int\tCardManager.CardID" + i + "\t13");
        save.AddRange(lines);
        // Lines are written exactly as listed, with no merging, so a key may appear twice in the
        // file.
        return new GameHarness(1, folder => File.WriteAllLines(Path.Combine(folder, "PlayerPrefs.txt"), save));
    }

    static string Many(string one, int count)
    {
        // Joins count copies with commas: Many("1", 3) is "1,1,1". Tests use it to fill a bag to a
        // set size.
        return string.Join(",", Enumerable.Repeat(one, count));
    }

    // As NormalEvent.EventRaise: the screen is cleared, then the event raised.
    static void Raise(GameHarness h, Action<GameObject> raise, int seed = 1)
    {
        GameObject gem = h.Find("GameEventManager");
        NormalEvent normal = gem.GetComponent<NormalEvent>();
        // All event images, the shop window and the touch-cancel panel are cleared, so one event
        // can be raised right after another with nothing left on screen.
        gem.GetComponent<BattleEvent>().DeleteBattleImage();
        gem.GetComponent<TresureEvent>().DeleteTresureImage();
        gem.GetComponent<RandomEvent>().DeleteRandomImage();
        gem.GetComponent<ShopEvent>().DeleteShopImage();
        normal.DeleteNormalImage();
        normal.ShopWindow.SetActive(false);
        normal.ToutchCancelPanel.SetActive(false);
        // Seeding right before the raise makes any draw inside the event, such as the chest kind
        // or the shop stock, the same on every run.
        UnityEngine.Random.InitState(seed);
        raise(gem);
        // The test waits until what the raise started is done, so it reads a settled screen.
        h.Wait();
    }

    static void RaiseRandom(GameHarness h, EventType type)
    {
        Raise(h, gem => gem.GetComponent<RandomEvent>().RandomEventRaise(type));
    }

    // seed 1 or 3: the plain chest; 2: the chest the advert opens
    static void RaiseChest(GameHarness h, int seed = 1)
    {
        Raise(h, gem => gem.GetComponent<TresureEvent>().TresureEventRaise(), seed);
    }

    static string Press(GameHarness h, string button, int seed)
    {
        // Seeding right before the press fixes a roll made on pressing, such as a chest's content,
        // whatever draws were made earlier.
        UnityEngine.Random.InitState(seed);
        return h.Press(button);
    }

    static string Label(GameHarness h, string button)
    {
        return h.Find(button + "Text").GetComponent<Text>().text;
    }

    static int[] Hand(GameHarness h)
    {
        // Card ids of the hand as the scene holds them, in scene order.
        return h.Scene.Cards.Select(c => c.GetComponent<CardStatus>().CardID).ToArray();
    }

    [Fact]
    public void RandomEventsPromptAndPlayBothButtons()
    {
        // 20 HP leaves room for the healing events to show a change.
        using (var h = Start("int\tPlayerData.PlayerHp\t20"))
        {
            PlayerData p = h.Get<PlayerData>("PlayerData");
            var prompts = new[]
            {
                (EventType.Powerup, "亡灵药师", "吃药"), (EventType.Heal, "亡灵僧侣", "休息"), (EventType.Chase, "横穿过去", "追踪"),
                (EventType.Devilstatue, "邪神像", "供奉"), (EventType.Godstatue, "女神石像", "祈祷"), (EventType.Cemetary, "石棺", "调查"),
                (EventType.Blacksmith, "冶炼商独眼巨人", "选择"), (EventType.Floor, "地上有东西在发光", "调查"),
            };
            // Each event is raised, its prompt and left caption are checked, and it is left with
            // the right button. The forward button is back each time, and the tuple after the loop
            // shows that none of the eight events changed level, HP, gold or crystals.
            foreach (var (type, prompt, left) in prompts)
            {
                RaiseRandom(h, type);
                Assert.Contains(prompt, h.Text("MainText"));
                Assert.Equal(left, Label(h, "RandomButton_L"));
                Assert.Null(h.Press("RandomButton_R"));
                Assert.Contains("NormalButton_L", h.PressableButtons());
            }
            Assert.Equal((1, 20, 1000, 10), (p.PlayerLv, p.PlayerHp, p.GoldCount, p.CristalCount));

            RaiseRandom(h, EventType.Powerup);              // 5 G for a level
            Assert.Null(Press(h, "RandomButton_L", 1));
            // Level 1 becomes 2, and gold goes from 1000 to 995.
            Assert.Equal((2, 995), (p.PlayerLv, p.GoldCount));
            RaiseRandom(h, EventType.Heal);                 // a nap heals fully
            Assert.Null(Press(h, "RandomButton_L", 1));
            Assert.Equal(p.PlayerMaxHp, p.PlayerHp);
            RaiseRandom(h, EventType.Devilstatue);          // half the HP for a card level
            Assert.Null(Press(h, "RandomButton_L", 1));
            // HP halves rounding up, so a maximum of 41 would leave 21. Every hand card rises from
            // 13 to 23.
            Assert.Equal((p.PlayerMaxHp + 1) / 2, p.PlayerHp);
            Assert.All(Hand(h), id => Assert.Equal(23, id));
            RaiseRandom(h, EventType.Godstatue);            // a level
            // Seed 11 picks the level outcome. Seeds 8 and 1 below pick the crystal finds: 10 + 2
            // + 1 = 13.
            Assert.Null(Press(h, "RandomButton_L", 11));
            Assert.Equal(3, p.PlayerLv);
            RaiseRandom(h, EventType.Cemetary);             // 2 crystals
            Assert.Null(Press(h, "RandomButton_L", 8));
            RaiseRandom(h, EventType.Floor);                // 1 crystal
            Assert.Null(Press(h, "RandomButton_L", 1));
            Assert.Equal(13, p.CristalCount);
            // Once an event is done, the main text is back to the walking line.
            Assert.Equal("黑暗仍然延续到更深处。", h.Text("MainText"));

            RaiseRandom(h, EventType.Blacksmith);           // the equip window as the smith's
            // In the smith's version of the equip window, the club's slot shows its crystal cost
            // and the button is captioned to hand it over. ItemButton closes the window.
            Assert.Null(h.Press("RandomButton_L"));
            Assert.Null(h.Tap("slot", 0));
            Assert.StartsWith("棍棒 费用 魔石1个", h.Text("EquipMainText"));
            Assert.Equal("交出", Label(h, "EquipButton"));
            Assert.Null(h.Press("ItemButton"));

            RaiseRandom(h, EventType.Chase);                // the shadow is a monster
            Assert.Null(h.Press("RandomButton_L"));
            BattleEvent battle = h.Get<BattleEvent>("GameEventManager");
            Assert.True(battle.IsInBattle);
            // The fight is with stage 1's monster 130 or 131, that is stage * 100 + 30 or 31. The
            // random buttons are gone, and the battle ones are there.
            Assert.Contains(battle._MonsterData.Monsterid, new[] { 130, 131 });
            Assert.Contains("BattleButton_L", h.PressableButtons());
            Assert.DoesNotContain("RandomButton_L", h.PressableButtons());
            Assert.DoesNotContain("RandomButton_R", h.PressableButtons());
        }
    }

    [Fact]
    public void ShopBuysItemAndEquipmentSellsAtSellPriceAndLeaves()
    {
        // The bag holds the bronze sword 101, which is sold later.
        using (var h = Start("string\tEquipLoad.ListItem\t101:0"))
        {
            PlayerData p = h.Get<PlayerData>("PlayerData");
            ItemLoad items = h.Get<ItemLoad>("ItemLoad");
            EquipLoad equips = h.Get<EquipLoad>("EquipLoad");
            Raise(h, gem => gem.GetComponent<ShopEvent>().ShopEventRaise());
            Assert.Equal("亡灵商人\n「买点什么吗？现在有些不错的东西哦……」", h.Text("MainText"));
            Assert.Null(h.Press("ShopButton_L"));
            Assert.Equal("挑挑想要的东西吧……\n你要是有什么想卖的，我也可以买……", h.Text("ShopText"));

            // The first cell's item id is read before buying, so its name, price and comment can
            // be compared.
            ItemData item = h.Scene.ItemStatus.GetItemData(h.Scene.ShopItemCells[0].GetComponent<ItemSelect>().ItemId);
            Assert.Null(h.Tap("shop", 0));
            Assert.Equal(item.ItemName + "  售价 " + item.ItemPrice + "\n" + item.ItemComment1, h.Text("ShopText"));
            Assert.Null(h.Press("ShopButton_L"));
            Assert.Equal("谢谢惠顾。", h.Text("ShopText"));
            // The bought item goes after the herb, and its shop cell empties to id 0.
            Assert.Equal(new[] { 1, item.ItemID }, items.ListItem);
            Assert.Equal(0, h.Scene.ShopItemCells[0].GetComponent<ItemSelect>().ItemId);
            Assert.Contains("\n" + (1000 - item.ItemPrice) + "G ", h.Text("StatusText"));     // at once, the shop still open

            EquipItemInfo piece = h.Scene.ShopEquipCells[0].GetComponent<EquipSelect>().ItemInfo;
            Assert.Null(h.Tap("shopequip", 0));
            Assert.Null(h.Press("ShopButton_L"));
            // The piece goes after 101, its shop cell empties, and the gold is 1000 less both
            // prices.
            Assert.Equal(new[] { 101, piece.Id }, equips.ListItem.Select(e => e.Id));
            Assert.Null(h.Scene.ShopEquipCells[0].GetComponent<EquipSelect>().ItemInfo);
            int gold = 1000 - item.ItemPrice - piece.EquipData.EquipPrice;
            Assert.Equal(gold, p.GoldCount);

            Assert.Null(h.Press("SellButton"));             // the herb: 20 / 5
            Assert.Null(h.Tap("item", 0));
            Assert.Equal("药草 售价 4\n恢复30点HP。", h.Text("ItemMainText"));
            Assert.Equal("出售", Label(h, "ItemUseButton"));
            Assert.Null(h.Press("ItemUseButton"));
            Assert.Equal(new[] { item.ItemID }, items.ListItem);
            Assert.Null(h.Press("ItemChangeButton2"));      // the bronze sword: 90 / 5
            Assert.Null(h.Tap("bag", 0));
            Assert.Null(h.Press("EquipButton"));
            Assert.Equal("谢谢惠顾。", h.Text("EquipMainText"));
            Assert.Equal(new[] { piece }, equips.ListItem);
            // Selling gives the price over 5: 20 / 5 = 4 for the herb and 90 / 5 = 18 for the
            // sword, both added to the gold left after buying.
            Assert.Equal(gold + 4 + 18, p.GoldCount);
            Assert.Contains("\n" + (gold + 4 + 18) + "G ", h.Text("StatusText"));

            // ItemButton closes the sell window first, then ShopButton_R leaves the shop.
            Assert.Null(h.Press("ItemButton"));
            Assert.Null(h.Press("ShopButton_R"));
            Assert.Equal("黑暗仍然延续到更深处。", h.Text("MainText"));
            Assert.Null(h.Text("ShopText"));
            Assert.Contains("NormalButton_L", h.PressableButtons());
        }
    }

    [Fact]
    public void ShopRefusesWithoutTheGoldAndIntoAFullBag()
    {
        // No gold, 30 herbs and 24 copies of equipment 100 fill both bags.
        using (var h = Start("int\tPlayerData.GoldCount\t0", "string\tItemLoad.ListItem\t" + Many("1", 30),
            "string\tEquipLoad.ListItem\t" + Many("100:0", 24)))
        {
            PlayerData p = h.Get<PlayerData>("PlayerData");
            Raise(h, gem => gem.GetComponent<ShopEvent>().ShopEventRaise());
            Assert.Null(h.Press("ShopButton_L"));
            foreach (string window in new[] { "shop", "shopequip" })
            {
                // In each window, at 0 gold the buy button can't be pressed. At 1000 it can, but
                // the full bag refuses. The asserts after the loop show nothing was charged or
                // added.
                p.GoldCount = 0;
                Assert.Null(h.Tap(window, 1));
                Assert.Equal("ShopButton_L is not interactable", h.Press("ShopButton_L"));
                p.GoldCount = 1000;
                Assert.Null(h.Tap(window, 1));
                Assert.Null(h.Press("ShopButton_L"));
                Assert.Equal("持有品似乎满了。\n先卖出一些吧。", h.Text("ShopText"));
            }
            Assert.Equal(1000, p.GoldCount);
            Assert.Equal(30, h.Get<ItemLoad>("ItemLoad").ListItem.Count);
            Assert.Equal(24, h.Get<EquipLoad>("EquipLoad").ListItem.Count);
        }
    }

    [Fact]
    public void ChestHerbGoesToTheItemWindowAndHeals()
    {
        // The save has no items and 20 HP.
        using (var h = Start("int\tPlayerData.PlayerHp\t20", "string\tItemLoad.ListItem\t"))
        {
            ItemLoad items = h.Get<ItemLoad>("ItemLoad");
            RaiseChest(h);
            Assert.Equal("发现了宝箱……怎么办？", h.Text("MainText"));
            // Leaving the chest with the right button adds nothing to the bag.
            Assert.Null(h.Press("TresureButton_R"));        // ignored: nothing
            Assert.Empty(items.ListItem);

            RaiseChest(h);
            // Seed 12 makes the chest a herb, which goes into the bag. Using it heals 30, from 20
            // to 50, and removes it.
            Assert.Null(Press(h, "TresureButton_L", 12));
            Assert.Equal(new[] { 1 }, items.ListItem);
            Assert.Null(h.Press("ItemButton"));
            Assert.Null(h.Tap("item", 0));
            Assert.Equal("药草\n恢复30点HP。", h.Text("ItemMainText"));
            Assert.Null(h.Press("ItemUseButton"));
            Assert.Equal("已使用药草！\n恢复了30点HP。", h.Text("ItemMainText"));
            Assert.Equal(50, h.Get<PlayerData>("PlayerData").PlayerHp);
            Assert.Empty(items.ListItem);
        }
    }

    [Fact]
    public void ChestTrapGoldEquipmentAndMimic()
    {
        // With agility 100 the disarm succeeds. Later, at -100, it fails.
        using (var h = Start("int\tPlayerData.PlayerAgi\t100", "string\tItemLoad.ListItem\t"))
        {
            PlayerData p = h.Get<PlayerData>("PlayerData");
            ItemLoad items = h.Get<ItemLoad>("ItemLoad");
            EquipLoad equips = h.Get<EquipLoad>("EquipLoad");
            RaiseChest(h);
            Assert.Null(Press(h, "TresureButton_L", 1));    // a trap: given up
            Assert.Equal("似乎有个陷阱", h.Text("MainText"));
            Assert.Null(h.Press("TrapButton_R"));
            RaiseChest(h);
            Assert.Null(Press(h, "TresureButton_L", 1));    // disarmed (agility 100): the loot
            Assert.Null(h.Press("TrapButton_L"));
            Assert.Equal(1, items.ListItem.Count + equips.ListItem.Count);
            p.PlayerAgi = -100;
            RaiseChest(h);
            Assert.Null(Press(h, "TresureButton_L", 1));    // it explodes: stage 1 * 1 * 10
            Assert.Null(h.Press("TrapButton_L"));
            // The failed disarm's blast costs 10 HP here, leaving 40.
            Assert.Equal(40, p.PlayerHp);
            RaiseChest(h);
            Assert.Null(Press(h, "TresureButton_L", 17));   // level * 10 G
            // Seed 17 gives 10 G: 1000 becomes 1010.
            Assert.Equal(1010, p.GoldCount);
            RaiseChest(h);
            // Seed 4 gives a piece of equipment, which brings items plus equipment to 2.
            Assert.Null(Press(h, "TresureButton_L", 4));    // equipment
            Assert.Equal(2, items.ListItem.Count + equips.ListItem.Count);
            Assert.Equal("黑暗仍然延续到更深处。", h.Text("MainText"));

            RaiseChest(h);
            Assert.Null(Press(h, "TresureButton_L", 8));    // a mimic: its battle's buttons lie over the chest's
            BattleEvent battle = h.Get<BattleEvent>("GameEventManager");
            Assert.True(battle.IsInBattle);
            Assert.Contains(battle._MonsterData.Monsterid, new[] { 190, 191 });
            // The mimic is stage 1's monster 190 or 191. The chest's left button is covered, so
            // pressing it returns the covered reason.
            Assert.Equal("TresureButton_L is covered by BattleButton_L", h.Press("TresureButton_L"));
        }
    }

    [Fact]
    public void ChestIntoAFullBagWaitsUntilTheBagIsSorted()
    {
        // 30 herbs fill the bag, so the smoke bomb found with seed 2 has to wait.
        using (var h = Start("string\tItemLoad.ListItem\t" + Many("1", 30)))
        {
            ItemLoad items = h.Get<ItemLoad>("ItemLoad");
            RaiseChest(h);
            Assert.Null(Press(h, "TresureButton_L", 2));    // smoke bomb
            Assert.Equal("但是，已经无法持有更多。\n要整理道具吗？", h.Text("MainText"));
            Assert.Equal("整理", Label(h, "ItemGetButton"));
            Assert.Equal("TresureButton_L is covered by ItemGetButton", h.Press("TresureButton_L"));
            Assert.Null(h.Press("ItemGetButton"));
            // Closing the bag while it is still full brings the same question back.
            Assert.Null(h.Press("ItemButton"));             // closed still full: it waits
            Assert.Equal("但是，已经无法持有更多。\n要整理道具吗？", h.Text("MainText"));
            Assert.Null(h.Press("ItemGetButton"));
            // Dropping the herb in the last cell frees one place. On close, the waiting item 3 is
            // added at the end of the list.
            Assert.Null(h.Tap("item", 29));
            Assert.Null(h.Press("ItemDisposeButton"));
            Assert.Null(h.Press("ItemConfirmButton_L"));
            Assert.Null(h.Press("ItemButton"));
            Assert.Equal(Many("1", 29) + ",3", string.Join(",", items.ListItem));
            Assert.Equal("黑暗仍然延续到更深处。", h.Text("MainText"));
        }
    }

    [Fact]
    public void AdvertChestOpensWhenTheVideoIsWatched()
    {
        using (var h = Start())
        {
            EquipLoad equips = h.Get<EquipLoad>("EquipLoad");
            // Seed 2 makes the chest one that needs an advert.
            RaiseChest(h, 2);
            Assert.Equal("有个宝箱。需要观看广告才能打开。", h.Text("MainText"));
            // VideoFails is a static switch on GameAdManager. It is set back to false below, so
            // the second try plays the video.
            GameAdManager.VideoFails = true;
            Assert.Null(h.Press("TresureButton_L"));
            Assert.Equal("广告播放失败", h.Text("MainText"));
            Assert.Equal("放弃", Label(h, "TresureCancelButton"));
            Assert.Null(h.Press("TresureCancelButton"));
            Assert.Empty(equips.ListItem);

            GameAdManager.VideoFails = false;
            RaiseChest(h, 2);
            Assert.Null(h.Press("TresureButton_L"));
            Assert.Single(equips.ListItem);
            // The advert chest gives exactly one piece, of rarity 1 or 2.
            Assert.InRange(equips.ListItem[0].EquipData.EquipRare, 1, 2);
        }
    }

    [Fact]
    public void ItemWindowUsesRefusesDropsAfterConfirmingAndUsesBattleItemsInBattle()
    {
        // The bag holds herb, herb, item 5, item 2 and item 11 in that order, and cells are tapped
        // by index in it.
        using (var h = Start("int\tPlayerData.PlayerHp\t20", "string\tItemLoad.ListItem\t1,1,5,2,11"))
        {
            PlayerData p = h.Get<PlayerData>("PlayerData");
            ItemLoad items = h.Get<ItemLoad>("ItemLoad");
            Assert.Null(h.Press("ItemButton"));
            var uses = new[]
            {
                (0, "已使用药草！\n恢复了30点HP。"), (0, "HP已满。"), (1, "这是会对敌人产生效果的道具。\n在战斗中使用吧。"),
                (2, "现在没有陷入中毒状态。\n"),
            };
            foreach (var (cell, message) in uses)
            {
                Assert.Null(h.Tap("item", cell));
                Assert.Null(h.Press("ItemUseButton"));
                // When an expected message ends in a newline, one is added to the read text before
                // comparing, since the text read ends without it.
                Assert.Equal(message, h.Text("ItemMainText") + (message.EndsWith("\n") ? "\n" : ""));
            }
            // Only the first use healed, from 20 to 50, and only it removed an item. The refused
            // uses kept theirs.
            Assert.Equal(50, p.PlayerHp);
            Assert.Equal(new[] { 1, 5, 2, 11 }, items.ListItem);

            Assert.Null(h.Tap("item", 2));
            Assert.Null(h.Press("ItemDisposeButton"));
            Assert.Equal("确定要丢弃吗？", h.Text("ItemMainText"));
            Assert.Equal("ItemUseButton is covered by ItemConfirmButton_L", h.Press("ItemUseButton"));
            // The right confirm button cancels and goes back to the item's description. The left
            // one below drops the item.
            Assert.Null(h.Press("ItemConfirmButton_R"));
            Assert.Equal("解毒草\n解除中毒状态。", h.Text("ItemMainText"));
            Assert.Null(h.Press("ItemDisposeButton"));
            Assert.Null(h.Press("ItemConfirmButton_L"));
            Assert.Equal("已丢弃解毒草。", h.Text("ItemMainText"));
            Assert.Equal(new[] { 1, 5, 11 }, items.ListItem);
            Assert.Null(h.Press("ItemButton"));

            Raise(h, gem => gem.GetComponent<BattleEvent>().BattleEventRaise());
            BattleEvent battle = h.Get<BattleEvent>("GameEventManager");
            // 1000 HP and 0 attack keep the monster alive and harmless while items are used.
            battle._MonsterData.Monsterhp = 1000;
            battle._MonsterData.MonsterAtt = 0;
            Assert.Null(h.Press("ItemButton"));
            Assert.Null(h.Tap("item", 1));
            Assert.Null(h.Press("ItemUseButton"));          // the fire charm: 40
            // The charm takes 1000 - 40 = 960 and is used up.
            Assert.Equal(960, battle._MonsterData.Monsterhp);
            Assert.Equal(new[] { 1, 11 }, items.ListItem);
            Assert.Null(h.Text("ItemMainText"));            // the window closed, the turn passed
            Assert.Contains("BattleButton_L", h.PressableButtons());

            Assert.Null(h.Press("ItemButton"));             // the box: input stays locked until the turn passes
            Assert.Null(h.Tap("item", 1));
            // The click is invoked directly, and the loop runs for 1.5 s, so the touch-cancel
            // panel can be seen still blocking input mid-turn before Wait lets the turn finish.
            h.Find("ItemUseButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            EngineLoop.RunUntilIdle(1.5f);
            Assert.True(h.Find("ToutchCancelPanel").activeSelf);
            h.Wait();
            Assert.Equal(new[] { 1 }, items.ListItem);
            Assert.Contains("BattleButton_L", h.PressableButtons());
        }
    }

    [Fact]
    public void ShopSwordIsWornUnwornAndDroppedAfterConfirming()
    {
        // Nothing is worn at the start.
        using (var h = Start("string\tEquipLoad.EquipSlot\t0,0,0,0,0,0"))
        {
            EquipLoad equips = h.Get<EquipLoad>("EquipLoad");
            Raise(h, gem => gem.GetComponent<ShopEvent>().ShopEventRaise());
            Assert.Null(Press(h, "ShopButton_L", 3));       // a stock with the bronze sword
            // The ?. makes a cell with no item compare as not 101.
            int cell = h.Scene.ShopEquipCells.FindIndex(c => c.GetComponent<EquipSelect>().ItemInfo?.Id == 101);
            Assert.Null(h.Tap("shopequip", cell));
            Assert.Null(h.Press("ShopButton_L"));
            Assert.Null(h.Press("ShopButton_R"));

            Assert.Null(h.Press("ItemButton"));
            Assert.Null(h.Press("ItemChangeButton2"));
            Assert.Null(h.Tap("bag", 0));
            Assert.Equal("铜剑 单手剑\n攻击 6／防御 0／魔法 0／敏捷 0\n铜制的剑。新手冒险者的好伙伴。", h.Text("EquipMainText"));
            Assert.Null(h.Press("EquipButton"));
            // Wearing the sword changes the weapon class, so the hand is reset: every card becomes
            // 11.
            Assert.Equal("已装备铜剑。\n由于您变更了武器类别，持有卡牌也重置了。", h.Text("EquipMainText"));
            Assert.Equal(101, equips.GetEquipSlotItem(EquipLoad.EquipType.Weapon).Id);
            Assert.Empty(equips.ListItem);
            Assert.All(Hand(h), id => Assert.Equal(11, id));
            Assert.Null(h.Press("StatusButton"));
            // Attack 14 is the 8 shown once the sword is off plus the sword's 6.
            Assert.StartsWith("攻击力 14\n", h.Text("StatusMainText"));

            Assert.Null(h.Press("ItemButton"));
            Assert.Null(h.Press("ItemChangeButton2"));
            Assert.Null(h.Tap("slot", 0));
            Assert.Equal("卸下", Label(h, "EquipButton"));
            Assert.Null(h.Press("EquipButton"));
            Assert.Equal("已卸下铜剑。\n由于您变更了武器类别，持有卡牌也重置了。", h.Text("EquipMainText"));
            Assert.Null(equips.GetEquipSlotItem(EquipLoad.EquipType.Weapon));
            // With nothing worn, total attack is 8.
            Assert.Equal(8, h.Get<PlayerStatus>("PlayerStatus").AtkTotal);

            Assert.Null(h.Tap("bag", 0));
            Assert.Null(h.Press("EquipDisposeButton"));
            Assert.Equal("确定要丢弃吗？", h.Text("EquipMainText"));
            Assert.Null(h.Press("EquipConfirmButton_R"));
            Assert.Single(equips.ListItem);
            Assert.Null(h.Press("EquipDisposeButton"));
            Assert.Null(h.Press("EquipConfirmButton_L"));
            Assert.Equal("已丢弃铜剑。", h.Text("EquipMainText"));
            Assert.Empty(equips.ListItem);
        }
    }

    [Fact]
    public void EquipmentGoesToItsCellNothingIsLostOrDoubledAndAFullBagTakesNoMore()
    {
        using (var h = Start("string\tEquipLoad.EquipSlot\t0,0,0,0,0,0",
            "string\tEquipLoad.ListItem\t101:0,105:0,106:0,107:0,257:0,108:0,104:0,112:0"))
        {
            EquipLoad equips = h.Get<EquipLoad>("EquipLoad");
            var owned = equips.ListItem.ToList();
            // The six slots in EquipType order, with null where a slot is empty.
            Func<int?[]> worn = () => Enum.GetValues<EquipLoad.EquipType>().Select(t => equips.GetEquipSlotItem(t)?.Id).ToArray();
            Action<int> wear = id =>
            {
                Assert.Null(h.Tap("bag", equips.ListItem.FindIndex(e => e.Id == id)));
                Assert.Null(h.Press("EquipButton"));
                var now = Enum.GetValues<EquipLoad.EquipType>().Select(equips.GetEquipSlotItem).Where(e => e != null).Concat(equips.ListItem);
                // After each wear, worn pieces plus bag must equal the pieces owned at the start,
                // both ordered by hash, so nothing is lost or doubled.
                Assert.Equal(owned.OrderBy(e => e.GetHashCode()), now.OrderBy(e => e.GetHashCode()));
            };
            Assert.Null(h.Press("ItemButton"));
            Assert.Null(h.Press("ItemChangeButton2"));
            foreach (int id in new[] { 101, 105, 106, 107, 257, 108 }) wear(id);
            Assert.Equal(new int?[] { 101, 105, 106, 107, 257, 108 }, worn());
            wear(104);                                      // the wand takes the shield's hand
            Assert.Equal(new int?[] { 101, 104, 106, 107, 257, 108 }, worn());
            wear(112);                                      // a two-hander takes both
            Assert.Equal(new int?[] { 112, null, 106, 107, 257, 108 }, worn());
            // Putting the shield back in the other hand takes the two-hander off.
            wear(105);
            Assert.Equal(new int?[] { null, 105, 106, 107, 257, 108 }, worn());
            wear(101);

            while (equips.IsCanAddItem()) equips.AddItem(new EquipItemInfo(equips.GetEquipData(100), 0));
            Assert.Null(h.Press("ItemButton"));             // shown again with the bag full
            Assert.Null(h.Press("ItemButton"));
            Assert.Null(h.Press("ItemChangeButton2"));
            Assert.Null(h.Tap("slot", 2));                  // nowhere to put the helm
            Assert.Equal("EquipButton is not interactable", h.Press("EquipButton"));
            // The two-hander would send both hand pieces to the full bag for one taken out, so it
            // is refused. Swapping 100 for 101 is one for one, and the bag stays at 24.
            Assert.Null(h.Tap("bag", equips.ListItem.FindIndex(e => e.Id == 112)));
            Assert.Equal("EquipButton is not interactable", h.Press("EquipButton"));
            Assert.Null(h.Tap("bag", equips.ListItem.FindIndex(e => e.Id == 100)));
            Assert.Null(h.Press("EquipButton"));            // one for one still goes
            Assert.Equal(100, equips.GetEquipSlotItem(EquipLoad.EquipType.Weapon).Id);
            Assert.Equal(24, equips.ListItem.Count);
        }
    }

    [Theory]
    [InlineData("103:0,0,0,0,257:0,0", "", false)]      // the antidote bracelet worn
    [InlineData("103:0,0,0,0,0,0", "257:0", true)]      // only carried
    public void WornResistanceKeepsPoisonOff(string worn, string bag, bool poisoned)
    {
        // The save resumes a battle with a one-turn snake, so it acts as soon as the item use
        // passes the turn.
        using (var h = Start("string\tEquipLoad.EquipSlot\t" + worn, "string\tEquipLoad.ListItem\t" + bag,
            "int\tPlayerData.PlayerHp\t20", "int\tPlayerData.PlayerAgi\t0", "int\t\t1", "int\tBattle.orgMonsterDataId\t100",
            "string\tBattle.MonsterName\t毒蛇", "int\tBattle.Turn\t1", "int\tBattle.Monsterhp\t100", "int\tBattle.Actrate05\t100"))
        {
            Assert.Null(h.Press("ItemButton"));
            Assert.Null(h.Tap("item", 0));
            Assert.Null(h.Press("ItemUseButton"));          // the turn passes: the snake bites
            // Poison lands only when the bracelet 257 is carried, not when it is worn in a slot.
            Assert.Equal(poisoned, h.Get<PlayerData>("PlayerData").IsPoison);
        }
    }

    [Fact]
    public void BlacksmithForgesWeaponsOnlyForCrystals()
    {
        // One crystal, with the club and the wooden shield worn.
        using (var h = Start("int\tPlayerData.CristalCount\t1", "string\tEquipLoad.EquipSlot\t103:0,105:0,0,0,0,0"))
        {
            RaiseRandom(h, EventType.Blacksmith);
            Assert.Null(h.Press("RandomButton_L"));
            Assert.Null(h.Tap("slot", 1));
            Assert.StartsWith("木盾 不可强化", h.Text("EquipMainText"));
            // The shield can't be upgraded, so the button is disabled.
            Assert.Equal("EquipButton is not interactable", h.Press("EquipButton"));
            Assert.Null(h.Tap("slot", 0));
            Assert.Null(h.Press("EquipButton"));
            // The single crystal upgrades the club to +3: attack total 17, and the slot is saved
            // as 103:3.
            Assert.Equal("冶炼商独眼巨人\n「给，武器已经强化好了」\n棍棒已强化为+3！", h.Text("MainText"));
            Assert.Equal(0, h.Get<PlayerData>("PlayerData").CristalCount);
            Assert.Equal(17, h.Get<PlayerStatus>("PlayerStatus").AtkTotal);
            Assert.Equal("103:3,105:0,0,0,0,0", PreviewLabs.PlayerPrefs.GetString("EquipLoad.EquipSlot"));

            Assert.Null(h.Press("RandomButton_L"));         // no crystal left
            Assert.Null(h.Tap("slot", 0));
            Assert.Equal("EquipButton is not interactable", h.Press("EquipButton"));
        }
    }
}
