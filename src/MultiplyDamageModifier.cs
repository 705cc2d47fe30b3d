/*
 * Damage modifier that multiplies incoming damage by a fixed factor; for example, 30 × 1.5 gives
 * 45, and a factor of 0 gives 0.
 */
using UnityEngine;

public class MultiplyDamageModifier : MonoBehaviour, IDamageModifier
{
    [SerializeField]
    private WeaponType type;
    [SerializeField]
    private float multiplier;

    public WeaponType Type
    {
        get
        {
            return type;
        }
    }

    public float ModifyDamage(float initialDamage)
    {
        return initialDamage * multiplier;
    }
}
