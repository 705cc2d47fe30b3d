/*
 * Turns a trigger collider into a hazard that acts on players while they stand in it. Every
 * injuryTime seconds it adds radiation or toxicity, depending on its damage type, and deals
 * damage. OnTriggerEnter and OnTriggerExit keep the list of players inside, notify each player's
 * radiation handler in radiation zones and fire the presence events. The first entry starts
 * UpdateZone, which applies the effects on each tick until the list is empty. A damaging tick also
 * plays a temporary copy of the sound source and fires onDamage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class DamageZone : MonoBehaviour
{
    public float Value
    {
        get
        {
            return power;
        }
    }
    [SerializeField]
    private float power = 1f;

    [SerializeField]
    private float injuryTime = 1f;
    [SerializeField]
    private float damage = 1.0f;
    [SerializeField]
    private UnityEvent onHasPlayers;
    [SerializeField]
    private UnityEvent onNoPlayers;
    [SerializeField]
    private UnityEvent onDamage;
    private List<Player> playerList = new List<Player>();
    [SerializeField]
    private AudioSource damageAudioSource;
    [SerializeField]
    private DamageInfo.DamageType damageType;
    public DamageInfo.DamageType DamageType
    {
        get
        {
            return damageType;
        }
    }
    private bool active;

    private void Start()
    {
        // Forced to be a trigger so players walk through it and produce the enter and exit
        // callbacks.
        GetComponent<Collider>().isTrigger = true;
        active = false;
    }
    private void RemovePlayer(Player player)
    {
        playerList.Remove(player);
    }
    private void OnTriggerEnter(Collider other)
    {
        // Only a non-trigger collider on layer 30 counts, so trigger colliders on the player
        // object do not register.
        if (other.gameObject.layer == LayerHelper.PLAYERLAYER && !other.isTrigger)
        {
            Player player = other.GetComponent<Player>();
            if (player != null)
            {
                playerList.Add(player);
                if (damageType == DamageInfo.DamageType.Radiation)
                {
                    player.RadiationHandler.OnEnterRadiationField();
                }
                // active stops a second coroutine from starting while one is running.
                if (!active)
                {
                    StartCoroutine(UpdateZone());
                }
                onHasPlayers.Invoke();
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == LayerHelper.PLAYERLAYER && !other.isTrigger)
        {
            Player player = other.GetComponent<Player>();
            if (player != null)
            {
                playerList.Remove(player);
                if (playerList.Count == 0)
                {
                    onNoPlayers.Invoke();
                }
                if (damageType == DamageInfo.DamageType.Radiation)
                {
                    player.RadiationHandler.OnExitRadiationField();
                }
            }
        }
    }

    private IEnumerator UpdateZone()
    {
        DamageInfo damageObject = new DamageInfo(0f, null, damageType);
        active = true;
        WaitForSeconds delay = new WaitForSeconds(injuryTime);
        // Each tick waits injuryTime before applying effects, so a player who leaves sooner
        // receives nothing.
        while (playerList.Count > 0)
        {
            // While a level is loading, ticks pass with no effects.
            if (SceneLoadManager.Instance.LevelLoading)
            {
                yield return delay;
            }
            else
            {
                yield return delay;
                bool zeroDamage = Mathf.Approximately(damage, 0f);
                for (int i = 0; i < playerList.Count; i++)
                {
                    // Dead players are dropped from the list and receive nothing.
                    if (playerList[i].FPPlayer.Dead.Active)
                    {
                        playerList.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        if (damageType == DamageInfo.DamageType.Radiation)
                        {
                            // The dose per tick is rate times interval: power 2 with injuryTime
                            // 0.5 adds 1 per tick, which is 2 per second.
                            playerList[i].RadiationHandler.Irradiate(power * injuryTime);
                        }
                        else if (damageType == DamageInfo.DamageType.Chemical)
                        {
                            playerList[i].ToxicityHandler.AddToxicity(power * injuryTime);
                        }
                        // Radiation and toxicity still apply when damage is zero. Only health
                        // damage and its sound and event are skipped, and the same happens for
                        // negative damage.
                        if (zeroDamage) continue;
                        damageObject.Damage = damage * injuryTime;
                        if (damage > 0f)
                        {
                            playerList[i].DamageHandler.Damage(damageObject);
                            if (damageAudioSource)
                            {
                                StartCoroutine(PlayDamageSound(damageAudioSource));
                            }
                            onDamage.Invoke();
                        }
                    }
                }

            }


        }
        active = false;
    }
    private IEnumerator PlayDamageSound(AudioSource original)
    {
        // A copy plays, so overlapping hits each get their own sound, and each copy is destroyed
        // when it finishes.
        AudioSource source = Instantiate(original, transform.position, transform.rotation);
        source.Play();
        // Waits for playback to start before waiting for it to end.
        while (!source.isPlaying)
        {
            yield return null;
        }
        while (source.isPlaying)
        {
            yield return null;
        }
        Destroy(source.gameObject);
    }
}
