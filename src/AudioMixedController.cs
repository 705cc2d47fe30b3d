/*
 * Switches audio mixer snapshots. Returning from a level reload or leaving the global map restores
 * the default at once, entering the map mutes at once, and OnContusion plays a timed dulled
 * effect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class AudioMixedController : MonoBehaviour
{
    [SerializeField]
    AudioMixerSnapshot defaultSnapshot;
    [SerializeField]
    AudioMixerSnapshot contusedSnapshot;
    [SerializeField]
    AudioMixerSnapshot mutedSnapshot;
    [SerializeField]
    float transitionToContusionTime = 0.2f;
    [SerializeField]
    float contusionFullTime = 2f;
    [SerializeField]
    float contisionEffectLength = 5f;

    void Start()
    {
	    EventManager.Instance.OnLevelReloadEnd += () =>
	    {
	        defaultSnapshot.TransitionTo(0f);
	    };
	    EventManager.Instance.OnEnterToGlobalMap += () =>
	    {
	        mutedSnapshot.TransitionTo(0f);
	    };
	    EventManager.Instance.OnExitFromGlobalMap += () =>
	    {
	        defaultSnapshot.TransitionTo(0f);
	    };
    }

    public void OnContusion()
    {
        StartCoroutine(DoContusionEffect());
    }

    IEnumerator DoContusionEffect()
    {
        contusedSnapshot.TransitionTo(transitionToContusionTime);
        // Uses real time, so a changed Time.timeScale does not stretch it. With the defaults, the
        // snapshot is held for 0.2 + 2 = 2.2 s and then fades back over 5 s.
        yield return new WaitForSecondsRealtime(transitionToContusionTime + contusionFullTime);
        defaultSnapshot.TransitionTo(contisionEffectLength);
    }
}
