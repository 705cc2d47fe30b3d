/*
 * Lets a target set AimHelper's aim point, as a local offset turned into world space, and scale
 * turn speed by distance fraction.
 */
using UnityEngine;

public class AutoAimDataProvider : MonoBehaviour
{
    [SerializeField]
    Vector3 shift;
    [SerializeField]
    AnimationCurve mulltiplier = AnimationCurve.Linear(0, 1, 1, 2);

    public Vector3 AimPosition { get { return transform.TransformPoint(shift); } }

    public float GetMultiplier(float distance)
    {
        return mulltiplier.Evaluate(distance);
    }
}
