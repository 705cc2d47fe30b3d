/*
 * Bow weapon driven by animator state events: entering the fire state shoots the current arrow and
 * removes one loaded round, and entering the reload state waits showArrowDelay seconds before
 * loading one round and refreshing the arrow model. Handlers are hooked to EventManager in
 * OnEnable and removed in OnDisable, so a disabled bow ignores animator events.
 */
using System.Collections;
using UnityEngine;

public class Bow : Weapon
{
    [SerializeField]
    private float showArrowDelay;
    [SerializeField]
    protected Transform arrow;

    protected override void OnEnable()
    {
        base.OnEnable();
        EventManager.Instance.OnEnterFireState += OnEnterFireState;
        EventManager.Instance.OnEnterReloadState += OnEnterReloadState;
    }

    protected virtual void OnEnterReloadState(AnimatorStateInfo info)
    {
        StartCoroutine(DoUpdateArrow());
    }

    protected virtual void DoReload()
    {
        holder.ReloadAmmo(1);
    }

    private IEnumerator DoUpdateArrow()
    {
        var time = Time.time;
        // Polls elapsed time every frame instead of using WaitForSeconds, so the reload lands
        // showArrowDelay seconds after the reload state begins.
        while (Time.time - time < showArrowDelay)
        {
            yield return null;
        }
        DoReload();
        UpdateArrow();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        EventManager.Instance.OnEnterFireState -= OnEnterFireState;
        EventManager.Instance.OnEnterReloadState -= OnEnterReloadState;
    }

    protected virtual void OnEnterFireState(AnimatorStateInfo info)
    {
        arrow.GetComponent<Arrow>().Shoot();
        holder.Ammo--;
    }

    protected override void InitAudio()
    { }

    protected virtual void UpdateArrow()
    {
        if(arrow == null || holder == null)
        {
            return;
        }
        // The arrow stays visible only while the player has reserve ammo.
        arrow.gameObject.SetActive(holder.PlayerAmmo.Count > 0);
    }

    public override void Use(bool enable)
    {
        // Firing needs either a reserve round or a loaded round; with neither, the fire bool stays
        // false even when enable is true.
        m_animator.SetBool(WeaponAnimationParameters.FireTrigger, enable && (holder.PlayerAmmo.Count > 0 || holder.Ammo > 0));
    }
}
