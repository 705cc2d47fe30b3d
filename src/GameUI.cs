/*
 * Drives the game HUD. It switches the top bar between a default set and an options set of
 * elements, and runs an edit mode in which the player drags the on-screen game buttons with one
 * finger. Start restores the saved button layout and hides the edit controls. While in edit mode,
 * Update sends the first touch to SelectGameButton and then to SetGameButtonPosition. The save
 * button writes every button's layout back under one settings key. ChangeMode toggles edit mode
 * and records in changeList any hidden buttons it had to show, so that leaving edit mode, or
 * Reset, hides them again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class GameUI : MonoBehaviour {

	public enum TopBarState
	{
		Default,
		Options
	}

	public enum Mode
	{
		None,
		Edit
	}

	/// <summary>
	/// Settings key shared by LoadButtonsPosition and SaveButtonsPosition; changing it leaves
	/// previously saved layouts unread.
	/// </summary>
	private const string saveName = "buttonsPosition";

	public Button openOptions;
	public Button closeOptions;
	public Button totalSettings;
	public Button buttonsSettings;
	public Button exitGame;

	/// <summary>
	/// Starts as Default, the enum's zero value, so an initial SetTopBar(Default) does nothing
	/// inside the switch.
	/// </summary>
	public TopBarState State { get; private set; }
	public Mode EditMode { get; private set; }

	/// <summary>
	/// Draggable buttons. Saved layouts are matched to them by array index, so reordering this
	/// array applies old positions to different buttons.
	/// </summary>
	[SerializeField] private RectTransform[] gameButton;
	[SerializeField] private RectTransform[] optionsUIItems;
	[SerializeField] private RectTransform[] defaultUIItems;

	public Button saveButtons;
	[SerializeField] private Text editModeDescription;

	[SerializeField] private RectTransform topBar;
	[SerializeField] private RectTransform bottomBar;
	[SerializeField] private Image optionsBacklight;
	[SerializeField] private Image settingsBacklight;

	/// <summary>
	/// Button being dragged. It is set on touch Began and cleared only when a touch begins outside
	/// every button.
	/// </summary>
	private RectTransform selectedRect;
	/// <summary>
	/// Buttons that were inactive and were switched on only for editing; they are switched off
	/// again and the list emptied when edit mode ends.
	/// </summary>
	private List<RectTransform> changeList = new List<RectTransform>();

	private void Start()
	{
		// Runs before the edit UI is hidden, so saved positions apply as soon as the scene starts.
		LoadButtonsPosition();

		if(editModeDescription.enabled)
		       editModeDescription.enabled = false;

		saveButtons.onClick.AddListener(SaveButtonsPosition);
		if(saveButtons.gameObject.activeSelf)
		       saveButtons.gameObject.SetActive(false);

		optionsBacklight.enabled = true;
		settingsBacklight.enabled = false;
	}

	private void Update()
	{
		// Only the first touch is read. Moved, Ended and Canceled all move the selected button to
		// the finger, so the final position is wherever the finger lifted.
		if(EditMode == Mode.Edit)
		       if(Input.touchCount > 0)
		{
			switch(Input.touches[0].phase)
			{
				case TouchPhase.Began:
					SelectGameButton(Input.touches[0].position);
					break;
				case TouchPhase.Moved:
					if(selectedRect != null)
					       SetGameButtonPosition(Input.touches[0].position);
					break;
				case TouchPhase.Canceled:
				case TouchPhase.Ended:
					if(selectedRect != null)
						SetGameButtonPosition(Input.touches[0].position);
					break;
			}
		}
	}

	/// <summary>
	/// The first button in array order whose rectangle contains the point wins, which matters where
	/// buttons overlap. The null camera means screen-overlay coordinates.
	/// </summary>
	private void SelectGameButton(Vector3 position)
	{
		for(int i = 0; i < gameButton.Length; i++)
		       if(RectTransformUtility.RectangleContainsScreenPoint(gameButton[i], position, null))
		{
			selectedRect = gameButton[i];
			return;
		}

		// A touch outside every button drops the previous selection, so it does not jump to the
		// new finger position.
		if(selectedRect != null)
		       selectedRect = null;
	}

	private void SetGameButtonPosition(Vector3 position)
	{
		Vector2 localPosition;
		// Converts the screen point into this object's RectTransform space and assigns the result
		// as the button's localPosition. This needs the component to sit on a RectTransform.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, position, null, out localPosition);
		selectedRect.localPosition = localPosition;
	}

	private void LoadButtonsPosition()
	{
		// A null result means nothing has been saved yet. The loop stops at the shorter array:
		// with 5 saved entries and 4 buttons, only indices 0 to 3 are applied.
		SerializableRectTransform[] serializableRect = PlayerSaveManager.GetSettings<SerializableRectTransform[]>(saveName);
		if(serializableRect != null)
		       for(int i = 0; i < gameButton.Length && i < serializableRect.Length; i++)
		{
			serializableRect[i].SetupRectTransform(ref gameButton[i]);
		}
	}

	private void SaveButtonsPosition()
	{
		SerializableRectTransform[] serializableRect = new SerializableRectTransform[gameButton.Length];
		if(gameButton != null)
		       for(int i = 0; i < gameButton.Length; i++)
		{
			serializableRect[i] = new SerializableRectTransform(gameButton[i]);
		}
		// Writes the whole array, replacing the previously stored layout rather than merging with
		// it.
		PlayerSaveManager.UpdateSettings(saveName, serializableRect);
	}

	private void Reset()
	{
		// Leaving edit mode through ChangeMode restores interactivity and empties changeList. The
		// steps after it also tidy up when the component was not in edit mode.
		if(EditMode == Mode.Edit)
			ChangeMode();

		editModeDescription.enabled = false;
		saveButtons.gameObject.SetActive(false);
		if(changeList.Count > 0)
		{
			for(int i = 0; i < changeList.Count; i++)
				changeList[i].gameObject.SetActive(false);
			changeList.Clear();
		}
	}

	/// <summary>
	/// Toggles between None and Edit. Entering shows the hint and the save button, shows and
	/// records hidden buttons, and blocks their input. Leaving reverses each of these steps.
	/// </summary>
	public void ChangeMode()
	{
		if(EditMode == Mode.None)
		       {
			editModeDescription.enabled = true;
			saveButtons.gameObject.SetActive(true);

			foreach (RectTransform item in gameButton) {
				Singleton<UIManager>.Instance.Binoculars.StartEditButtons();

				// Hidden buttons are shown so they can be positioned, and remembered so only those
				// are hidden again.
				if (!item.gameObject.activeSelf) {
					item.gameObject.SetActive(true);
					changeList.Add(item);
				}

				// A plain Button is made non-interactable; an item without one has its
				// EventTrigger disabled instead, so dragging does not fire game actions.
				var button = item.GetComponent<Button> ();
				if (button != null)
					button.interactable = false;
				else {
					var eventTrigger = item.GetComponent<EventTrigger>();
					if(eventTrigger != null)
					  eventTrigger.enabled = false;
				}
			}
			optionsBacklight.enabled = false;
			settingsBacklight.enabled = true;
			EditMode = Mode.Edit;
		}
		else
		{
			editModeDescription.enabled = false;
			saveButtons.gameObject.SetActive(false);

			foreach (RectTransform item in gameButton) {
				Singleton<UIManager>.Instance.Binoculars.StopEditButtons();
				var button = item.GetComponent<Button> ();
				if (button != null)
					button.interactable = true;
				else {
					var eventTrigger = item.GetComponent<EventTrigger>();
					if(eventTrigger != null)
						eventTrigger.enabled = true;
				}
			}

			// Hides only the buttons edit mode itself revealed; buttons that were already visible
			// stay visible.
			if (changeList.Count > 0) {
				for (int i = 0; i < changeList.Count; i++)
					changeList [i].gameObject.SetActive (false);

				changeList.Clear ();
			}

			optionsBacklight.enabled = true;
			settingsBacklight.enabled = false;
			EditMode = Mode.None;
		}
	}

	/// <summary>
	/// Shows or hides both bars together and leaves State and EditMode unchanged.
	/// </summary>
	public void SetActive(bool enable)
	{
		topBar.gameObject.SetActive(enable);
		bottomBar.gameObject.SetActive(enable);
	}

	public void SetTopBar(TopBarState state)
	{
		// Requesting the current state skips the switch; State is still reassigned afterwards.
		if(State != state)
		       switch(state)
		{
			case TopBarState.Default:
				foreach(RectTransform item in optionsUIItems)
					item.gameObject.SetActive(false);
				foreach(RectTransform item in defaultUIItems)
				       item.gameObject.SetActive(true);
				// Returning to Default also leaves edit mode and hides the edit controls. The
				// backlight lines that follow override the ones Reset may have set, so
				// settingsBacklight ends up on.
				Reset();
				optionsBacklight.enabled = false;
				settingsBacklight.enabled = true;
				break;
			case TopBarState.Options:
				foreach(RectTransform item in defaultUIItems)
				       item.gameObject.SetActive(false);
				foreach(RectTransform item in optionsUIItems)
				       item.gameObject.SetActive(true);
				optionsBacklight.enabled = true;
				settingsBacklight.enabled = false;
				break;
		}

		State = state;
	}
}
