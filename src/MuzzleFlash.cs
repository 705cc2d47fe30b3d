// Shows the flash object at the muzzle for a moment on each shot.
using UnityEngine;

public class MuzzleFlash : MonoBehaviour
{
    [SerializeField]
    private GameObject flash;
    [SerializeField]
    private float showTime = 0.05f;

    public void Show()
    {
        if (flash == null)
            return;

        flash.SetActive(true);
        Invoke("Hide", showTime);
    }

    private void Hide()
    {
        if (flash != null)
            flash.SetActive(false);
    }
}
