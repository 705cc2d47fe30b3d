/*
 * Holds a serialized shooting-position transform and is marked to run in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TargetSetuper : MonoBehaviour 
{
    [SerializeField]
    private Transform shootingPosition;
}
