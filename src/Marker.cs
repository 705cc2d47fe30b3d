/*
 * Empty component used as a tag: MapCamera finds every instance and turns it to its own rotation.
 */
using UnityEngine;

public class Marker : MonoBehaviour
{
}
