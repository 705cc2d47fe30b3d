/*
 * Melee weapon whose animation calls Attack with "Attack A" or "Attack B". Each call opens a timed
 * damage window after a delay. While a window is open, Update sphere-casts forward each frame, and
 * the first collider hit goes to Hit. Hit applies the attack's damage, adjusted by any
 * IDamageModifier on the target, and plays a hit sound. It then stops every coroutine on this
 * component and closes the window, so a swing deals damage at most once. Update also re-rolls the
 * animator's random attack index every frame.
 */
using System.Collections;
using UnityEngine;
using Sensors;

public class MelleWeapon : Weapon
{
    private DamageSensorDataProvider damageSensorDataProvider;
    [SerializeField]
    private AudioClip defaultHitSound;
    private enum AttackType
    {
        None,
        AttackA,
        AttackB,
    }

    [Space(30)]
    [SerializeField]
    private Transform sphereCastPosition;
    [SerializeField]
    private LayerMask hitMask;

    [SerializeField]
    private int maxRandomPosition = 1;
    [SerializeField]
    private int maxRandomAttack = 3;

    [SerializeField]
    private float attackALength = 0.2f;
    [SerializeField]
    private float attackADelay = 0.2f;
    [SerializeField]
    private float attackADamage = 30;

    [Space(30)]
    [SerializeField]
    private float attackBLength = 0.2f;
    [SerializeField]
    private float attackBDelay = 0.2f;
    [SerializeField]
    private float attackBDamage = 25;

    [SerializeField]
    private float sphereSize = 0.5f;
    [SerializeField]
    private float castLenght = 1f;

    private static readonly string attackA = "Attack A";
    private static readonly string attackB = "Attack B";

    /// <summary>
    /// Shared between the attack coroutines, Update and Hit; None means no damage window is open.
    /// </summary>
    private AttackType currentAttackType;
    #region Initial methods
    private void Start()
    {
        damageSensorDataProvider = GetComponentInParent<DamageSensorDataProvider>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        UpdateRandom();
    }

    protected void UpdateRandom()
    {
        // Random.Range with int arguments excludes the maximum, so the +1 makes it inclusive;
        // maxRandomPosition 1 yields 0 or 1.
        m_animator.SetInteger(WeaponAnimationParameters.RandomPositionHash, Random.Range(0, maxRandomPosition + 1));
    }

    protected void UpdateRandomAttack()
    {
        m_animator.SetInteger(WeaponAnimationParameters.RandomAttackHash, Random.Range(0, maxRandomAttack + 1));
    }

    protected override void InitAudio()
    { }
    #endregion
    #region Control methods
    public override void Use(bool enable)
    {
        m_animator.SetBool(WeaponAnimationParameters.FireTrigger, enable);
        isUsing = enable;
    }

    public void Attack(string attackName)
    {
        // Names other than the two attack strings are ignored.
        if(attackName == attackA)
        {
            StartCoroutine(DoAttackA());
        }
        else if(attackName == attackB)
        {
            StartCoroutine(DoAttackB());
        }
    }

    private IEnumerator DoAttackA()
    {
        // With the defaults, the window opens 0.2 s after the call and closes 0.2 s later.
        yield return new WaitForSeconds(attackADelay);
        currentAttackType = AttackType.AttackA;
        yield return new WaitForSeconds(attackALength);
        currentAttackType = AttackType.None;
    }

    private IEnumerator DoAttackB()
    {
        yield return new WaitForSeconds(attackBDelay);
        currentAttackType = AttackType.AttackB;
        yield return new WaitForSeconds(attackBLength);
        currentAttackType = AttackType.None;
    }

    public void Hit(Collider other)
    {
        if (currentAttackType == AttackType.None)
        {
            return;
        }
        // Stops the pending window-close and any other coroutine running on this component, so a
        // second window started earlier cannot deal damage again.
        StopAllCoroutines();
        var destroyable = other.GetComponent<IDestroyable>();
        var damage = currentAttackType == AttackType.AttackA ? attackADamage : attackBDamage;
        if(destroyable != null)
        {
            IDamageModifier modifier = other.GetComponent<IDamageModifier>();
            if(modifier != null)
            {
                // The modifier replaces the base damage; for example, 30 with a multiplier of 2
                // becomes 60.
                damage = modifier.ModifyDamage(damage);
            }
            destroyable.GetDamage(damage, transform.forward, damageSensorDataProvider);
        }
        var clip = defaultHitSound;

        // An overrider on the struck object replaces the default clip, even when its clip is null,
        // in which case no sound plays.
        var sound = other.GetComponent<HitSoundOverrider>();
        if(sound != null)
        {
            clip = sound.Clip;
        }

        if(clip != null)
        {
            SoundPlayer.PlaySound(clip, 0, 1f);
        }
        currentAttackType = AttackType.None;
    }

    protected void Update()
    {
        if(currentAttackType != AttackType.None)
        {
            RaycastHit hit;
            Ray ray = new Ray(sphereCastPosition.position, sphereCastPosition.forward);
            // Casts a sphere of radius sphereSize along the forward axis for castLenght units,
            // ignoring trigger colliders.
            if (Physics.SphereCast(ray, sphereSize, out hit, castLenght, hitMask.value, QueryTriggerInteraction.Ignore))
            {
                Hit(hit.collider);
            }
        }

        UpdateRandomAttack();
    }
    #endregion
    #region Ammo
    protected override void UpdateAmmo()
    {
        // A melee weapon has no bullets, so the bullet view is cleared.
        holder.RemoveBulletsView();
    }
    #endregion
}
