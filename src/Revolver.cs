/*
 * Controls the revolver's cylinder on top of the shared pistol behaviour. A reload first tells the
 * animator how many rounds to load. Dropping bullets spawns copies of the cylinder's bullet
 * transforms, which slide backward and tumble for one second before being destroyed, while the
 * originals are hidden. Activate shows a hidden bullet again after a delay. Every exit from the
 * reload state adds one round and clears the player's reload flag. The subscription to
 * reload-state entry is made in OnEnable and removed in OnDisable, so a disabled revolver receives
 * no reload events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public class Revolver: Pistol, IOnActivateBulletHandler, IOnDropBulletsHandler
{
    [SerializeField]
    private AudioClip bulletDrop;

    [SerializeField]
    private List<Transform> bullets;

    [SerializeField]
    private float minBulletDropSoundDelay = 0.1f;
    [SerializeField]
    private float maxBulletDropSoundDelay = 0.4f;

    [SerializeField]
    private float shellsMinSpeed = 1;

    [SerializeField]
    private float shellsMaxSpeed = 1.5f;

    [SerializeField]
    private float shellsRotationRange = 10;

    protected override void OnEnable()
    {
        base.OnEnable();

        EventManager.Instance.OnEnterReloadState += OnEnterReloadState;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        EventManager.Instance.OnEnterReloadState -= OnEnterReloadState;
    }

    protected override void Use(Bullet bullet)
    {
        base.Use(bullet);
    }

    /// <summary>
    /// Waits for the delay, then ejects the first count bullets. count must not exceed
    /// bullets.Count, or the indexing throws. Each copy keeps the original's pose and parent so
    /// that it starts exactly where the visible round was.
    /// </summary>
    private IEnumerator DropBullets(int count, float delay)
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < count; ++i)
        {
            GameObject go = Instantiate(bullets[i].gameObject, bullets[i].position, bullets[i].rotation);
            go.transform.SetParent(bullets[i].parent);
            StartCoroutine(UpdateBullet(go));
            Destroy(go, 1);
            bullets[i].gameObject.SetActive(false);

			if (bulletDrop)
			{
				// Each drop sound gets its own random delay between the min and max fields, so
				// several shells are heard at slightly different moments rather than as one hit.
				StartCoroutine(DoPlaySound(bulletDrop, Random.Range(minBulletDropSoundDelay, maxBulletDropSoundDelay)));
			}
		}
    }

    private IEnumerator UpdateBullet(GameObject bullet)
    {
        Vector3 rotationSpeed = new Vector3(
            Random.Range(-shellsRotationRange, shellsRotationRange),
            Random.Range(-shellsRotationRange, shellsRotationRange),
            Random.Range(-shellsRotationRange, shellsRotationRange));


		float speed = Random.Range(shellsMinSpeed, shellsMaxSpeed);

		// The loop ends when Destroy removes the object one second later, because a destroyed
		// Unity object compares equal to null.
		while (bullet != null)
        {
            // Moves against the copy's own forward axis at speed units per second; for example, a
            // speed of 1.2 moves it 1.2 units back over the one-second life.
            bullet.transform.position -= bullet.transform.forward * Time.deltaTime * speed;
            bullet.transform.Rotate(rotationSpeed * Time.deltaTime);

            yield return null;
        }
    }

    public void DropBullets(float delay)
    {
        // Uses holder.ReloadPossibility as the number of bullets to eject.
        StartCoroutine(DropBullets(holder.ReloadPossibility, delay));
    }

    public override void Reload()
    {
        // Sets the count before the base reload runs so the animation knows how many rounds to
        // load.
        m_animator.SetInteger(WeaponAnimationParameters.AmmoToReloadHash, holder.ReloadPossibility);

        base.Reload();
    }

    protected virtual void OnEnterReloadState(AnimatorStateInfo info)
    {
        Singleton<Player>.Instance.FPPlayer.Reload.Active = false;
    }

    protected override void OnExitReloadState()
    {
        // Adds exactly one round each time the reload state is left.
        holder.ReloadAmmo(1);

        Singleton<Player>.Instance.FPPlayer.Reload.Active = false;
    }

    public void Activate(int index, float delay)
    {
        StartCoroutine(ActivateBullet(index, delay));
    }

    /// <summary>
    /// Shows the bullet at index again after the delay; index must be within bullets.
    /// </summary>
    private IEnumerator ActivateBullet(int index, float delay)
    {
        yield return new WaitForSeconds(delay);

        bullets[index].gameObject.SetActive(true);
    }
}
