/*
 * Canvas inside a worn special item that SpecialItemHolder initializes. It lives outside the
 * item's hierarchy and destroys itself when the holder reports the item taken off.
 */
using UnityEngine;

public class SpecialItemCanvas : MonoBehaviour
{
    private SpecialItemHolder holder;

    private void OnTakeOff()
    {
        // Destroy takes effect at the end of the frame, so removing the listener afterwards still
        // runs.
        Destroy(gameObject);
        if (holder)
        {
            holder.OnItemTakeOff.RemoveListener(OnTakeOff);
        }
    }

    public void Init(SpecialItemHolder holder)
    {
        this.holder = holder;

        holder.OnItemTakeOff.AddListener(OnTakeOff);

        // Detaching makes it a root object, which DontDestroyOnLoad requires, and stops it moving
        // with the camera the item is parented to.
        transform.SetParent(null);
        DontDestroyOnLoad(gameObject);
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        // Handlers such as DetectorText get the holder only after the canvas has been moved.
        IOnSpecialItemCreateHandler[] handlers = GetComponentsInChildren<IOnSpecialItemCreateHandler>();


        for (int i = 0; i < handlers.Length; ++i)
        {
            handlers[i].OnItemCreated(holder);
        }
    }
}
