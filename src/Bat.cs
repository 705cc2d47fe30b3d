/*
 * Forwards each named melee attack callback to the inherited Attack.
 */
using UnityEngine;

public class Bat : MelleWeapon, IMeleeAttackListener
{
    void IMeleeAttackListener.Attack(string attackName)
    {
        Attack(attackName);
    }
}
