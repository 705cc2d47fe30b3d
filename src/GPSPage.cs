/*
 * Drives a top-down map view through a child orthographic camera that the user pans by dragging
 * over the map image and zooms with the scroll wheel or a child slider. Zoom input only sets a
 * target size clamped to minZoom..maxZoom. Each frame, Update eases the camera size toward that
 * target, writes it back into the slider and clamps the camera position so its view stays over the
 * terrain or, when there is no terrain, the MapBounds box. Start must run before Update because it
 * looks up the slider, camera, terrain and bounds. While enabled, every LODGroup found is forced
 * to LOD 0, and that force is released on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class GPSPage : MonoBehaviour
{
	[SerializeField] private float zoomSpeed = 10f;
	[SerializeField] private float minZoom = 5;
	[SerializeField] private float maxZoom = 40;

	private Slider slider;

	private float targetScroll;
	private Camera mapCamera;
	[SerializeField] private RectTransform mapImage;

	private Terrain terrain;
	private MapBounds bounds;

	private Vector3 MapCenter
	{
		get
		{
			if(terrain != null)
			{
				// The terrain's position is its minimum corner, so adding half its size gives the
				// middle; at (0,0,0) with size (1000,200,1000) the center is (500,100,500).
				return terrain.transform.position + terrain.terrainData.size / 2;
			}
			else
			{
				return bounds.Bounds.center;
			}
		}
	}

	private Vector3 Size
	{
		get
		{
			if(terrain != null)
			{
				return terrain.terrainData.size / 2;
			}
			else
			{
				return bounds.Bounds.extents;
			}
		}
	}

	private LODGroup[] groups;

	void OnEnable()
	{
		groups = FindObjectsOfType<LODGroup>();
		for(int i = 0; i < groups.Length; i++)
			groups[i].ForceLOD(0);
	}

	void OnDisable()
	{
		for(int i = 0; i < groups.Length; i++)
		{
			if(groups[i] != null)
				groups[i].ForceLOD(-1);
		}
	}

	void Start()
	{
		slider = GetComponentInChildren<Slider>();
		slider.onValueChanged.AddListener(OnZoomScrollChanged);

		mapCamera = GetComponentInChildren<Camera>();
		targetScroll = mapCamera.orthographicSize;

		terrain = FindObjectOfType<Terrain>();
		bounds = MapBounds.Instance;
	}

	public void OnDrag(UnityEngine.EventSystems.BaseEventData data)
	{
		var move = data as UnityEngine.EventSystems.PointerEventData;

		// The pixel delta becomes a fraction of the image, then is scaled by the view's world
		// height (2 × orthographicSize, times aspect for x), so a drag across the whole image
		// moves one full view; subtracting makes the map follow the pointer.
		var delta = new Vector3(move.delta.x / mapImage.rect.width, 0, move.delta.y / mapImage.rect.height);
		var maxExtent = mapCamera.orthographicSize * 2;
		mapCamera.transform.position -= new Vector3(delta.x * maxExtent * mapCamera.aspect, 0, delta.z * maxExtent);
	}

	private void UpdatePosition()
	{
		var halfSize = mapCamera.orthographicSize;
		var halfExtent = new Vector3(halfSize * mapCamera.aspect, 0, halfSize);
		var center = MapCenter;
		var max = center + Size - halfExtent;
		var min = center - Size + halfExtent;

		var pos = mapCamera.transform.position;
		// When the view is wider than the map, min exceeds max; Min/Max keep the range valid. With
		// a map half-width of 100 and a view half-width of 150, x is held within center±50.
		pos.x = Mathf.Clamp(pos.x, Mathf.Min(min.x, max.x), Mathf.Max(min.x, max.x));
		pos.z = Mathf.Clamp(pos.z, Mathf.Min(min.z, max.z), Mathf.Max(min.z, max.z));
		mapCamera.transform.position = pos;
	}

	public void OnZoom(UnityEngine.EventSystems.BaseEventData data)
	{
		var scroll = data as UnityEngine.EventSystems.PointerEventData;

		targetScroll += scroll.scrollDelta.y;
		targetScroll = Mathf.Clamp(targetScroll, minZoom, maxZoom);
	}

	private void OnZoomScrollChanged(float scroll)
	{
		targetScroll = scroll;
		targetScroll = Mathf.Clamp(targetScroll, minZoom, maxZoom);
	}

	void Update()
	{
		// This gives exponential easing: with zoomSpeed 10 at about 0.016 s per frame, each frame
		// closes roughly 16% of the remaining gap.
		mapCamera.orthographicSize = Mathf.Lerp(mapCamera.orthographicSize, targetScroll, Time.smoothDeltaTime * zoomSpeed);
		slider.value = targetScroll;
		UpdatePosition();
	}
}
