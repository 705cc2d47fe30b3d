/*
 * Holds no behavior; quest entries find it to hide and show the quests page.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class QuestsPage : MonoBehaviour
{
    
}
