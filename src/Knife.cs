/*
 * Melee weapon that passes IMeleeAttackListener attack calls by name to MelleWeapon.Attack.
 */
#pragma warning disable
using UnityEngine;

public class Knife : MelleWeapon, IMeleeAttackListener
{
    void IMeleeAttackListener.Attack(string attackName)
    {
        Attack(attackName);
    }
}
