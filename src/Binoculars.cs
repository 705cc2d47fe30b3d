/*
 * Zoom window that changes the main camera's field of view by zoomStep between minFOV and
 * startZoom. The buttons wired in Start and the OnUpdateZoom event, subscribed only between Open
 * and Close, both lead to ZoomIn or ZoomOut. Edit mode shows the window with its mask hidden and
 * zoom buttons disabled.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Binoculars : BaseUIWindow
{
    [SerializeField]
    Transform mask;

    const int startZoom = 30;
    [SerializeField]
    Button zoomIn;
    [SerializeField]
    Button zoomOut;
    [SerializeField]
    int minFOV = 5;
    [SerializeField]
    public int zoomStep = 5;

    Camera m_camera;
    public Camera Camera {
        get {
            if(m_camera == null)
            {
                m_camera = Camera.main;
            }
            return m_camera;
        }
    }


    protected void Start()
    {
        zoomIn.onClick.AddListener(ZoomIn);
        zoomOut.onClick.AddListener(ZoomOut);
    }

    void ZoomIn()
    {
        // Example with step 5 and minFOV 5: 30 steps down to 10, then 10 passes both checks and
        // becomes 5, where the first check stops further zooming.
        if (Camera.fieldOfView > minFOV && (Camera.fieldOfView - zoomStep > 1))
        {
            Camera.fieldOfView -= zoomStep;
            Singleton<AudioManager>.Instance.PlaySound("zoom");
        }
    }
    void ZoomOut()
    {
        // Example: from 25 one step reaches 30, after which further clicks do nothing.
        if (Camera.fieldOfView < startZoom)
        {
            Camera.fieldOfView += zoomStep;
            Singleton<AudioManager>.Instance.PlaySound("zoom");
        }
    }

    /// <summary>
    /// A positive direction zooms in; zero or negative zooms out.
    /// </summary>
    public void UpdateZoom(int direction)
    {
        if (direction > 0)
        {
            ZoomIn();
        }
        else
        {
            ZoomOut();
        }
    }

    public void Open()
    {
        EventManager.Instance.OnUpdateZoom += UpdateZoom;
        SetActive(true);
    }

    public void Close()
    {
        EventManager.Instance.OnUpdateZoom -= UpdateZoom;
        SetActive(false);
    }

    public void StartEditButtons()
    {
        mask.gameObject.SetActive(false);
        SetActive(true);
        zoomIn.interactable = zoomOut.interactable = false;
    }

    public void StopEditButtons()
    {
        mask.gameObject.SetActive(true);
        SetActive(false);
        zoomIn.interactable = zoomOut.interactable = true;
    }
}
