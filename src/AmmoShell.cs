/*
 * Spawns a spent shell at the eject point and throws it with a physics impulse. Init must first
 * supply the shooter's CharacterController, whose velocity the shell inherits.
 */
using System;
using UnityEngine;

[Serializable]
public class AmmoShell
{
    [SerializeField] private GameObject prefab;
    [SerializeField] private Transform ejectSpawnPoint;
    [SerializeField] private float ejectPower = 0.2f;
    [SerializeField] private float ejectSpin;

    private CharacterController m_CharacterController;

    // Use this for initialization
    public void Init(CharacterController controller)
    {
        this.m_CharacterController = controller;
    }

    public void Eject()
    {
        // A missing prefab or spawn point quietly turns ejection off.
        if (this.prefab == null || this.ejectSpawnPoint == null)
        {
            return;
        }
        GameObject bullet = UnityEngine.Object.Instantiate(this.prefab);
        bullet.transform.position = this.ejectSpawnPoint.position;

        // set the velocity of the bullet
        var rb = bullet.GetComponent<Rigidbody>();
        if (rb != null)
        {
            // Starting from the shooter's velocity keeps shells from lagging behind a moving
            // player, and the impulse then pushes along the eject point's forward axis.
            rb.velocity = this.m_CharacterController.velocity;
            rb.AddForce(this.ejectSpawnPoint.transform.forward*this.ejectPower, ForceMode.Impulse);
            if (this.ejectSpin > 0)
            {
                // A coin flip picks the sign of a random Euler-angle torque, so each shell spins
                // differently, and an ejectSpin of zero leaves it unspun.
                if (UnityEngine.Random.value > 0.5f)
                {
                    rb.AddRelativeTorque(- UnityEngine.Random.rotation.eulerAngles*this.ejectSpin);
                }
                else
                {
                    rb.AddRelativeTorque(UnityEngine.Random.rotation.eulerAngles*this.ejectSpin);
                }
            }
        }
        else
        {
            Debug.LogError("[AmmoShell] null Rigidbody on ammo prefab");
        }
    }
}
