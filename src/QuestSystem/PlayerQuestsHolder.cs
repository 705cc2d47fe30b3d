/*
 * Tracks the player's quests as pairs of a serialized quest asset and a runtime clone created on
 * this GameObject, plus completed quests and a list of references that switch off background tick
 * layers. Once the item database is ready, Load rebuilds all of this from the player save. An
 * endless coroutine then updates every tick layer and each active quest's clone, pausing
 * questUpdateDelay after each quest and after each pass. Save writes the quests and the
 * deactivated layers under two separate keys.
 */
using System;
using System.Collections.Generic;
using Actions;
using GalteVel;
using UnityEngine;
using System.Collections;

namespace QuestSystem
{
	/// <summary>
	/// Wraps the list in an object, because JsonUtility cannot serialize a bare list at the top
	/// level.
	/// </summary>
	[Serializable]
	public class DeacrivatedLayersData
	{
		[SerializeField]
		List<LayerReference> references;

		public List<LayerReference> References
		{
			get {
				return references;
			}
		}

		/// <summary>
		/// Stores the given list itself, not a copy.
		/// </summary>
		public static DeacrivatedLayersData Serialize(List<LayerReference> reference)
		{
			return new DeacrivatedLayersData()
			{
				references = reference
			};
		}
	}

	public class PlayerQuestsHolder : MonoBehaviour, IStateMachineOwner
	{
		bool isInitializedAndLoaded = false;

		[SerializeField]
		private float questUpdateDelay = 0.5f;

		private List<QuestStateMachine> completedQuests = new List<QuestStateMachine>();

		/// <summary>
		/// Filled by DisableTickLayer and replaced on Load; checked whenever TickLayers is rebuilt.
		/// </summary>
		private List<LayerReference> deactivatedLayers = new List<LayerReference>();

		/// <summary>
		/// key -- serialized quest, Value -- runtime created instance
		/// </summary>
		private List<KeyValuePair<QuestStateMachine, QuestStateMachine>> activeQuests = new List<KeyValuePair<QuestStateMachine, QuestStateMachine>>();

		private List<QuestStateMachine> tickLayerStateMachines = new List<QuestStateMachine> ();



		private HashSet<QuestStateMachine> tickStateMachines;

		private WaitForSeconds delay;

		private List<TickLayer> tickLayers;

		/// <summary>
		/// Built lazily: it gathers the unlocked tick layers of every available quest and collects
		/// their owners into a set, so each owner is cloned once. It then replaces the list with
		/// the unlocked tick layers of those clones. After the build, tickStateMachines holds only clones,
		/// and ClearTickLayers nulls both fields to force a rebuild.
		/// </summary>
		private List<TickLayer> TickLayers {
			get{
				if (tickLayers == null) {
					tickLayers = new List<TickLayer> ();

					for (int i = 0; i < QuestHolderSerializedData.AvailableQuests.Length; ++i) {
						var quest = QuestHolderSerializedData.AvailableQuests [i];

						var layers = new List<TickLayer> (quest.FindAll<TickLayer> ());

						for (int j = 0; j < layers.Count; ++j) {
							var layer = layers [j];

							if (IsLayerLocked (layer)) {
								continue;
							}

							tickLayers.Add (layer);
						}
					}



					tickStateMachines = new HashSet<QuestStateMachine> ();

					foreach (var layer in tickLayers) {
						tickStateMachines.Add (layer.Owner as QuestStateMachine);
					}

					var tempSet = new HashSet<QuestStateMachine> ();

					// The asset layers are dropped here, so UpdateLayer only ever runs on layers
					// that belong to clones.
					tickLayers.Clear ();

					foreach (var stateMachine in tickStateMachines) {
						if (stateMachine == null) {
							continue;
						}

						var clone = stateMachine.Clone (gameObject) as QuestStateMachine;

						tickLayers.AddRange (clone.FindAll<TickLayer> ());

						tempSet.Add (clone);
					}

					RemoveLockedTickLayers ();

					tickStateMachines = tempSet;
				}

				return tickLayers;
			}
		}

		/// <summary>
		/// A layer is locked when a deactivated reference matches both its layer name and its
		/// owner's quest id.
		/// </summary>
		bool IsLayerLocked(TickLayer layer)
		{
			return deactivatedLayers.Find (x => x.LayerName == layer.LayerName && x.QuestId == (layer.Owner as QuestStateMachine).QuestId) != null;
		}

		void RemoveLockedTickLayers()
		{
			tickLayers.RemoveAll (x => IsLayerLocked (x));
		}

		public int ActiveQuestsCount
		{
			get{
				return activeQuests.Count;
			}
		}

		public int CompletedQuestsCount
		{
			get{
				return completedQuests.Count;
			}
		}

		public bool IsTickQuestStateMachine(QuestStateMachine questStateMachine)
		{
			return tickStateMachines != null && tickStateMachines.Contains (questStateMachine);
		}

		/// <summary>
		/// Records the layer so it is saved, then filters the current list. RemoveLockedTickLayers
		/// uses the tickLayers field directly, so TickLayers must have been built first.
		/// </summary>
		public void DisableTickLayer(TickLayer layer)
		{
			var reference = new LayerReference ((layer.Owner as QuestStateMachine).QuestId, layer.LayerName);

			deactivatedLayers.Add (reference);
				
			RemoveLockedTickLayers ();
		}

		void OnEnable()
		{
			EventManager.Instance.OnLevelReloadEnd += Reset;
		}

		void OnDisable()
		{
			EventManager.Instance.OnLevelReloadEnd -= Reset;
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


		public QuestStateMachine GetCompletedQuest(int index)
		{
			return completedQuests [index];
		}

		public void CompleteQuest(QuestStateMachine quest)
		{
			StartCoroutine (DoCompleteQuest (quest));
		}

		IEnumerator DoCompleteQuest(QuestStateMachine quest)
		{
			// avoiding using both RuntimeStateMachine and quest
			yield return null;

			// Every active entry with this quest id is removed and its clone deleted; the passed
			// quest is then added to completed even if it was not active.
			var quests = activeQuests.FindAll (x => x.Key.QuestId == quest.QuestId);

			for (int i = 0; i < quests.Count; i++) {
				var foundQuest = quests [i];

				foundQuest.Value.Delete ();
			}

			activeQuests.RemoveAll (x => x.Key.QuestId == quest.QuestId);

			completedQuests.Add (quest);
		}

		/// <summary>
		/// Matches on QuestId, not object identity.
		/// </summary>
		public bool HasActiveQuest(QuestStateMachine quest)
		{
			for (int i = 0; i < activeQuests.Count; ++i) {
				var stateMachine = activeQuests [i].Key;

				if (stateMachine.QuestId == quest.QuestId) {
					return true;
				}
			}

			return false;
		}

		public bool HasCompletedQuest(QuestStateMachine quest)
		{
			return completedQuests.Find (x => x.QuestId == quest.QuestId) != null;
		}

		public KeyValuePair<QuestStateMachine, QuestStateMachine> GetActiveQuest(int index)
		{
			return activeQuests [index];
		}

		public StateMachine StateMachine
		{
			get {
				// Only the first active pair is exposed; both properties return null when no quest
				// is active.
				return activeQuests.Count == 0 ? null : activeQuests [0].Key;
			}
		}

		public StateMachine RuntimeStateMachine
		{
			get {
				return activeQuests.Count == 0 ? null : activeQuests [0].Value;
			}
		}

		protected IEnumerator WaitForDatabaseIsReady()
		{
			WaitForEndOfFrame wait = new WaitForEndOfFrame ();

			while (!Singleton<ItemDatabase>.Instance.Ready) {
				yield return wait;
			}
		}

		void Start()
		{
			EventManager.Instance.OnSaveGame += Save;

			EventManager.Instance.OnLevelReloadEnd += Reload;

			Reload ();
		}

		void Reload()
		{
			// Stopping all coroutines ends the running UpdateQuests loop and any pending reload,
			// so only one update loop runs after the restart.
			StopAllCoroutines ();

			StartCoroutine (DoReload ());
		}

		void ClearTickLayers()
		{
			if (tickStateMachines != null) {
				foreach (var stateMachine in tickStateMachines) {
					// state machine is a runtime created clone
					if (stateMachine) {
						stateMachine.Delete ();
					}
				}
			}

			tickStateMachines = null;
			tickLayers = null;
		}

		IEnumerator DoReload()
		{
			yield return StartCoroutine (WaitForDatabaseIsReady ());

			Load ();

			// Built from the inspector value on each reload and reused by every yield in the loop.
			delay = new WaitForSeconds (questUpdateDelay);

			StartCoroutine (UpdateQuests ());
		}

		protected void OnDestroy()
		{
			EventManager.Instance.OnSaveGame -= Save;
			EventManager.Instance.OnLevelReloadEnd -= Reload;
		}

		/// <summary>
		/// Uses the keys "Quests" and "Deactivated layers", which Load reads back.
		/// </summary>
		public void Save()
		{
			var data = new QuestHolderSerializedData ();

			var serializedData = data.Serialize (activeQuests, completedQuests);

			PlayerSaveManager.AddSave ("Quests", serializedData);


			var layers = DeacrivatedLayersData.Serialize (deactivatedLayers);

			var serializedLayers = JsonUtility.ToJson (layers);

			PlayerSaveManager.AddSave ("Deactivated layers", serializedLayers);
		}

		void Load()
		{
			var key = "Quests";

			// Deletes the existing clones before restoring, so a reload leaves no orphaned runtime
			// quests.
			ClearQuests ();

			if (PlayerSaveManager.HasKey (key)) {
				Debug.Log ("Quests key found");

				var data = QuestHolderSerializedData.Deserialize(PlayerSaveManager.LoadSave<string>(key));

				Restore (data);
			} else {
				Debug.Log ("No quests key found");
			}

			key = "Deactivated layers";

			// Deletes the tick clones and nulls the list, so the next TickLayers access rebuilds
			// it against the deactivated layers loaded just below.
			ClearTickLayers ();

			if (PlayerSaveManager.HasKey (key)) {
				var serializedData = PlayerSaveManager.LoadSave<string> (key);

				deactivatedLayers = JsonUtility.FromJson<DeacrivatedLayersData> (serializedData).References;
			} else {
				deactivatedLayers.Clear ();
			}
		}

		void ClearQuests()
		{
			for (int i = 0; i < activeQuests.Count; ++i) {
				var quest = activeQuests [i];

				if (quest.Value) {
					quest.Value.Delete ();
				}
			}

			activeQuests.Clear ();
			completedQuests.Clear ();
		}

		void Restore(QuestHolderSerializedData data)
		{
			ClearQuests ();

			// A saved quest is cloned and its state restored from the JSON at the same index i;
			// null entries are skipped without shifting that index.
			for (int i = 0; i < data.Quests.Count; i++) {
				var quest = data.Quests [i];

				if (quest == null) {
					continue;
				}

				var runtimeInstance = quest.Clone (gameObject) as QuestStateMachine;

				runtimeInstance.FromJson (data.GetSerializedQuestData (i));

				activeQuests.Add (new KeyValuePair<QuestStateMachine, QuestStateMachine> (quest, runtimeInstance));
			}

			completedQuests.AddRange(data.CompletedQuests);
		}



		/// <summary>
		/// On each pass, tick layers run back to back, then active quests run one at a time with a
		/// delay after each. With 0.5 s and three active quests, a pass waits 3 × 0.5 + 0.5 = 2 s,
		/// and an entry without a clone still costs one delay.
		/// </summary>
		IEnumerator UpdateQuests()
		{
			while (true) {
				for (int i = 0; i < TickLayers.Count; ++i) {
					// Reading TickLayers may rebuild the list after a clear, and a destroyed layer
					// tests false, so it is skipped.
					if (TickLayers [i]) {
						TickLayers [i].UpdateLayer ();
					}
				}

				for (int i = 0; i < activeQuests.Count; ++i) {
					var quest = activeQuests [i];

					if (quest.Value == null) {
						yield return delay;

						continue;
					}

					// SM value will update itself during lifecycle
					quest.Value.Update ();

					yield return delay;
				}

				yield return delay;
			}
		}

		public void StartQuest(QuestStateMachine quest)
		{
			// Every call adds a new pair with a new clone, even for a quest that is already
			// active; HasActiveQuest reports that case.
			var runtimeInstance = quest.Clone (gameObject) as QuestStateMachine;

			var pair = new KeyValuePair<QuestStateMachine, QuestStateMachine> (quest, runtimeInstance);

			activeQuests.Add (pair);
		}

	}
}
