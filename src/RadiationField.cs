/*
 * A trigger volume that irradiates players inside it. Entry and exit of a player's non-trigger
 * collider on the player layer update playerList and the player's RadiationHandler field counter.
 * The first entry starts a loop that adds radiation every injuryTime seconds and, when damage is
 * positive, deals radiation damage. The loop ends once the list is empty, and dead players are
 * dropped from it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
public class RadiationField : MonoBehaviour {

    [SerializeField]
    float radiation = 1;
    
    [SerializeField]
    float injuryTime = 1;

    [SerializeField]
    float damage = 1;
    
    /// <summary>
    /// Prevents a second Radiation loop from starting while one is running.
    /// </summary>
    bool active = false;
    List<Player> playerList = new List<Player>();

    public float RadiationValue
    {
        get { return radiation; }
    }
    
	void Start () 
    {
        GetComponent<Collider>().isTrigger = true;
        active = false;
	}

    void RemovePlayer(Player player)
    {
        playerList.Remove(player);
    }

	void OnTriggerEnter (Collider other) 
    {
	    if (other.gameObject.layer == LayerHelper.PLAYERLAYER && !other.isTrigger)
        {
            Player player = other.GetComponent<Player>();
            if(player != null)
            {
                playerList.Add(player);
                player.RadiationHandler.OnEnterRadiationField();

                if(!active)
                {
                    StartCoroutine(Radiation());
                }
            }
        }
	}

    void OnTriggerExit (Collider other) 
    {
        if (other.gameObject.layer == LayerHelper.PLAYERLAYER && !other.isTrigger)
        {
            Player player = other.GetComponent<Player>(); 
            if(player!= null)
            {
                playerList.Remove(player);
                player.RadiationHandler.OnExitRadiationField();
            }
        }
    }

    IEnumerator Radiation()
    {
        DamageInfo damageObject = new DamageInfo(0, null, DamageInfo.DamageType.Radiation);
        active = true;

        while (playerList.Count > 0)
        {
            // The wait comes first, so the first dose lands one injuryTime after the loop starts.
            yield return new WaitForSeconds(injuryTime);

            for (int i = 0; i < playerList.Count; i++)
            {
                if(playerList[i].FPPlayer.Dead.Active)
                {
                    // i steps back so the element shifted into this slot is not skipped.
                    playerList.RemoveAt(i);
                    i--;
                    continue;
                }

                playerList[i].RadiationHandler.Irradiate(radiation);

                // A single DamageInfo is reused for every player on every tick.
                damageObject.Damage = damage;
                if (damage > 0 )
                {
                    playerList[i].DamageHandler.Damage(damageObject);
                }
            }
        }

        active = false;
    }

}
