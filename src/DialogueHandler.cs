/*
 * Declares an empty component that has no fields and no behaviour.
 */
using UnityEngine;

public class DialogueHandler : MonoBehaviour {
}
