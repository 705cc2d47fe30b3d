// An enemy's harmful area: players standing in its trigger take damage every injuryTime seconds until it is deactivated.
using System.Collections.Generic;
using UnityEngine;

public class DamageField : MonoBehaviour
{
    [SerializeField]
    private float damage = 10f;
    [SerializeField]
    private float injuryTime = 1f;
    [SerializeField]
    private DamageInfo.DamageType damageType = DamageInfo.DamageType.Physical;

    /// <summary>
    /// Players currently inside the trigger, each kept once.
    /// </summary>
    private readonly List<Player> players = new List<Player>();
    private bool active = true;
    private float timer;

    public void Deactivate()
    {
        active = false;
        players.Clear();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Other trigger colliders are ignored, and nothing is added after Deactivate.
        if (!active || other.isTrigger)
            return;

        Player player = other.GetComponent<Player>();
        if (player != null && !players.Contains(player))
            players.Add(player);
    }

    private void OnTriggerExit(Collider other)
    {
        Player player = other.GetComponent<Player>();
        if (player != null)
            players.Remove(player);
    }

    private void Update()
    {
        // Removes players whose objects were destroyed while standing inside.
        players.RemoveAll(x => x == null);

        if (!active || players.Count == 0)
        {
            // Resetting means the first hit comes a full injuryTime after someone enters again.
            timer = 0f;
            return;
        }

        timer += Time.deltaTime;
        if (timer < injuryTime)
            return;

        // Subtracting keeps the overshoot, so ticks stay on schedule. With injuryTime 1 and timer
        // 1.02, 0.02 carries over. At most one hit lands per frame.
        timer -= injuryTime;
        for (int i = 0; i < players.Count; i++)
        {
            // Dead players stay in the list but take no damage.
            if (!players[i].FPPlayer.Dead.Active)
                players[i].DamageHandler.Damage(new DamageInfo(damage, transform, damageType));
        }
    }
}
