// Stand-in for the first-person controller package: the player's mobile input (look axes from InputMobile, gameplay-input switch, named states); written from the callers in src/.
using System;
using UnityEngine;

public class FPInputMobile : FPStateComponent
{
    bool allowGameplayInput = true;

    public Vector2 MouseLookSensitivity { get; set; } = new Vector2(5f, 5f);

    // Called when the input's states all switch off again (e.g. the zoom ends).
    [NonSerialized] public Action OnDefaultState;

    // Off: the controller and camera are in their "Freeze" state and look input is ignored.
    public bool AllowGameplayInput
    {
        get { return allowGameplayInput; }
        set
        {
            allowGameplayInput = value;
            FPController controller = GetComponentInParent<FPController>();
            if (controller != null)
                controller.SetState("Freeze", !value, false, false);
            FPCamera cam = controller != null ? controller.GetComponentInChildren<FPCamera>(true) : GetComponentInChildren<FPCamera>(true);
            if (cam != null)
                cam.SetState("Freeze", !value, false, false);
        }
    }

    protected override void OnStatesChanged()
    {
        if (InDefaultState && OnDefaultState != null)
            OnDefaultState();
    }

    void Update()
    {
        // The number keys 1 and 2 wear the weapon of the hand slot 0 or 1.
        for (int slot = 0; slot < 2 && allowGameplayInput; slot++)
        {
            FPPlayerEventHandler player = Input.GetKeyDown(KeyCode.Alpha1 + slot) ? GetComponentInParent<FPPlayerEventHandler>() : null;
            if (player != null)
                player.WearWeapon.TryStart(slot);
        }
        if (!allowGameplayInput || InputMobile.LookAxisCallback == null)
            return;
        FPController controller = GetComponentInParent<FPController>();
        FPCamera cam = controller != null ? controller.GetComponentInChildren<FPCamera>() : GetComponentInChildren<FPCamera>();
        if (cam == null)
            return;
        Vector2 sensitivity = MouseLookSensitivity;
        cam.Look(InputMobile.GetAxis("Mouse X") * sensitivity.x, InputMobile.GetAxis("Mouse Y") * sensitivity.y);
    }
}
