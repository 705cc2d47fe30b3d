/*
 * Context menu for an inventory item icon, shown and hidden through its CanvasGroup's opacity and
 * input blocking. ShowActions or ShowEqupmentFrameActions clears the previous icon's highlights,
 * stores the new icon in curIcon, blanks every ActionButton, then fills some of the four named
 * buttons from buttonDescription entries according to the item's type and wearState. Each wired
 * handler acts on curIcon through the inventory, equipment, drop bag or shop singletons, usually
 * clearing highlights first and hiding the popup last. Moving a stack of more than one unit goes
 * through a select window that receives the final operation as its response.
 */
using Localization;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class ActionPopUp : MonoBehaviour
{
    /// <summary>
    /// Serialized entry for one action: its label bundle, its icon, and the rect layout that
    /// ActionButton.SetupButton applies to that icon.
    /// </summary>
    [Serializable]
    public class ButtonDescription
    {
        public LocalizedStringBundle name;
        public Sprite icon;
        public RectTransformData rectData;
    }

    [SerializeField]
    Button close;
    /// <summary>
    /// Read at fixed positions throughout the handlers below; entries 0, 1, 2, 4, 6, 7, 8 and 9 are
    /// used, so the array needs at least ten.
    /// </summary>
    [SerializeField]
    ButtonDescription[] buttonDescription;
    [SerializeField]
    ActionButton backpackButton;
    [SerializeField]
    ActionButton reload;
    [SerializeField]
    ActionButton shareButton;
    [SerializeField]
    ActionButton throwButton;

    CanvasGroup view;
    /// <summary>
    /// ActionButtons found under this object at Awake, in hierarchy order; ResetButtons blanks them
    /// all and UpdatePopUpButton addresses slot 1 by position.
    /// </summary>
    ActionButton[] button;
    /// <summary>
    /// Icon the popup acts on; null until the first show call and never cleared afterwards, so
    /// later DisableBacklight calls act on it again.
    /// </summary>
    IconItem curIcon;
    /// <summary>
    /// Exact comparison works because SetActive only writes 0 or 1 to alpha.
    /// </summary>
    public bool isActive
    {
        get
        {
            return view.alpha == 1;
        }
    }

    /// <summary>
    /// Only children active at this point are collected, since GetComponentsInChildren is called
    /// without includeInactive.
    /// </summary>
    void Awake()
    {
        view = GetComponent<CanvasGroup>();
        close.onClick.AddListener(OnCloseButtonClick);
        button = GetComponentsInChildren<ActionButton>();
    }

    /// <summary>
    /// Toggles opacity, raycast blocking and interactivity together, opens or closes the properties
    /// window alongside, and broadcasts the new state. Showing reads curIcon.Item, so curIcon must
    /// be set before SetActive(true).
    /// </summary>
    void SetActive(bool enable)
    {
        view.alpha = enable ? 1 : 0;
        view.blocksRaycasts = enable;
        view.interactable = enable;
        if (enable)
        {
            Singleton<UIManager>.Instance.ShowPropertiesWindow(curIcon.Item, null);
        }
        else
        {
            Singleton<UIManager>.Instance.HidePropertiesWindow();
        }
        EventManager.Instance.SendOnPropertiesPopupStateChanged(enable);
    }

    public void OnCloseButtonClick()
    {
        DisableBacklight();
        Singleton<AudioManager>.Instance.PlaySound("actionPopUp_onCloseClick");
        SetActive(false);
    }

    /// <summary>
    /// Turns off the highlights tied to curIcon: the icon itself, cleared by whichever owner
    /// matches its wearState, then a weapon's ammo, then weapons matching an ammo item. Returns at
    /// once when no icon has been shown yet.
    /// </summary>
    void DisableBacklight()
    {
        if (curIcon == null)
            return;

        switch (curIcon.Item.wearState)
        {
            case WearState.Player:
                // Flag test: true only when every QuickSelect bit is set in WearType, whatever
                // other bits it also carries.
                if ((curIcon.Item.WearType & WearTypes.QuickSelect) == WearTypes.QuickSelect)
                {
                    Inventory.Instance.ChangeItemBacklight(curIcon, false);
                }
                break;
            case WearState.Inventory:
                // While the shop is open it clears inventory highlights instead of the inventory.
                if (Singleton<UIManager>.Instance.ShopActive)
                {
                    Singleton<UIManager>.Instance.DisableShopBacklight(curIcon);
                }
                else
                    Inventory.Instance.ChangeItemBacklight(curIcon, false);
                break;
            case WearState.Bag:
                Singleton<DropBag>.Instance.ChangeItemBacklight(curIcon, false);
                break;
            case WearState.AllBuyItems:
            case WearState.ItemsForBuy:
            case WearState.AllSaleItems:
            case WearState.ItemsForSale:
                Singleton<UIManager>.Instance.DisableShopBacklight(curIcon);
                break;
            default:
                break;
        }

        WeaponItem item = curIcon.Item as WeaponItem;
        if (item != null)
        {
            EventManager.Instance.ItemBacklight(item.Ammo, false);
        }

        ChangeWeaponHighlight(false);
    }
    /// <summary>
    /// Needs a non-null curIcon; here only DisableBacklight calls it, after its null check.
    /// </summary>
    void ChangeWeaponHighlight(bool state)
    {
        AmmoItem ammo = curIcon.Item as AmmoItem;
        if (ammo != null)
        {
            EventManager.Instance.HighllightWeaponForAmmo(ammo, state);
        }
    }

    /// <summary>
    /// DisableBacklight must run before curIcon is replaced so the previous icon's highlights are
    /// cleared, and ResetButtons before setup so no button keeps an earlier handler. UsedItem items
    /// get their own menus for Inventory, Player and AllSaleItems; for an unlisted wearState no
    /// button is set, yet the popup still opens.
    /// </summary>
    public void ShowActions(IconItem icon)
    {
        DisableBacklight();
        curIcon = icon;
        ResetButtons();

        if (icon.Item is UsedItem)
        {
            switch (icon.Item.wearState)
            {
                case WearState.Bag:
                    ShowBagActions();
                    break;
                case WearState.Inventory:
                    ShowInventoryUsableActions();
                    break;
                case WearState.Player:
                    ShowPlayerUsableActions();
                    break;
                case WearState.AllBuyItems:
                    ShowMoveForBuy();
                    break;
                case WearState.AllSaleItems:
                    ShowUsedSaleActions();
                    break;
                case WearState.ItemsForBuy:
                    ShowRemoveFromBuy();
                    break;
                case WearState.ItemsForSale:
                    ShowRemoveFromSell();
                    break;
                default:
                    break;
            }
        }
        else
        {
            switch (icon.Item.wearState)
            {
                case WearState.Bag:
                    ShowBagActions();
                    break;
                case WearState.Inventory:
                    ShowInventoryActions();
                    break;
                case WearState.Player:
                    ShowEqupmentActions();
                    break;
                case WearState.AllBuyItems:
                    ShowMoveForBuy();
                    break;
                case WearState.AllSaleItems:
                    ShowSaleActions();
                    break;
                case WearState.ItemsForBuy:
                    ShowRemoveFromBuy();
                    break;
                case WearState.ItemsForSale:
                    ShowRemoveFromSell();
                    break;
                default:
                    break;
            }
        }
        SetActive(true);
    }
    /// <summary>
    /// Fixed menu for an equipment frame icon: take off and use always; then share when the drop
    /// bag is open, otherwise drop unless the shop is open.
    /// </summary>
    public void ShowEqupmentFrameActions(IconItem icon)
    {
        DisableBacklight();
        curIcon = icon;
        ResetButtons();
        backpackButton.SetupButton(buttonDescription[7], EqupmentTakeOff);
        reload.SetupButton(buttonDescription[6], InventoryUseItem);
        if (Singleton<DropBag>.Instance.isActive)
        {
            shareButton.SetupButton(buttonDescription[9], InventoryTakeOff);
        }
        else
        {
            if (!Singleton<UIManager>.Instance.ShopActive)
            {
                throwButton.SetupButton(buttonDescription[2], InventoryDrop);
            }
        }
        SetActive(true);
    }

    void ResetButtons()
    {
        for (int i = 0; i < button.Length; i++)
        {
            button[i].ResetButton();
        }
    }

    void ShowBagActions()
    {
        backpackButton.SetupButton(buttonDescription[7], BagTake);
    }
    /// <summary>
    /// True only for a WeaponItem whose Ammo count is above zero.
    /// </summary>
    bool WeaponLoaded()
    {
        WeaponItem item = curIcon.Item as WeaponItem;
        return item != null && item.Ammo.Count > 0;
    }

    /// <summary>
    /// Pattern shared by the move handlers: a stack of more than one unit opens the select window
    /// with the move as its response and DisableBacklight as the extra callback, leaving highlight
    /// clearing to that window; otherwise the whole count moves at once, highlights clear and a
    /// sound plays. The popup hides in both cases.
    /// </summary>
    void BagTake()
    {
        StackableItem stack = curIcon.Item as StackableItem;
        if (stack != null && stack.Count > 1)
        {
            PopUpHowMany.Response action = Singleton<DropBag>.Instance.RemoveItemToInventory;
            Singleton<UIManager>.Instance.ShowSelectWindow(action, curIcon, stack.Count, DisableBacklight);
        }
        else
        {
            DisableBacklight();
            Singleton<DropBag>.Instance.RemoveItemToInventory(curIcon, curIcon.Item.Count);
            Singleton<AudioManager>.Instance.PlaySound("moveItem");
        }
        SetActive(false);
    }

    /// <summary>
    /// Three cases: quick-select items, other wearable items in the inventory, and everything else.
    /// Drop is never offered for quest items here; in the second case share is withheld from them
    /// too.
    /// </summary>
    void ShowInventoryActions()
    {
        if ((curIcon.Item.WearType & WearTypes.QuickSelect) == WearTypes.QuickSelect)
        {


            if (curIcon.Item.wearState == WearState.Inventory)
            {
                if (Singleton<Equpment>.Instance.CanPutOnQuickSelect)
                {
                    backpackButton.SetupButton(buttonDescription[0], InventoryWear);
                }
                if (!curIcon.Item.IsQuestItem && !Singleton<DropBag>.Instance.isActive)
                {
                    throwButton.SetupButton(buttonDescription[2], InventoryDrop);
                }
                if (Singleton<DropBag>.Instance.isActive)
                {
                    shareButton.SetupButton(buttonDescription[9], InventoryTakeOff);
                }
            }
            else
            {
                backpackButton.SetupButton(buttonDescription[7], EqupmentTakeOff);
            }
        }
        else if (curIcon.Item.WearType != WearTypes.None && curIcon.Item.wearState == WearState.Inventory)
        {
            WeaponItem item = curIcon.Item as WeaponItem;
            if (item != null)
            {
                // Wear is offered only while the player's WeaponCount is below 2.
                if (Singleton<Player>.Instance.WeaponCount < 2)
                {
                    backpackButton.SetupButton(buttonDescription[0], InventoryWear);
                }
                if (item.Ammo.Count > 0)
                {
                    reload.SetupButton(buttonDescription[1], InventoryUnloadWeapon);
                }
            }
            else
            {
                if (Singleton<Equpment>.Instance.CanPutOn(curIcon.Item.WearType))
                {
                    backpackButton.SetupButton(buttonDescription[0], InventoryWear);
                }
            }
            if (Singleton<DropBag>.Instance.isActive)
            {
                if (!curIcon.Item.IsQuestItem)
                {
                    shareButton.SetupButton(buttonDescription[9], InventoryTakeOff);
                }
            }
            else
            {
                if (!curIcon.Item.IsQuestItem)
                {
                    throwButton.SetupButton(buttonDescription[2], InventoryDrop);
                }
            }
        }
        else
        {
            if (Singleton<DropBag>.Instance.isActive)
            {
                shareButton.SetupButton(buttonDescription[9], InventoryTakeOff);
            }
            else
            {
                if (!curIcon.Item.IsQuestItem)
                {
                    throwButton.SetupButton(buttonDescription[2], InventoryDrop);
                }
            }
        }
    }
    void InventoryWear()
    {
        DisableBacklight();
        Singleton<Equpment>.Instance.AddItem(curIcon);
        SetActive(false);
    }
    /// <summary>
    /// The cast relies on this handler being wired only when curIcon holds a WeaponItem. Unload
    /// returns the removed ammo, which gets a new inventory icon.
    /// </summary>
    void InventoryUnloadWeapon()
    {
        WeaponItem item = (WeaponItem)curIcon.Item;
        AmmoItem ammo = item.Unload();
        Inventory.Instance.CreateIcon(ammo, false);
        Singleton<AudioManager>.Instance.PlaySound("unloadWeapon");
        DisableBacklight();
        SetActive(false);
    }
    /// <summary>
    /// Moves the item from the inventory into the drop bag, following the BagTake pattern.
    /// </summary>
    void InventoryTakeOff()
    {
        StackableItem stack = curIcon.Item as StackableItem;
        if (stack != null && stack.Count > 1)
        {
            PopUpHowMany.Response action = Singleton<DropBag>.Instance.AddItemFromInventory;
            Singleton<UIManager>.Instance.ShowSelectWindow(action, curIcon, stack.Count, DisableBacklight);
        }
        else
        {
            DisableBacklight();
            Singleton<DropBag>.Instance.AddItemFromInventory(curIcon, curIcon.Item.Count);
            Singleton<AudioManager>.Instance.PlaySound("moveItem");
        }
        SetActive(false);
    }
    /// <summary>
    /// The lambda fits Inventory.DropItem's three-argument call to the two-argument select-window
    /// response, always passing false; no sound is played on this path.
    /// </summary>
    void InventoryDrop()
    {
        StackableItem stack = curIcon.Item as StackableItem;
        if (stack != null && stack.Count > 1)
        {
            PopUpHowMany.Response action = (item, count) =>
            {
                Inventory.Instance.DropItem(item, count, false);
            };
            Singleton<UIManager>.Instance.ShowSelectWindow(action, curIcon, stack.Count, DisableBacklight);
        }
        else
        {
            DisableBacklight();
            Inventory.Instance.DropItem(curIcon, curIcon.Item.Count, false);
        }
        SetActive(false);
    }

    /// <summary>
    /// Menu for non-usable equipped items: take off always; drop only when neither shop nor drop
    /// bag is open and the item is not a quest item; unload when WeaponLoaded.
    /// </summary>
    void ShowEqupmentActions()
    {
        backpackButton.SetupButton(buttonDescription[7], EqupmentTakeOff);
        if (!Singleton<UIManager>.Instance.ShopActive && !Singleton<DropBag>.Instance.isActive && !curIcon.Item.IsQuestItem)
        {
            throwButton.SetupButton(buttonDescription[2], EqupmentDrop);
        }
        if (WeaponLoaded())
        {
            reload.SetupButton(buttonDescription[1], EqupmentUnloadWeapon);
        }
    }
    /// <summary>
    /// Non-quick-select items leave through a callback handed to Equpment.RemoveItem, which adds
    /// the icon for sale while the shop is open or repositions it in the inventory otherwise;
    /// quick-select items just get their wearState set and no callback. The callback captures icon,
    /// not curIcon, so it still targets this item if the popup is reopened on another icon before
    /// it runs.
    /// </summary>
    void EqupmentTakeOff()
    {
        DisableBacklight();

        Action action = null;
        IconItem icon = curIcon;
        if (Singleton<UIManager>.Instance.ShopActive)
        {
            if ((curIcon.Item.WearType & WearTypes.QuickSelect) != WearTypes.QuickSelect)
            {
                action = () =>
                {
                    Singleton<UIManager>.Instance.AddForSale(icon);
                    UpdatePopUpButton();
                };
            }
            else
            {
                curIcon.Item.wearState = WearState.AllSaleItems;
            }
        }
        else
        {
            if ((curIcon.Item.WearType & WearTypes.QuickSelect) != WearTypes.QuickSelect)
            {
                action = () =>
                {
                    Inventory.Instance.UpdateIconPosition(icon);
                    UpdatePopUpButton();
                };
            }
            else
            {
                curIcon.Item.wearState = WearState.Inventory;
            }
        }

        Singleton<Equpment>.Instance.RemoveItem(curIcon, action);

        SetActive(false);
    }
    /// <summary>
    /// Offers wear on button[1] only while the popup is open, the current item has a WearType, is a
    /// weapon, and fewer than two weapons are equipped. It reads curIcon at call time, which may
    /// already be a different icon.
    /// </summary>
    void UpdatePopUpButton()
    {
        if (!isActive)
            return;
        if (curIcon.Item.WearType == WearTypes.None)
            return;
        WeaponItem weapon = curIcon.Item as WeaponItem;
        if (weapon != null && Singleton<Player>.Instance.WeaponCount < 2)
        {
            button[1].SetupButton(buttonDescription[0], InventoryWear);
        }
    }
    void EqupmentDrop()
    {
        DisableBacklight();
        Singleton<Equpment>.Instance.DropItem(curIcon);
        SetActive(false);
    }
    /// <summary>
    /// Highlights clear before Unload; the returned ammo goes to the sell list while the shop is
    /// open, otherwise to the inventory.
    /// </summary>
    void EqupmentUnloadWeapon()
    {
        DisableBacklight();

        WeaponItem item = (WeaponItem)curIcon.Item;
        AmmoItem ammo = item.Unload();
        if (Singleton<UIManager>.Instance.ShopActive)
        {
            Singleton<UIManager>.Instance.CreateSellIcon(ammo);
        }
        else
        {
            Inventory.Instance.CreateIcon(ammo, false);
        }
        Singleton<AudioManager>.Instance.PlaySound("unloadWeapon");
        SetActive(false);
    }

    /// <summary>
    /// Menu for usable inventory items. Quick-select ones get wear when a quick-select slot is
    /// free, use, and share or drop, and quest items keep only share when the bag is open. Other
    /// usable items get use from entry 4 instead of 6, plus take off.
    /// </summary>
    void ShowInventoryUsableActions()
    {
        if ((curIcon.Item.WearType & WearTypes.QuickSelect) == WearTypes.QuickSelect)
        {
            if (curIcon.Item.wearState == WearState.Inventory)
            {
                if (Singleton<Equpment>.Instance.CanPutOnQuickSelect)
                {
                    if (!curIcon.Item.IsQuestItem)
                        backpackButton.SetupButton(buttonDescription[0], InventoryWear);
                }
                if (!curIcon.Item.IsQuestItem)
                {
                    reload.SetupButton(buttonDescription[6], InventoryUseItem);
                }
                if (Singleton<DropBag>.Instance.isActive)
                {
                    shareButton.SetupButton(buttonDescription[9], InventoryTakeOff);
                }
                else
                {
                    if (!curIcon.Item.IsQuestItem)
                    {
                        throwButton.SetupButton(buttonDescription[2], InventoryDrop);
                    }
                }
            }
            else
            {
                if (!curIcon.Item.IsQuestItem)
                {
                    reload.SetupButton(buttonDescription[6], InventoryUseItem);
                }
                if (Singleton<DropBag>.Instance.isActive)
                {
                    shareButton.SetupButton(buttonDescription[9], InventoryTakeOff);
                }
                else
                {
                    if (!curIcon.Item.IsQuestItem)
                    {
                        throwButton.SetupButton(buttonDescription[2], InventoryDrop);
                    }
                }
            }
        }
        else
        {
            if (!curIcon.Item.IsQuestItem)
            {
                reload.SetupButton(buttonDescription[4], InventoryUseItem);
            }
            backpackButton.SetupButton(buttonDescription[7], EqupmentTakeOff);
        }
    }
    /// <summary>
    /// The popup stays open after use so the item can be used again; it closes only when Count
    /// reaches 0. Example: from Count 2 a use leaving 1 keeps the menu, and a later use reaching 0
    /// clears highlights and hides it.
    /// </summary>
    void InventoryUseItem()
    {
        ((UsedItem)curIcon.Item).UseItem();
        if (curIcon.Item.Count == 0)
        {
            DisableBacklight();
            SetActive(false);
        }
    }
    void ShowPlayerUsableActions()
    {
        reload.SetupButton(buttonDescription[6], InventoryUseItem);
        backpackButton.SetupButton(buttonDescription[7], EqupmentTakeOff);
    }

    void ShowMoveForBuy()
    {
        backpackButton.SetupButton(buttonDescription[8], MoveForBuy);
    }
    /// <summary>
    /// Same pattern as BagTake, moving the item into the buy list.
    /// </summary>
    void MoveForBuy()
    {
        StackableItem stack = curIcon.Item as StackableItem;
        if (stack != null && stack.Count > 1)
        {
            PopUpHowMany.Response action = Singleton<UIManager>.Instance.MoveForBuy;
            Singleton<UIManager>.Instance.ShowSelectWindow(action, curIcon, stack.Count, DisableBacklight);
        }
        else
        {
            DisableBacklight();
            Singleton<UIManager>.Instance.MoveForBuy(curIcon, curIcon.Item.Count);
            Singleton<AudioManager>.Instance.PlaySound("moveForBuy");
        }
        SetActive(false);
    }

    /// <summary>
    /// Menu for non-usable items in the sale listing: sell unless a quest item; for items with any
    /// LeftHand or RightHand bit, wear while fewer than two weapons are equipped and unload a
    /// loaded WeaponItem; other items get wear if the equipment accepts their WearType.
    /// </summary>
    void ShowSaleActions()
    {
        if (!curIcon.Item.IsQuestItem)
        {
            shareButton.SetupButton(buttonDescription[8], MoveForSale);
        }
        if ((curIcon.Item.WearType & (WearTypes.LeftHand | WearTypes.RightHand)) != WearTypes.None)
        {
            if (Singleton<Player>.Instance.WeaponCount < 2)
            {
                backpackButton.SetupButton(buttonDescription[0], WearSaleItem);
            }
            WeaponItem item = curIcon.Item as WeaponItem;
            if (item != null && item.Ammo.Count > 0)
            {
                reload.SetupButton(buttonDescription[1], UnloadSaleWeapon);
            }
        }
        else
        {
            if (Singleton<Equpment>.Instance.CanPutOn(curIcon.Item.WearType))
            {
                backpackButton.SetupButton(buttonDescription[0], WearSaleItem);
            }
        }
    }
    /// <summary>
    /// Usable sale items always get sell and use; wear is added only for quick-select items while a
    /// quick-select slot is free.
    /// </summary>
    void ShowUsedSaleActions()
    {
        if ((curIcon.Item.WearType & WearTypes.QuickSelect) == WearTypes.QuickSelect)
        {
            if (curIcon.Item.wearState == WearState.AllSaleItems)
            {
                if (Singleton<Equpment>.Instance.CanPutOnQuickSelect)
                {
                    backpackButton.SetupButton(buttonDescription[0], WearSaleItem);
                }
            }
        }
        shareButton.SetupButton(buttonDescription[8], MoveForSale);
        reload.SetupButton(buttonDescription[6], InventoryUseItem);
    }
    /// <summary>
    /// A delegate combined with += invokes its targets in order, so the chosen count first updates
    /// quick select and then moves the item to the sell list; the single-unit path calls both in
    /// the same order.
    /// </summary>
    void MoveForSale()
    {
        StackableItem stack = curIcon.Item as StackableItem;
        if (stack != null && stack.Count > 1)
        {
            PopUpHowMany.Response action = Singleton<Equpment>.Instance.UpdateQuickSelect;
            action += Singleton<UIManager>.Instance.MoveForSell;

            Singleton<UIManager>.Instance.ShowSelectWindow(action, curIcon, stack.Count, DisableBacklight);
        }
        else
        {
            DisableBacklight();
            Singleton<Equpment>.Instance.UpdateQuickSelect(curIcon, curIcon.Item.Count);
            Singleton<UIManager>.Instance.MoveForSell(curIcon, curIcon.Item.Count);
            Singleton<AudioManager>.Instance.PlaySound("moveForSell");
        }
        SetActive(false);
    }
    void WearSaleItem()
    {
        DisableBacklight();
        Singleton<Equpment>.Instance.AddItem(curIcon);
        SetActive(false);
    }
    /// <summary>
    /// Ends through OnCloseButtonClick, so the close sound plays and highlights clear as if the
    /// user had closed the popup.
    /// </summary>
    void UnloadSaleWeapon()
    {
        WeaponItem item = (WeaponItem)curIcon.Item;
        AmmoItem ammo = item.Unload();
        Singleton<UIManager>.Instance.CreateSellIcon(ammo);
        OnCloseButtonClick();
    }

    void ShowRemoveFromBuy()
    {
        backpackButton.SetupButton(buttonDescription[9], RemoveFromBuy);
    }
    /// <summary>
    /// Same pattern as BagTake, taking the item back out of the buy list.
    /// </summary>
    void RemoveFromBuy()
    {
        StackableItem stack = curIcon.Item as StackableItem;
        if (stack != null && stack.Count > 1)
        {
            PopUpHowMany.Response action = Singleton<UIManager>.Instance.RemoveFromBuy;
            Singleton<UIManager>.Instance.ShowSelectWindow(action, curIcon, stack.Count, DisableBacklight);
        }
        else
        {
            DisableBacklight();
            Singleton<UIManager>.Instance.RemoveFromBuy(curIcon, curIcon.Item.Count);
            Singleton<AudioManager>.Instance.PlaySound("removeFromBuy");
        }
        SetActive(false);
    }
    void ShowRemoveFromSell()
    {
        backpackButton.SetupButton(buttonDescription[7], RemoveFromSell);
    }
    /// <summary>
    /// Same pattern as BagTake, taking the item back out of the sell list.
    /// </summary>
    void RemoveFromSell()
    {
        StackableItem stack = curIcon.Item as StackableItem;
        if (stack != null && stack.Count > 1)
        {
            PopUpHowMany.Response action = Singleton<UIManager>.Instance.RemoveFromSell;
            Singleton<UIManager>.Instance.ShowSelectWindow(action, curIcon, stack.Count, DisableBacklight);
        }
        else
        {
            DisableBacklight();
            Singleton<UIManager>.Instance.RemoveFromSell(curIcon, curIcon.Item.Count);
            Singleton<AudioManager>.Instance.PlaySound("removeFromSell");
        }
        SetActive(false);
    }

    /// <summary>
    /// Items not on the player keep their highlight until the properties window runs the
    /// DisableBacklight callback it receives; equipped items lose it at once.
    /// </summary>
    void ShowItemProperties()
    {
        if (curIcon.Item.wearState != WearState.Player)
        {
            Singleton<UIManager>.Instance.ShowPropertiesWindow(curIcon.Item, DisableBacklight);
        }
        else
        {
            DisableBacklight();
            Singleton<UIManager>.Instance.ShowPropertiesWindow(curIcon.Item, null);
        }
        Singleton<AudioManager>.Instance.PlaySound("onShowItemProperties");
    }


}
