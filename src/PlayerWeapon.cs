/*
 * Manages the player's two weapon slots: a private WeaponIndex holds the Weapon components and the
 * selected slot, while PlayerWeapon spawns weapon objects from inventory items and routes fire,
 * reload, zoom and movement input to the selected one. The selected index is restored from
 * PlayerSaveManager when the index is built and written back on EventManager's OnSaveGame. Init
 * must be called with the Player before CreateWeapon or EquipWeapon, which read its first-person
 * handler and camera. Change runs as a coroutine that waits for the current weapon's put-away
 * animation, and sets ChangeWeaponNow meanwhile so CanSetWeapon refuses an overlapping switch.
 */
using System;
using System.Collections;
using UnityEngine;

public class PlayerWeapon : MonoBehaviour
{
    /// <summary>
    /// Relayed from the index, which raises it from SetIndex; Next moves the selection without
    /// raising it.
    /// </summary>
    public event Action SelectedWeaponChanged;

    private const string activeWeapon = "selectedWeaponIndex";

    private Player m_player;
    private WeaponIndex weaponIndex;

    public Weapon UsedWeapon { get { return weaponIndex.Used; } }
    public int WeaponCount { get { return weaponIndex.WeaponCount; } }
    /// <summary>
    /// True while Change runs; CanSetWeapon reads it to block a second switch.
    /// </summary>
    public bool ChangeWeaponNow { private set; get; }
    public bool HideWeaponNow { private set; get; }

    /// <summary>
    /// Unity calls Awake before OnEnable on the same object, so the index exists when OnEnable
    /// subscribes to it. Without a saved key nothing is selected (-1).
    /// </summary>
    private void Awake()
    {
        if (PlayerSaveManager.HasKey(activeWeapon))
        {
            weaponIndex = new WeaponIndex(2, PlayerSaveManager.LoadSave<int>(activeWeapon));
        }
        else
        {
            weaponIndex = new WeaponIndex(2);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Y))
        {
            weaponIndex.Clear();
        }
    }

    private void InvokeSelectedWeaponChanged()
    {
        if (SelectedWeaponChanged != null)
        {
            SelectedWeaponChanged.Invoke();
        }
    }

    private void OnEnable()
    {
        EventManager.Instance.OnSaveGame += SaveSelectedWeaponIndex;
        // Each subscription here is removed in OnDisable, so enable/disable cycles do not stack
        // handlers.
        weaponIndex.SelectedWeaponChanged += InvokeSelectedWeaponChanged;
    }

    private void OnDisable()
    {
        EventManager.Instance.OnSaveGame -= SaveSelectedWeaponIndex;
        weaponIndex.SelectedWeaponChanged -= InvokeSelectedWeaponChanged;
    }

    public void CreateWeaponIndex()
    {
        // Detach from the old index first, or it would keep a handler pointing at this component
        // after being replaced.
        weaponIndex.SelectedWeaponChanged -= InvokeSelectedWeaponChanged;
        if (PlayerSaveManager.HasKey(activeWeapon))
        {
            weaponIndex = new WeaponIndex(2, PlayerSaveManager.LoadSave<int>(activeWeapon));
        }
        else
        {
            weaponIndex = new WeaponIndex(2);
        }
        // When disabled, OnEnable will attach the handler later; subscribing here as well would
        // deliver the event twice.
        if (isActiveAndEnabled)
        {
            weaponIndex.SelectedWeaponChanged += InvokeSelectedWeaponChanged;
        }
    }

    private void SaveSelectedWeaponIndex()
    {
        PlayerSaveManager.AddSave(activeWeapon, weaponIndex.SelectedWeaponIndex);
    }
   
    public void Init(Player player)
    {
        m_player = player;
    }

    /// <summary>
    /// For an item that already records its slot in WeaponItem.currentSlot, puts the weapon into
    /// exactly that slot. If that slot is the selected one the weapon is drawn and its skin shown;
    /// otherwise it plays the equip sound and is deactivated. The source prefab is passed to
    /// IInitializable components one frame later.
    /// </summary>
    public void CreateWeapon(IconItem icon)
    {
        WeaponItem weaponItem = (WeaponItem)icon.Item;
        GameObject weapon = ObjectManager.Instance.GetObject(weaponItem.ModelPath);
        weapon.transform.SetParent(transform, false);

        // After SetParent with worldPositionStays false, this forces the weapon to face exactly as
        // the holder does.
        weapon.transform.rotation = transform.rotation;
       
        Weapon weaponToCreate = weapon.GetComponent<Weapon>();
        weaponToCreate.Initialize(weaponItem, m_player.FPPlayer, m_player.FPCamera);
        weaponIndex.CreateWeapon(weaponToCreate);
        if (UsedWeapon != null && object.Equals(weaponIndex.Used, weaponToCreate))
        {
            weaponToCreate.Retrieve();
            Singleton<UIManager>.Instance.UpdateWeaponSkin(icon.Image.sprite, weaponToCreate);
        }
        else
        {
            weaponToCreate.OnEquip();
            weapon.SetActive(false);
        }
        StartCoroutine(Init(weapon, ObjectManager.Instance.GetPrefab(weaponItem.ModelPath)));
    }

    /// <summary>
    /// Waits one frame, then passes the original prefab to the IInitializable components found in
    /// the weapon's hierarchy.
    /// </summary>
    private IEnumerator Init(GameObject weapon, GameObject original)
    {
        yield return null;
        IInitializable[] initializables = weapon.GetComponentsInChildren<IInitializable>();
        int index = 0;
        while (index < initializables.Length)
        {
            initializables[index].Init(original);
            index ++;
        }
    }

    /// <summary>
    /// Unlike CreateWeapon, takes the first empty slot and records it in the item's currentSlot; if
    /// nothing was selected that slot becomes selected, so the first weapon picked up is drawn at
    /// once.
    /// </summary>
    public void EquipWeapon(IconItem icon)
    {
        WeaponItem item = (WeaponItem)icon.Item;
        GameObject weapon = ObjectManager.Instance.GetObject(item.ModelPath);
        weapon.transform.SetParent(transform, false);

        Weapon weaponToEquip = weapon.GetComponent<Weapon>();

        weaponToEquip.Initialize(item, m_player.FPPlayer, m_player.FPCamera);
        weaponIndex.AddWeapon(weaponToEquip);

        if (UsedWeapon != null && object.Equals(weaponIndex.Used, weaponToEquip))
        {
            weaponToEquip.Retrieve();
            Singleton<UIManager>.Instance.UpdateWeaponSkin(icon.Image.sprite, weaponToEquip);
        }
        else
        {
            weaponToEquip.OnEquip();
            weapon.SetActive(false);
        }
    }

    /// <summary>
    /// A selected weapon that is visible is removed through the put-away animation in
    /// PutAwayWeapon; a selected but hidden one is destroyed straight away. Both paths clear the
    /// selection and take the item out of Equpment.
    /// </summary>
    public void RemoveWeapon(IconItem icon)
    {
        if (UsedWeapon != null && object.ReferenceEquals(UsedWeapon.WeaponItem, icon.Item))
        {
            if (UsedWeapon.gameObject.activeSelf)
            {
                StartCoroutine(PutAwayWeapon(UsedWeapon, icon));
            }
            else
            {
                Destroy(UsedWeapon.gameObject);
                weaponIndex.RemoveWeapon();
                Singleton<UIManager>.Instance.HideWeaponSkin();
                Singleton<UIManager>.Instance.HideAmmoCount();
                Singleton<Equpment>.Instance.RemoveWeapon(icon);
            }
        }
        else
        {
            // A weapon in any other slot is found by item reference; the selection is left as it
            // is.
            Weapon weaponToRemove = weaponIndex.RemoveWeapon(icon.Item);
            if (weaponToRemove)
            {
                weaponToRemove.OnRemove();
                Destroy(weaponToRemove.gameObject);
            }
            Singleton<Equpment>.Instance.RemoveWeapon(icon);
        }
    }

    /// <summary>
    /// Removes without animation. If the item was the selected weapon, selectedWeapon still points
    /// at the now empty slot, so Used returns null afterwards.
    /// </summary>
    public void DropWeapon(IconItem icon)
    {
        if (weaponIndex.Used != null && object.ReferenceEquals(icon.Item, weaponIndex.Used.WeaponItem))
        {
            Singleton<UIManager>.Instance.HideWeaponSkin();
            Singleton<UIManager>.Instance.HideAmmoCount();
            EventManager.Instance.UpdateCrosshair(null);
        }
        Weapon weaponToDrop = weaponIndex.RemoveWeapon(icon.Item);
        if (weaponToDrop != null)
        {
            Destroy(weaponToDrop.gameObject);
        }
    }

    private IEnumerator PutAwayWeapon(Weapon weapon, IconItem icon)
    {
        weapon.OnRemove();
        // The slot is cleared before the animation, so Used is already null while it plays; the
        // object and UI are cleaned up only once PutAway finishes.
        weaponIndex.RemoveWeapon();
        yield return StartCoroutine(weapon.PutAway());
        Destroy(weapon.gameObject);
        Singleton<UIManager>.Instance.HideWeaponSkin();
        Singleton<UIManager>.Instance.HideAmmoCount();
        Singleton<Equpment>.Instance.RemoveWeapon(icon);
        yield return null;
    }

    public void FireWeapon(bool enable)
    {
        // Input is ignored unless a weapon is selected and its object is active, not hidden or put
        // away.
        if (weaponIndex.Used != null && weaponIndex.Used.gameObject.activeSelf)
        {
            weaponIndex.Used.Use(enable);
        }
    }

    public void Reload()
    {
        // The as cast yields null both for weapons without IReloadableWeapon and when nothing is
        // selected, and the && stops before Used.gameObject is read.
        IReloadableWeapon reloadableWeapon = weaponIndex.Used as IReloadableWeapon;
        if (reloadableWeapon != null && weaponIndex.Used.gameObject.activeSelf)
        {
            reloadableWeapon.Reload();
        }
    }

    /// <summary>
    /// Expects a selected weapon. After the put-away animation the weapon is deactivated and marked
    /// InHideState, which Change checks so switching back to it keeps it hidden.
    /// </summary>
    public IEnumerator Hide()
    {
        HideWeaponNow = true;

        weaponIndex.Used.OnRemove();
        yield return StartCoroutine(weaponIndex.Used.PutAway());
        weaponIndex.Used.gameObject.SetActive(false);
        weaponIndex.Used.InHideState = true;
        Singleton<UIManager>.Instance.OnHideWeapon(true, weaponIndex.Used);

        HideWeaponNow = false;
    }

    public void Unhide()
    {
        // Reactivates the object before Retrieve, which sets an Animator trigger on it.
        weaponIndex.Used.gameObject.SetActive(true);
        weaponIndex.Used.Retrieve();
        weaponIndex.Used.InHideState = false;
    }

    /// <summary>
    /// Next moves the selection by index steps, wrapping at the ends; Set jumps to slot index,
    /// where an out-of-range value clears the selection. Afterwards a hidden weapon only has its
    /// skin shown as hidden, a normal one is activated and drawn, and an empty selection hides the
    /// weapon and ammo UI.
    /// </summary>
    public IEnumerator Change(UpdateType update, int index)
    {
        ChangeWeaponNow = true;
        switch (update)
        {
            case UpdateType.Next:
                if (weaponIndex.Used != null)
                {
                    if (weaponIndex.Used.gameObject.activeSelf)
                    {
                        yield return StartCoroutine(weaponIndex.Used.PutAway());
                        weaponIndex.Used.gameObject.SetActive(false);
                        weaponIndex.Next(index);
                    }
                    else
                    {
                        weaponIndex.Next(index);
                    }
                }
                else
                {
                    weaponIndex.Next(index);
                }
                break;
            case UpdateType.Set:
                if (weaponIndex.Used != null)
                {
                    if (weaponIndex.Used.gameObject.activeSelf)
                    {
                        yield return StartCoroutine(weaponIndex.Used.PutAway());
                        weaponIndex.Used.gameObject.SetActive(false);
                        weaponIndex.SetIndex(index);
                    }
                    else
                    {
                        weaponIndex.SetIndex(index);
                    }
                }
                else
                {
                    weaponIndex.SetIndex(index);
                }
                break;
        }

        if (weaponIndex.Used != null)
        {
            if (weaponIndex.Used.InHideState)
            {
                Sprite skin = Singleton<Equpment>.Instance.GetSprite(weaponIndex.Used.WeaponItem);
                if (skin != null)
                {
                    Singleton<UIManager>.Instance.UpdateWeaponSkin(skin, weaponIndex.Used);
                    Singleton<UIManager>.Instance.OnHideWeapon(true, weaponIndex.Used);
                }
            }
            else
            {
                weaponIndex.Used.gameObject.SetActive(true);
                weaponIndex.Used.Retrieve();
                Sprite skin = Singleton<Equpment>.Instance.GetSprite(weaponIndex.Used.WeaponItem);
                if (skin != null)
                {
                    Singleton<UIManager>.Instance.UpdateWeaponSkin(skin, weaponIndex.Used);
                }
            }
        }
        else
        {
            Singleton<UIManager>.Instance.HideWeaponSkin();
            Singleton<UIManager>.Instance.HideAmmoCount();
        }
        ChangeWeaponNow = false;
    }

    /// <summary>
    /// Returns whether zoom was applied, i.e. the selected weapon supports it and is out.
    /// </summary>
    public bool Zoom(bool enable)
    {
        IZoomableWeapon zoomableWeapon = weaponIndex.Used as IZoomableWeapon;
        bool isZoomable = zoomableWeapon != null && weaponIndex.Used.gameObject.activeSelf;
        if (isZoomable)
        {
            zoomableWeapon.Zoom(enable);
        }
        return isZoomable;
    }

    public void Move(float speed)
    {
        if (weaponIndex.Used != null && weaponIndex.Used.gameObject.activeSelf)
        {
            weaponIndex.Used.Move(speed);
        }
    }

    /// <summary>
    /// Acts only on an inactive selected weapon, so one already in hand does not replay its
    /// retrieve animation.
    /// </summary>
    public void Retrive()
    {
        if (weaponIndex.Used != null && !weaponIndex.Used.gameObject.activeSelf)
        {
            weaponIndex.Used.gameObject.SetActive(true);
            weaponIndex.Used.Retrieve();
        }
    }

    /// <summary>
    /// Refuses while a switch runs, when no weapon is owned, or when cellIndex holds the weapon
    /// already in hand; an empty or out-of-range cell is allowed.
    /// </summary>
    public bool CanSetWeapon(int cellIndex)
    {
        if (ChangeWeaponNow)
        {
            return false;
        }

        if (weaponIndex.WeaponCount == 0)
        {
            return false;
        }

        if (weaponIndex.Used != null)
        {
            Weapon findWeapon = weaponIndex.GetWeapon(cellIndex);
            if (object.ReferenceEquals(weaponIndex.Used, findWeapon))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Fixed-size slot array plus a selected slot index, where -1 means none; weaponCount is kept
    /// apart from the array by the add and remove methods, and the decrements stop at zero.
    /// </summary>
    private class WeaponIndex
    {
        public event Action SelectedWeaponChanged;

        private int selectedWeapon = -1;

        private readonly Weapon[] playerWeapon;
        private int weaponCount;

        public WeaponIndex(int size)
        {
            playerWeapon = new Weapon[size];
        }

        public WeaponIndex(int size, int selectedWeaponIndex) : this(size)
        {
            selectedWeapon = selectedWeaponIndex;
            if (SelectedWeaponChanged != null)
            {
                SelectedWeaponChanged.Invoke();
            }
        }

        public int SelectedWeaponIndex { get { return selectedWeapon; } }

        /// <summary>
        /// Null when nothing is selected or the selected slot is empty.
        /// </summary>
        public Weapon Used
        {
            get
            {
                if (selectedWeapon >= 0)
                    return playerWeapon[selectedWeapon];
                return null;
            }
        }

        public int WeaponCount { get { return weaponCount; } }

        public Weapon GetWeapon(int index)
        {
            if (index < 0 || index >= playerWeapon.Length)
            {
                return null;
            }
            return playerWeapon[index];
        }

        public void CreateWeapon(Weapon weapon)
        {
            // Uses the slot stored on the item, overwriting whatever occupies it; the slot must
            // lie within the array.
            playerWeapon[weapon.WeaponItem.currentSlot] = weapon;           
            weaponCount ++;
        }

        public void AddWeapon(Weapon weapon)
        {
            // With slots [gun, null] this gives 1; with [gun, bat] it gives -1 and the weapon is
            // not stored.
            int emptyIndex = Array.FindIndex(playerWeapon, empty => empty == null);

            if (emptyIndex >= 0)
            {
                playerWeapon[emptyIndex] = weapon;
                weapon.WeaponItem.currentSlot = emptyIndex;

                if (selectedWeapon < 0)
                {
                    selectedWeapon = emptyIndex;
                }
                weaponCount ++;
            }
        }

        /// <summary>
        /// Expects the selected slot to hold a weapon; resets that item's currentSlot to -1 and
        /// clears the selection.
        /// </summary>
        public void RemoveWeapon()
        {
            if (selectedWeapon >= 0)
            {
                playerWeapon[selectedWeapon].WeaponItem.currentSlot = -1;
                playerWeapon[selectedWeapon] = null;
                selectedWeapon = -1;
            }

            if (weaponCount > 0)
            {
                weaponCount --;
            }
        }

        /// <summary>
        /// Unlike the overload above, leaves currentSlot and selectedWeapon unchanged.
        /// </summary>
        public Weapon RemoveWeapon(BaseItem item)
        {
            int index = Array.FindIndex(playerWeapon, weapon => weapon != null && object.ReferenceEquals(weapon.WeaponItem, item));
            if (index < 0)
            {
                return null;
            }

            Weapon weaponToRemove = playerWeapon[index];
            playerWeapon[index] = null;
            if (weaponCount > 0)
            {
                weaponCount --;
            }

            return weaponToRemove;
        }

        public void SetIndex(int index)
        {
            if (index < 0 || index >= playerWeapon.Length)
            {
                selectedWeapon = -1;
            }
            else
            {
                selectedWeapon = index;
            }

            if (SelectedWeaponChanged != null)
            {
                SelectedWeaponChanged.Invoke();
            }
        }

        public void Next(int step)
        {
            int nextWeaponIndex = selectedWeapon + step;

            // Wraps to slot 0 past the end and to the last slot before the start instead of taking
            // a modulo. With two slots: selected 1, step 1 gives 2, which becomes 0; selected -1,
            // step -1 gives -2, which becomes 1.
            nextWeaponIndex = (nextWeaponIndex > playerWeapon.Length - 1) ? 0 : ((nextWeaponIndex < 0) ? (playerWeapon.Length - 1) : nextWeaponIndex);

            selectedWeapon = nextWeaponIndex;
        }

        public void Clear()
        {
            Array.Clear(playerWeapon, 0, playerWeapon.Length);
        }
    }

    public enum UpdateType
    {
        Next,
        Set
    }
}
