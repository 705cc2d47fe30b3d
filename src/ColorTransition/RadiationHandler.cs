/*
 * Tracks the player's accumulated radiation dose, clamped to 0..maxDose, and maps it to one of
 * four bands (None, Green, Yellow, Red). The bands drive a UI icon, a blinking highlight and
 * periodic radiation damage. Irradiate, Deradiate and antiradin use change the dose, then call
 * UpdateState. UpdateState looks up the (old band, new band) pair in a transition table and runs
 * its handler, which starts or stops the Blink and Damage coroutines and recolors the highlight.
 * Radiation fields report entry and exit through a counter, and the dose is saved on the save
 * event and restored on level reload.
 */
using UnityEngine;
using System.Collections.Generic;
using ColorTransition;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class RadiationHandler : MonoBehaviour
{
	[SerializeField]
	float maxDose = 100;
	
	[SerializeField]
	AudioClip[] radiationSound;
	
	[SerializeField]
	DamageData yellowStateDamage;
	
	[SerializeField]
	DamageData redStateDamage;
	
	[SerializeField]
	Image skin;
	
	[SerializeField]
	Image highlight;

	const string saveName = "radiation";
	
	/// <summary>
	/// Dose at the last Save; Reset reverts to it, and Load keeps it when no stored value exists.
	/// </summary>
	float previousSaveRadiation;
	
	Player m_player;
	AudioSource m_source;
	
	/// <summary>
	/// Awake fills this with all twelve ordered pairs of distinct None, Green, Yellow and Red;
	/// UpdateState logs an error for any pair it cannot find here.
	/// </summary>
	Dictionary<Transition, System.Action> transitionTable = new Dictionary<Transition, System.Action>();
	
	/// <summary>
	/// Read by the Damage coroutine on every tick, so swapping this field changes a running loop's
	/// amount and delay without restarting it; setting it to null makes the loop end.
	/// </summary>
	DamageData m_damage = null;
	State state;
	float accumulatedRadiation = 0f;
	
	float greenLevel;
	float yellowLevel;
	
	/// <summary>
	/// Counts overlapping field triggers so that entering a second field while inside one does not
	/// restart blinking or sound.
	/// </summary>
	int radiationTriggerCount;
	bool inRadiationField = false;
	
	AudioSource pantSource;

	void Awake()
	{
		// A child object carries a second AudioSource so the panting clip plays independently of
		// the radiation one-shots on m_source.
		GameObject pantObject = new GameObject("Pant");
		pantObject.transform.SetParent(transform);
		pantSource = pantObject.AddComponent<AudioSource>();
		pantSource.playOnAwake = false;
		pantSource.clip = Singleton<AudioManager>.Instance.GetClip("pant");

		m_source = GetComponent<AudioSource>();
		m_player = transform.root.GetComponent<Player>();

		// Band limits at 30% and 70% of maxDose; with maxDose 100 that is Green up to 30, Yellow
		// up to 70 and Red above 70.
		greenLevel = maxDose * 0.3f;
		yellowLevel = maxDose * 0.7f;

		transitionTable.Add(new Transition(State.None, State.Green), NoneToGreen);
		transitionTable.Add(new Transition(State.None, State.Yellow), NoneToYellow);
		transitionTable.Add(new Transition(State.None, State.Red), NoneToRed);
	
		transitionTable.Add(new Transition(State.Green, State.None), GreenToNone);
		transitionTable.Add(new Transition(State.Green, State.Yellow), GreenToYellow);
		transitionTable.Add(new Transition(State.Green, State.Red), GreenToRed);
		
		transitionTable.Add(new Transition(State.Yellow, State.None), YellowToNone);
		transitionTable.Add(new Transition(State.Yellow, State.Green), YellowToGreen);
		transitionTable.Add(new Transition(State.Yellow, State.Red), YellowToRed);
		
		transitionTable.Add(new Transition(State.Red, State.None), RedToNone);
		transitionTable.Add(new Transition(State.Red, State.Green), RedToGreen);
		transitionTable.Add(new Transition(State.Red, State.Yellow), RedToYellow);
	}
	
	void OnEnable()
	{
		EventManager.Instance.OnUseItem += OnGetAntiradin;
		EventManager.Instance.OnLevelReloadEnd += Load;
		Singleton<UIManager>.Instance.OnOpenOptionsMenu += HideSkin;
		EventManager.Instance.OnSaveGame += Save;
	}
	
	/// <summary>
	/// True only in the None and Green bands, that is, a dose at or below greenLevel.
	/// </summary>
	public bool IsSafeDose
	{
		get { return state == State.Green || state == State.None; }
	}

	void Start()
	{
		// The icon starts hidden; Load and UpdateState show it again if the restored dose leaves
		// the None band.
		if (skin.gameObject.activeSelf)
		{
			skin.gameObject.SetActive(false);
		}
		
		Load();
		UpdateState();
	}
	
	void Update()
	{
		PlayPantSound();
	}
	
	void OnDisable()
	{
		EventManager.Instance.OnUseItem -= OnGetAntiradin;
		EventManager.Instance.OnLevelReloadEnd -= Load;
		Singleton<UIManager>.Instance.OnOpenOptionsMenu -= HideSkin;
		EventManager.Instance.OnSaveGame -= Save;
	}
	
	/// <summary>
	/// Also stores the dose in previousSaveRadiation, so a later reload without a stored key falls
	/// back to this value.
	/// </summary>
	void Save()
	{
		PlayerSaveManager.AddSave(saveName, accumulatedRadiation);
		previousSaveRadiation = accumulatedRadiation;
	}
	
	void Load()
	{
		// Reset clears the field state and reverts to the last saved dose before any stored value
		// replaces it.
		Reset();
		
		if (PlayerSaveManager.HasKey(saveName))
		{
			accumulatedRadiation = PlayerSaveManager.LoadSave<float>(saveName);
		}
		else
		{
			accumulatedRadiation = previousSaveRadiation;
		}
		
		UpdateState();
	}
	
	/// <summary>
	/// A true argument hides the icon; false shows it again unless the band is None.
	/// </summary>
	void HideSkin(bool enable)
	{
		if (enable)
		{
			if (skin.gameObject.activeSelf)
			{
				skin.gameObject.SetActive(false);
			}
		}
		else
		{
			if (state != State.None)
				skin.gameObject.SetActive(true);
		}
	}
	
	void Resume()
	{
		accumulatedRadiation = 0;
		UpdateState();
		
		if (inRadiationField)
		{
			StartCoroutine("PlaySound");
		}
	}
	
	void Reset()
	{
		accumulatedRadiation = previousSaveRadiation;
		radiationTriggerCount = 0;
		// Called while inRadiationField is still true, so it stops Blink and PlaySound and
		// restores full highlight alpha before the flag is cleared.
		OnExitRadiationField();
		inRadiationField = false;
		
		UpdateState();
	}

	/// <summary>
	/// Ignored while the player is dead; the sum is clamped, so 95 + 10 with maxDose 100 gives 100,
	/// and a negative value cannot push the dose below 0.
	/// </summary>
	public void Irradiate(float value)
	{
		if (m_player.FPPlayer.Dead.Active)
		{
			return;
		}

		accumulatedRadiation += value;
		accumulatedRadiation = Mathf.Clamp(accumulatedRadiation, 0, maxDose);
		
		UpdateState();
	}
	
	/// <summary>
	/// Only the first entry, while the flag is false, starts the sound loop, and it also starts
	/// blinking when the band is above None.
	/// </summary>
	public void OnEnterRadiationField()
	{
		radiationTriggerCount++;
		
		if (radiationTriggerCount > 0 && !inRadiationField)
		{
			inRadiationField = true;
			
			if (state != State.None)
			{
				StartCoroutine("Blink");
			}
			
			StartCoroutine("PlaySound");
		}
	}
	
	/// <summary>
	/// When the last trigger is left, blinking stops and alpha is forced back to 1 so the icon is
	/// not left half-faded.
	/// </summary>
	public void OnExitRadiationField()
	{
		if(!inRadiationField)
			return;
			
		radiationTriggerCount--;
		if (radiationTriggerCount <= 0 && inRadiationField)
		{
			inRadiationField = false;
			StopCoroutine("Blink");
			
			if (state != State.None)
			{
				Color color = highlight.color;
				color.a = 1;
				highlight.color = color;
			}
			
			StopCoroutine("PlaySound");
		}
	}
	
	/// <summary>
	/// Only items that cast to AntiradinItem lower the dose, and the result is floored at 0.
	/// </summary>
	public void OnGetAntiradin(IconItem icon)
	{
		if (accumulatedRadiation == 0)
			return;
		
		AntiradinItem antiradin = icon.Item as AntiradinItem;
		
		if (antiradin != null)
		{
			accumulatedRadiation -= antiradin.AntiRadiation;
			if (accumulatedRadiation < 0)
			{
				accumulatedRadiation = 0;
			}
			
			UpdateState();
		}
	}
	
	/// <summary>
	/// A remainder at or below 0.5 snaps to 0; for example, 3 minus 2.6 leaves 0.4, which becomes 0
	/// and puts the band at None.
	/// </summary>
	public void Deradiate(float amount)
	{
		if (accumulatedRadiation == 0)
			return;
		
		accumulatedRadiation -= amount;
		if(accumulatedRadiation <= 0.5f)
		{
			accumulatedRadiation = 0;
		}
		
		UpdateState();
	}

	/// <summary>
	/// Leaving None shows the icon and going to None hides it. Entering Yellow or Red from None or
	/// Green starts Damage, and dropping to Green or None stops it. Moves between Yellow and Red
	/// only swap m_damage, because the running Damage loop reads it on each tick.
	/// </summary>
	void NoneToGreen()
	{
		if (!skin.gameObject.activeSelf)
		{
			skin.gameObject.SetActive(true);
		}
		
		highlight.color = Color.green;
		
		if (inRadiationField)
		{
			StartCoroutine("Blink");
		}
	}
	
	void NoneToYellow()
	{
		if (!skin.gameObject.activeSelf)
		{
			skin.gameObject.SetActive(true);
		}
		
		highlight.color = Color.yellow;
		m_damage = yellowStateDamage;
		
		if (inRadiationField)
		{
			StartCoroutine("Blink");
		}

		StartCoroutine("Damage");
	}
	
	void NoneToRed()
	{
		if (!skin.gameObject.activeSelf)
		{
			skin.gameObject.SetActive(true);
		}
		
		highlight.color = Color.red;
		m_damage = redStateDamage;
		
		if (inRadiationField)
		{
			StartCoroutine("Blink");
		}
		
		StartCoroutine("Damage");
	}
	
	void GreenToNone()
	{
		if (skin.gameObject.activeSelf)
		{
			skin.gameObject.SetActive(false);
		}
		
		if (inRadiationField)
		{
			StopCoroutine("Blink");
		}
	}
	
	void GreenToYellow()
	{
		m_damage = yellowStateDamage;
		
		if (inRadiationField)
		{
			// Blink copies highlight.color when it starts, so it is restarted after the recolor;
			// otherwise it would keep writing the old color back.
			StopCoroutine("Blink");
			highlight.color = Color.yellow;
			StartCoroutine("Blink");
		}
		else
		{
			highlight.color = Color.yellow;
		}
		
		StartCoroutine("Damage");
	}
	
	void GreenToRed()
	{
		m_damage = redStateDamage;
		
		if (inRadiationField)
		{
			StopCoroutine("Blink");
			highlight.color = Color.red;
			StartCoroutine("Blink");
		}
		else
		{
			highlight.color = Color.red;
		}
		
		StartCoroutine("Damage");
	}
	
	void YellowToNone()
	{
		if (skin.gameObject.activeSelf)
		{
			skin.gameObject.SetActive(false);
		}
		
		if (inRadiationField)
		{
			StopCoroutine("Blink");
		}
		
		StopCoroutine("Damage");
	}
	
	void YellowToGreen()
	{
		if (inRadiationField)
		{
			StopCoroutine("Blink");
			highlight.color = Color.green;
			StartCoroutine("Blink");
		}
		else
		{
			highlight.color = Color.green;
		}
		
		StopCoroutine("Damage");
	}
	
	void YellowToRed()
	{
		m_damage = redStateDamage;
		
		if (inRadiationField)
		{
			StopCoroutine("Blink");
			highlight.color = Color.red;
			StartCoroutine("Blink");
		}
		else
		{
			highlight.color = Color.red;
		}
	}
	
	void RedToNone()
	{
		if (skin.gameObject.activeSelf)
		{
			skin.gameObject.SetActive(false);
		}
		
		if (inRadiationField)
		{
			StopCoroutine("Blink");
		}
		
		StopCoroutine("Damage");
	}
	
	void RedToGreen()
	{
		if (inRadiationField)
		{
			StopCoroutine("Blink");
			highlight.color = Color.green;
			StartCoroutine("Blink");
		}
		else
		{
			highlight.color = Color.green;
		}
		
		StopCoroutine("Damage");
	}
	
	void RedToYellow()
	{
		if (inRadiationField)
		{
			StopCoroutine("Blink");
			highlight.color = Color.yellow;
			StartCoroutine("Blink");
		}
		else
		{
			highlight.color = Color.yellow;
		}
		
		m_damage = yellowStateDamage;
	}
	
	/// <summary>
	/// Maps the dose to a band: below 0.5 is None, then up to greenLevel, then up to yellowLevel,
	/// else Red. With maxDose 100, 0.4 gives None, 30 gives Green, 30.1 gives Yellow and 70.5 gives
	/// Red. state changes only after the handler runs, and a missing pair leaves it unchanged.
	/// </summary>
	void UpdateState()
	{
		State inState = State.None;
		if (accumulatedRadiation < 0.5f)
		{
			inState = State.None;
		}
		else if (accumulatedRadiation <= greenLevel)
		{
			inState = State.Green;
		}
		else if (accumulatedRadiation <= yellowLevel)
		{
			inState = State.Yellow;
		}
		else
		{
			inState = State.Red;
		}
		
		if (state != inState)
		{
			Transition transition = new Transition(state, inState);
			System.Action outAction = null;
			
			if (transitionTable.TryGetValue(transition, out outAction))
			{
				outAction();
				state = inState;
			}
			else
			{
				Debug.LogError(transition);
			}
		}
	}
	
	/// <summary>
	/// Fades alpha from 1 to 0 and back at 0.5 per second, so each half-cycle takes about two
	/// seconds. The ends snap to exactly 0 and 1 because the next direction is chosen by comparing
	/// alpha with exactly 1.
	/// </summary>
	System.Collections.IEnumerator Blink()
	{
		Color color = highlight.color;
		float speed = 0.5f;
		
		var wait = new WaitForEndOfFrame();
		
		while (true)
		{
			float alpha = highlight.color.a == 1f ? 0 : 1;
			
			if (highlight.color.a == 1f)
			{
				while (highlight.color.a > alpha)
				{
					color.a -= Time.deltaTime * speed;
					highlight.color = color;
					yield return wait;
				}

				color.a = 0;
				highlight.color = color;
			}
			else
			{
				while (highlight.color.a < alpha)
				{
					color.a += Time.deltaTime * speed;
					highlight.color = color;
					yield return wait;
				}

				color.a = 1;
				highlight.color = color;
			}
		}
	}

	/// <summary>
	/// Deals m_damage.damage as radiation damage every m_damage.delay seconds, until a transition
	/// handler stops it or m_damage or m_player is null.
	/// </summary>
	System.Collections.IEnumerator Damage()
	{
		while (true)
		{
			if(m_damage != null && m_player != null)
			{
				m_player.DamageHandler.Damage(new DamageInfo(m_damage.damage, null, DamageInfo.DamageType.Radiation));
				yield return new WaitForSeconds(m_damage.delay);
			}
			else
			{
				yield break;
			}
		}
	}

	/// <summary>
	/// Plays random clips back to back, waiting for each clip's length; it idles frame by frame
	/// while a level loads and ends if the player dies.
	/// </summary>
	System.Collections.IEnumerator PlaySound()
	{
		int index = 0;
		
		while (true)
		{
			if(m_player.FPPlayer.Dead.Active)
			{
				yield break;
			}

			if(SceneLoadManager.Instance.LevelLoading)
			{
				yield return null;
				continue;
			}

			// The integer overload of Random.Range excludes the upper bound, so index stays inside
			// the array.
			index = Random.Range(0, radiationSound.Length);
			m_source.PlayOneShot(radiationSound[index]);
			yield return new WaitForSeconds(radiationSound[index].length);
		}
	}

	/// <summary>
	/// Runs every frame: it starts the pant clip when HP is below 20 percent and the clip is not
	/// already playing, and it stops the clip on death.
	/// </summary>
	void PlayPantSound()
	{
		if(m_player.FPPlayer.Dead.Active)
		{
			if(pantSource.isPlaying)
			{
				pantSource.Stop();
			}
		}
		else if(m_player.FPPlayer.GetPlayerHpPercent() < 20 && !pantSource.isPlaying)
		{
			if(pantSource.clip != null)
			{
				pantSource.Play();
			}
		}
	}
}

namespace ColorTransition
{
	/// <summary>
	/// Relies on default struct value equality, so two Transitions with equal From and To find the
	/// same dictionary entry.
	/// </summary>
	public struct Transition
	{
		public Transition(State from, State to)
		{
			From = (int)from;
			To = (int)to;
		}

		public int From { get; private set; }
		public int To { get; private set; }

		public override string ToString()
		{
			return string.Format("From state {0}, to state {1}", (State)From, (State)To);
		}
	}
	
	/// <summary>
	/// Damage per tick and seconds between ticks for the Damage coroutine.
	/// </summary>
	[System.Serializable]
	public class DamageData
	{
		public float damage = 1f;
		public float delay = 1f;
	}
}
