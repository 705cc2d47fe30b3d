/*
 * Keeps a scrolling list of fast-travel buttons, one per map entry point that is both visible and
 * open, and rebuilds it whenever GlobalMapEntryPoint raises its static rebuild event. Clicking a
 * button sends the map character's navigation agent to that point's destination. While the level
 * splash screen is up, the panel is hidden and stops taking input, through its CanvasGroup.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FastLocationButtonsPanel : MonoBehaviour 
{
		[SerializeField]
		private GameObject buttonPrefab;

		[SerializeField]
		private RectTransform contentPanel;

		[SerializeField]
		private float buttonHeight;

		private CanvasGroup group;

		/// <summary>
		/// The listener is created once and kept, because RemoveListener only detaches the same
		/// delegate instance that AddListener was given.
		/// </summary>
		private UnityAction rebuildListener;

		private CanvasGroup Group
		{
				get
				{
						if(group == null)
								group = GetComponent<CanvasGroup>();

						return group;
				}
		}

		private void OnEnable()
		{
				if(rebuildListener == null)
						rebuildListener = () => UpdateLocationsList(FindObjectsOfType<GlobalMapEntryPoint>());

				GlobalMapEntryPoint.OnRebuildOpenLocationsList.
				AddListener(rebuildListener);

				EventManager.Instance.OnLevelSplashScreenStateChanged += OnSplashScreenStateChanged;
		}

		private void OnDisable()
		{
				GlobalMapEntryPoint.OnRebuildOpenLocationsList.RemoveListener(rebuildListener);

				EventManager.Instance.OnLevelSplashScreenStateChanged -= OnSplashScreenStateChanged;
		}

		/// <summary>
		/// The panel is hidden while the splash screen is shown, and shown again when the splash
		/// screen ends.
		/// </summary>
		private void OnSplashScreenStateChanged(bool state)
		{
				SetVisibilityState(!state);
		}

		private void SetVisibilityState(bool state)
		{
				Group.alpha = state ? 1 : 0;
				Group.interactable = state;
				Group.blocksRaycasts = state;
		}

		private void UpdateLocationsList(GlobalMapEntryPoint[] entries)
		{
				// Destroy is deferred until the end of the frame, so childCount and the indices
				// stay stable while this loop runs.
				for(int i = 0; i < contentPanel.childCount; i++)
				{
						Transform child = contentPanel.GetChild(i);
						Destroy(child.gameObject);
				}

				int openLocations = 0;

				for(int i = 0; i < entries.Length; i++)
				{
						if(!entries[i].IsVisible || !entries[i].IsOpen)
								continue;

						openLocations ++;

						GameObject button = Instantiate(buttonPrefab, transform.position, transform.rotation);

						// SetParent keeps the world transform and so changes the local scale; the
						// prefab's own local scale is put back after reparenting.
						Vector3 scale = button.transform.localScale;
						button.transform.SetParent(contentPanel);
						button.transform.localScale = scale;

						button.GetComponentInChildren<FastLocationButton>().Init(entries[i]);

						// The position is copied into a local on each pass, so each button's
						// lambda captures its own location.
						Vector3 location = entries[i].DestianationPoint.position;
						button
						.GetComponentInChildren<Button>()
						.onClick
						.AddListener(() => GoToLocation(location));
				}

				// The content height grows with the button count; for example, 3 open locations
				// with a buttonHeight of 40 give a height of 120.
				contentPanel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, openLocations * buttonHeight);

				GetComponentInChildren<VerticalLayoutGroup>().SetLayoutVertical();
		}

		private void GoToLocation(Vector3 location)
		{
				FindObjectOfType<GlobalMapCharacter>().GetComponent<NavMeshAgent>().destination = location;
		}
}
