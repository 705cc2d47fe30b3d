/*
 * Describes a fast-travel location on the global map. After the item database is ready, it loads
 * its open and visibility flags from saves keyed by the teleport's scene path and tag. When the
 * map character walks into an open point, the character is stopped and the transfer dialogue is
 * shown; confirming runs the teleport, and cancelling restores movement. OpenLocation makes a
 * point visible and queues that flag for the next game save. Each change raises the static rebuild
 * event so the fast-travel list refreshes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Localization;

public class GlobalMapEntryPoint : MonoBehaviour {
    [SerializeField]
    private Transform destianationPoint;

    public Texture2D Image
    {
        get
        {
            return GetComponent<Teleport>().Image;
        }
    }

    public Transform DestianationPoint
    {
        get
        {
            // Without an assigned destination, the point's own transform is the destination.
            if(destianationPoint == null)
                return transform;

            return destianationPoint;
        }
    }

    private static UnityEvent onRebuildOpenLocationsList = new UnityEvent();
    public static UnityEvent OnRebuildOpenLocationsList{get{return onRebuildOpenLocationsList;}}

    private bool isOpen;
    public bool IsOpen{get{return isOpen;}}
    [SerializeField]
    private LocalizedStringBundle pointName;

    [SerializeField]
    private LocalizedStringBundle description;

    public LocalizedStringBundle PointName{get{return pointName;} }
    public LocalizedStringBundle Description{get{return description;}}

    private bool isVisible;
    public bool IsVisible
    {
        get
        {
            return isVisible;
        }
    }

    [SerializeField]
    private bool isOpenByDefault = true;
    private IEnumerator Start ()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        while(!ItemDatabase.Instance.Ready)
            yield return wait;

        Teleport teleport = GetComponent<Teleport>();
        if(teleport && teleport.Transfer.UseTag)
        {
            // This key matches the one GlobalMapEntryPointOpenStateChanger writes, so state set by
            // a trigger elsewhere decides whether this point is open.
            string key = teleport.Transfer.Scene.ScenePath + teleport.Transfer.Tag;
            if(PlayerSaveManager.HasKey(key))
                isOpen = PlayerSaveManager.LoadSave<bool>(key);
            else
                isOpen = isOpenByDefault;

            string visibleTag = teleport.Transfer.Scene.ScenePath + teleport.Transfer.Tag + " visibility state";
            if(PlayerSaveManager.HasKey(visibleTag))
            {
                isVisible = PlayerSaveManager.LoadSave<bool>(visibleTag);
                // The list is rebuilt only when a saved visibility flag was found; otherwise the
                // point stays hidden.
                OnRebuildOpenLocationsList.Invoke();
            }
            else
            isVisible = false;
        }
    }


    public void OpenLocation()
    {
        isVisible = true;

        Teleport teleport = GetComponent<Teleport>();

        // The saver holds its key and value, and subscribes itself, so it writes once on the next
        // game save.
        OpenLocationStateSaver saver = new OpenLocationStateSaver();
        saver.id = teleport.Transfer.Scene.ScenePath + teleport.Transfer.Tag + " visibility state" ;
        saver.state = isVisible;

        EventManager.Instance.OnSaveGame += saver.Save;
        // A level reload before any save detaches the saver without writing.
        EventManager.Instance.OnLevelReloadStart += saver.Unsubscribe;

        OnRebuildOpenLocationsList.Invoke();
    }

    /// <summary>
    /// A one-shot save subscription: Save writes and then unsubscribes, and Unsubscribe alone drops
    /// it unwritten.
    /// </summary>
    private class OpenLocationStateSaver
    {
        public string id;

        public bool state;

        public void Unsubscribe()
        {
            EventManager.Instance.OnSaveGame -= Save;
            EventManager.Instance.OnLevelReloadStart -= Unsubscribe;
        }

        public void Save() 
        {
            PlayerSaveManager.AddSave(id, state);
            Unsubscribe();
        }
    }

    void OnDrawGizmos ()
    {
        Color c = Color.green;
        c.a = .5f;
        Gizmos.color = c;
        // The matrix makes the unit cube follow the point's position, rotation and scale.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawCube(Vector3.zero, Vector3.one);
    }

    void OnTriggerEnter (Collider other) 
    {
        if(!isOpen)
            return;

        GlobalMapCharacter character = other.GetComponent<GlobalMapCharacter>();

        if(character == null)
            return;	

        GlobalMapTransferDialogue dialogue = FindObjectOfType<GlobalMapTransferDialogue>();

        if(dialogue == null)
            return;

        character.OnEnterEntryPoint();

        // Confirming starts LoadLevel, and cancelling only unlocks the character.
        dialogue.Show(this, () => StartCoroutine(LoadLevel()), () => character.RestoreMovement());

        OnRebuildOpenLocationsList.Invoke();
    }

    private IEnumerator LoadLevel()
    {
        // The teleport waits one frame before running.
        yield return null;

        Teleport teleport = GetComponent<Teleport>();

        if (!teleport)
            yield break;

        teleport.OnUse(Player.Instance);
    }
}
