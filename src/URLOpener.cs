using UnityEngine;

/// <summary>
/// Opens a given URL after delay seconds by scheduling DoOpenURL with Invoke, which relies on that
/// exact method name.
/// </summary>
public class URLOpener : MonoBehaviour
{
    string urlToOpen;

    [SerializeField] float delay = 0.2f;

    public void OpenURL(string url)
    {
        urlToOpen = url;
        Invoke("DoOpenURL", delay);
    }

    private void DoOpenURL()
    {
        Application.OpenURL(urlToOpen);
    }
}
