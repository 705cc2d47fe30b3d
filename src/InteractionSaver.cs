/*
 * Counts how often the player starts interacting with one object and keeps that count in the
 * player save as JSON. The count is loaded once the item database is ready, both at start and
 * after a level reload, and it is written back on every save event. A static map of enabled savers
 * lets other code read a live count, falling back to the stored value for objects that are not
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractionSaver : InteractionListener, IInteractionStartListener
{

	[SerializeField] string id;

	InteractionInfo info = new InteractionInfo();

	string Id {
		// Builds the same prefixed key that LoadInfo uses, so saving and loading agree on where
		// the count lives.
		get{ return key + id; }
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();

		EventManager.Instance.OnSaveGame += Save;
		EventManager.Instance.OnLevelReloadEnd += Reset;

		// Dictionary.Add throws if another enabled saver already uses the same id.
		saversById.Add (id, this);
	}

	static Dictionary<string, InteractionSaver> saversById = new Dictionary<string, InteractionSaver>();

	protected override void OnDisable ()
	{
		base.OnDisable ();

		EventManager.Instance.OnSaveGame -= Save;
		EventManager.Instance.OnLevelReloadEnd -= Reset;

		saversById.Remove(id);
	}

	IEnumerator Start ()
	{
		yield return StartCoroutine (WaitForDatabaseIsReady ());

		Load ();
	}

	void Reset()
	{
		StartCoroutine (DoReset());
	}

	IEnumerator DoReset()
	{
		yield return StartCoroutine (WaitForDatabaseIsReady ());

		Load ();
	}


	static readonly string key = "Interaction info: ";

	/// <summary>
	/// An enabled saver's in-memory count wins, so increments made since the last save are
	/// included; otherwise the stored count is read, and zero if nothing is stored.
	/// </summary>
	public static int GetInteractionsCount(string inId)
	{
		if (saversById.ContainsKey (inId)) {
			return saversById [inId].info.InteractionsCount;
		}

		InteractionInfo info = LoadInfo (inId);

		if (info == null) {
			return 0;
		}

		return info.InteractionsCount;
	}

	protected IEnumerator WaitForDatabaseIsReady()
	{
		WaitForEndOfFrame wait = new WaitForEndOfFrame ();

		// Polls once per end of frame, so Load never runs before the database reports ready.
		while (!Singleton<ItemDatabase>.Instance.Ready) {
			yield return wait;
		}
	}

	void Load()
	{
		info = LoadInfo (id);
	}

	static InteractionInfo LoadInfo(string interactionID)
	{
		var key = InteractionSaver.key + interactionID;

		if(PlayerSaveManager.HasKey(key))
		{
			var text = PlayerSaveManager.LoadSave<string>(key);
			return JsonUtility.FromJson<InteractionInfo>(text);
		}

		// With no stored entry, a fresh info starts the count at zero.
		return new InteractionInfo();
	}

	public void Save()
	{
		var text = JsonUtility.ToJson(info, true);
		PlayerSaveManager.AddSave(Id, text);
	}

	public void OnInteractionStart ()
	{
		// The increment stays in memory until the next save event writes it.
		info.InteractionsCount++;
	}



	[System.Serializable]
	public class InteractionInfo
	{
		[SerializeField] int interactionsCount;

		public int InteractionsCount
		{
			get
			{
				return interactionsCount;
			}
			set
			{
				interactionsCount = value;
			}
		}

	}
}
