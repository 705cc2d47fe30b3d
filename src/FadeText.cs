/*
 * Text component that, on every text assignment, snaps its alpha back to the value it had at Start
 * and then fades to the target alpha over duration, showing and hiding the parent
 * BackgroundUpdater around the change.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeText : Text
{
    [SerializeField]
    private float alpha = 0f;
    private float startAlpha = 0f;
    [SerializeField]
    private float duration;
    [SerializeField]
    private bool ignoreTimeScale = false;

    protected override void Start()
    {
        base.Start();
        startAlpha = color.a;
    }

    public override string text
    {
        get
        {
            return base.text;
        }

        set
        {
            var bgs = GetComponentInParent<BackgroundUpdater>();
            bgs.Show();
            // A zero duration makes the reset to startAlpha instant before the new fade starts.
            CrossFadeAlpha(startAlpha, 0f, ignoreTimeScale);
            base.text = value;
            CrossFadeAlpha(alpha, duration, ignoreTimeScale);
            bgs.Hide();
        }
    }
}
