/*
 * Minigun that spins its barrels before firing. Use(true) activates the Barrels component and
 * starts a coroutine that waits until the barrels report ready, then fires through the machine-gun
 * logic. Use(false) stops that wait and ceases fire at once.
 */
using System.Collections;
using UnityEngine;

public class MiniGun : MachineGun
{
    private Coroutine waitForBarrelsCoroutine;
    private Barrels barrels;
    public Barrels Barrels
    {
        get
        {
            // Looks up the Barrels component among the children on first access and caches it.
            if(barrels == null)
            {
                barrels = GetComponentInChildren<Barrels>();
            }
            return barrels;
        }
    }

    public override void Use(bool enable)
    {
        Barrels.IsActive = enable;
        if (enable)
        {
            // Each Use(true) starts a new wait, and firing begins only once Barrels.IsReady is
            // true.
            waitForBarrelsCoroutine = StartCoroutine(WaitWhenBarrelsWillBeReady());
        }
        else
        {
            if (waitForBarrelsCoroutine != null)
            {
                StopCoroutine(waitForBarrelsCoroutine);
            }
            waitForBarrelsCoroutine = null;
            base.Use(false);
        }
    }

    private IEnumerator WaitWhenBarrelsWillBeReady()
    {
        while (!Barrels.IsReady)
        {
            yield return null;
        }
        base.Use(true);
    }
}
