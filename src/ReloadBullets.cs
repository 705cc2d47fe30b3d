/*
 * Animator state behaviour that calls OnReload(count) on an IReloadBulletsListener on the
 * animator's object. It fires once per loop of a looping state, and only once for a state that
 * does not loop, when the loop passes normalizedDelay. For example, normalizedTime 1.6 with a
 * delay of 0.5 fires for loop 1.
 */
using UnityEngine;

public class ReloadBullets : StateMachineBehaviour 
{
    [Range(0, 1)]
    [SerializeField]
    private float normalizedDelay;

    [SerializeField]
    private int count = 1;

    /// <summary>
    /// Loop index already handled; reset to -1 on entering the state so each visit starts fresh.
    /// </summary>
    private int lastPlayed = -1;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        lastPlayed = -1;
    }

    public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        int currentPlayed = (int)stateInfo.normalizedTime;

        if (currentPlayed == lastPlayed)
            return;

        if (!stateInfo.loop && lastPlayed != -1)
            return;

        float nt = stateInfo.normalizedTime - currentPlayed;

        if (nt < normalizedDelay)
            return;

        lastPlayed = currentPlayed;

        IReloadBulletsListener listener = animator.GetComponent<IReloadBulletsListener>();

        if (listener != null)
            listener.OnReload(count);        
    }
}
