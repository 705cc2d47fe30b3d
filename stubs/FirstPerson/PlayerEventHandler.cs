// Stand-in for the first-person controller package: the player's event handler holding its activities, messages and HUD hooks; written from the callers in src/.
using System;
using UnityEngine;

public class PlayerEventHandler : FPStateComponent
{
    public PlayerEventHandler()
    {
        Rotation = new PlayerValue<Vector2>();
        FallImpact = new PlayerMessage<float>();
        Stop = new PlayerMessage();
    }

    // Look angles (x pitch, y yaw) the camera takes over on its next LateUpdate.
    public PlayerValue<Vector2> Rotation { get; private set; }

    // Sent by the controller on landing with the fall speed.
    public PlayerMessage<float> FallImpact { get; private set; }

    // Halts the controller.
    public PlayerMessage Stop { get; private set; }
}

public class FPPlayerEventHandler : PlayerEventHandler
{
    [NonSerialized] public Func<bool> IsSniper;
    [NonSerialized] public Action<float> HUDUpdateHpPercent;
    [NonSerialized] public Action<DamageInfo> HUDFlashDamage;

    public FPPlayerEventHandler()
    {
        Run = new Activity(this, "Run");
        Climb = new Activity(this, "Climb");
        Reload = new Activity(this, "Reload");
        Zoom = new Activity(this, "Zoom");
        Binoculars = new Activity(this, "Binoculars");
        Jump = new Activity(this, "Jump");
        Interact = new Activity(this, "Interact");
        Attack = new Activity(this, "Attack");
        Dead = new Activity(this, "Dead");
        WearWeapon = new Activity<int>("WearWeapon");

        // The input's "Zoom" state follows the zoom activity; leaving it returns the input to its default state.
        Zoom.OnStarted = () => SetInputState("Zoom", true);
        Zoom.OnStopped = () => SetInputState("Zoom", false);
        Dead.OnStarted = () => SetState("Dead", true, true, false);
    }

    public Activity Run { get; private set; }
    public Activity Climb { get; private set; }
    public Activity Reload { get; private set; }
    public Activity Zoom { get; private set; }
    public Activity Binoculars { get; private set; }
    public Activity Jump { get; private set; }
    public Activity Interact { get; private set; }
    public Activity Attack { get; private set; }
    public Activity Dead { get; private set; }
    public Activity<int> WearWeapon { get; private set; }

    void SetInputState(string state, bool enabled)
    {
        FPInputMobile input = GetComponentInChildren<FPInputMobile>(true);
        if (input != null)
            input.SetState(state, enabled, false, false);
    }

    // Health in percent (0..100) from the player's damage handler.
    public float GetPlayerHpPercent()
    {
        FPPlayerDamageHandler handler = GetComponentInChildren<FPPlayerDamageHandler>(true);
        if (handler == null || handler.MaxHealth <= 0f)
            return 0f;
        return handler.CurrentHealth / handler.MaxHealth * 100f;
    }
}
