/*
 * Turns the player's carried weight into a movement state and adjusts energy regeneration to
 * match. Init stores the player and energy handler and subscribes to weight updates, and DeInit
 * unsubscribes, so Init must run before any weight event arrives. A weight of 70 or less is None,
 * above 70 up to 80 is Overload, and above 80 is Stuck. A state is applied only when it changes.
 */
using UnityEngine;

[System.Serializable]
public class WeightHandler
{
    [SerializeField]
    [HideInInspector]
    private STATE state;

    private Player m_player;
    private EnergyHandler m_energyHandler;

    public STATE State
    {
        get
        {
            return state;
        }
    }

    public void Init(Player player, EnergyHandler energyHandler)
    {
        m_player = player;
        m_energyHandler = energyHandler;

        EventManager.Instance.OnUpdatePlayerItemsWeight += Update;
    }

    public void DeInit()
    {
        EventManager.Instance.OnUpdatePlayerItemsWeight -= Update;
    }

    private void Update(float weight)
    {
        if (weight <= 70)
        {
            if (state != STATE.None)
                SetState(STATE.None);
        }
        else if (weight > 70 && weight <= 80)
        {
            if (state != STATE.Overload)
                SetState(STATE.Overload);
        }
        else
        {
            if (state != STATE.Stuck)
                SetState(STATE.Stuck); 
        }
    }

    public enum STATE
    {
        None,
        Overload,
        Stuck
    }

    public delegate void ChangeState(STATE newState);

    /// <summary>
    /// Compares the new state with the old one: leaving None lowers GrowthSpeed by 1, entering None
    /// raises it by 1, and Stuck toggles the controller's Stuck state. For example, None → Stuck
    /// gives −1 and stuck on, Stuck → Overload turns stuck off, and Overload → None gives +1, for a
    /// net change of zero.
    /// </summary>
    private void SetState(STATE newState)
    {
        switch (newState)
        {
            case STATE.None:
                if (state == STATE.Stuck)
                    m_player.FPController.SetState("Stuck", false, false, false);
                m_energyHandler.GrowthSpeed++;
                break;
            case STATE.Overload:
                if (state == STATE.Stuck)
                    m_player.FPController.SetState("Stuck", false, false, false);
                else if (state == STATE.None)
                    m_energyHandler.GrowthSpeed -= 1;
                break;
            case STATE.Stuck:
                m_player.FPController.SetState("Stuck", true, false, false);
                if (state == STATE.None)
                    m_energyHandler.GrowthSpeed -= 1;
                break;
        }

        // Stored before notifying, so listeners see the new state.
        state = newState;

        if (m_player.OnChangeState != null)
            m_player.OnChangeState(state);
    }

}
