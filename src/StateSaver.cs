/*
 * Keeps a set of named state strings for an object and saves it as JSON under the object's save
 * key plus " states". Once the item database is ready, it loads the saved set and invokes each
 * configured event whose name matches a loaded state. StateSaverStates wraps the list because
 * JsonUtility serializes only objects at the top level, not bare lists.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class StateSaverStates
{
    [SerializeField]
    private System.Collections.Generic.List<string> states = new System.Collections.Generic.List<string>();

    public System.Collections.Generic.List<string> States{ get{ return states; } }

    public StateSaverStates()
    {
    }
}

public class StateSaver : MonoBehaviour
{
    private SaveKey id;

    [SerializeField]
    private System.Collections.Generic.List<StateSaverLoadingEvent> events = new System.Collections.Generic.List<StateSaverLoadingEvent>();

    private StateSaverStates state = new StateSaverStates();

    public SaveKey Id
    {
        get
        {
            if(id == null)
                id = GetComponent<SaveKey>();

            return id;
        }
    }

    public void AddState(string state)
    {
        // List.Find returns null when no string matches, so a state that is already present is not
        // added again.
        if(this.state.States.Find(x => x == state) != null)
            return;

        this.state.States.Add(state);
    }

    public void RemoveState(string state)
    {
		this.state.States.RemoveAll(x => x == state);
    }

    public void RemoveAllStates()
		{
				state.States.Clear();
		}


    protected IEnumerator WaitForDatabaseIsReady()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        while(!ItemDatabase.Instance.Ready)
            yield return wait;
    }


    private IEnumerator Start()
    {
        // The save handler is attached before waiting, so a save during the wait writes the
        // current in-memory set.
        EventManager.Instance.OnSaveGame += Save;

        yield return StartCoroutine(WaitForDatabaseIsReady());

        Load();
    }


    protected void OnDestroy()
    {
        EventManager.Instance.OnSaveGame -= Save;
    }


    public void Save()
    {
        // Without a SaveKey component there is no key, so nothing is saved or loaded.
        if(Id == null)
            return;

        string jsonData = JsonUtility.ToJson(state);
        PlayerSaveManager.AddSave(Id.Key + " states", jsonData);
    }


    private void Load()
		{
				if(Id == null)
						return;

				string key = Id.Key + " states";

				if(PlayerSaveManager.HasKey(key))
				{
						string jsonData = PlayerSaveManager.LoadSave<string>(key);
						// The loaded object replaces the in-memory set, so states added before
						// loading are discarded.
						state = JsonUtility.FromJson<StateSaverStates>(jsonData);

						for(int i = 0; i < state.States.Count; i++)
						{
								StateSaverLoadingEvent loadedState = 
											events.Find(x => x.StateName == state.States[i]);

								// Saved names with no matching event are kept in the set but
								// trigger nothing.
								if(loadedState != null)
										loadedState.OnStateLoaded.Invoke();
						}
				}
		}
}
