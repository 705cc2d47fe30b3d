/*
 * Attaches an integer Id, set in the inspector, to a GameObject.
 */
using UnityEngine;

public class SurfaceIdentifier : MonoBehaviour {

    public int Id;
}
