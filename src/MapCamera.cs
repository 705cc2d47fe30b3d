/*
 * Places the map camera above the player at a height derived from the terrain or map bounds plus
 * its far clip distance, turns every Marker to the camera's rotation, and keeps child cameras at
 * the same orthographic size every frame.
 */
using UnityEngine;

public class MapCamera : MonoBehaviour
{
    private Camera[] subCameras;
    private Camera camera;

    [SerializeField]
    private float shift = -1;

    private void Start()
    {
        camera = GetComponent<Camera>();
        subCameras = GetComponentsInChildren<Camera>();

        var markers = FindObjectsOfType<Marker>();
        for (int i = 0; i < markers.Length; i++)
        {
            markers[i].transform.rotation = transform.rotation;
        }

        CenterOnPlayer();
    }

    public void CenterOnPlayer()
    {
        Terrain terrain = FindObjectOfType<Terrain>();
        if(terrain != null)
            transform.position = new Vector3(transform.position.x, (terrain.transform.position.y + camera.farClipPlane + shift), transform.position.z);
        else
            transform.position = new Vector3(transform.position.x, (MapBounds.Instance.Bounds.min.y + camera.farClipPlane + shift), transform.position.z);
        transform.position = new Vector3(Player.Instance.transform.position.x, transform.position.y, Player.Instance.transform.position.z);
    }

    private void Update()
    {
        for (int i = 0; i < subCameras.Length; i++)
            if (subCameras[i])
                subCameras[i].orthographicSize = camera.orthographicSize;
    }
}
