/*
 * Drives a battery flashlight on the same object's Light. Switching it on starts a coroutine that
 * drains one unit of charge per second of play. At zero charge the light flickers and dims a
 * limited number of times, then goes out with a help text. Recharge refills the charge and the
 * flicker budget, and can pull a flickering light back to steady. State is stored whenever
 * EventManager.OnSaveGame fires and restored in Start, otherwise it defaults to 200 charge, 20
 * flickers, off.
 */
using System;
using UnityEngine;
using System.Collections;
using Localization;

[Serializable]
public class FlashLight : MonoBehaviour
{
	public enum STATE { None, On, Off, Blink }
	
	[SerializeField] private LocalizedStringBundle helpMsg;
	[SerializeField] private float minAmount = 0.2f;

	[Serializable]
	private class Save
	{
		public Save(FlashLight flashLight)
		{
			BatteryCharge = flashLight.BatteryCharge;
			BinkCount = flashLight.BinkCount;
			LightIntensity = flashLight.LightIntensity;
			State = flashLight.State;
		}
		
		public float BatteryCharge { get; private set; }
		public int BinkCount { get; private set; }
		public float LightIntensity { get; private set; }
		public FlashLight.STATE State { get; private set; }
	}
	
	public float LightIntensity { get; private set; }
	
	public float BatteryCharge { get; private set; }
	public int BinkCount { get; private set; }
	
	public FlashLight.STATE State { get; private set; }
	
	private Light m_light;
	
	private float m_intensityStep;
	
	public float ChargeAmount
	{
		// 200 counts as a full battery, so a charge of 50 reads as 0.25.
		get { return Mathf.Clamp01(BatteryCharge / 200); }
	}
	
	void Awake()
	{
		m_light = GetComponent<Light>();
		LightIntensity = m_light.intensity;
		
		// float to 2
		m_intensityStep = m_light.intensity / 20 * 2;
		MathfHelper.Round(ref m_intensityStep, 2);
	}
	
	void Start()
	{
		// Start runs after Awake, so m_light exists when Init calls SetState. State starts as
		// None, so a saved On or Blink state restarts the drain.
		if (Load() == false)
		{ 
			Init(200, 20, STATE.Off);
		}
	}
	
	void OnEnable()
	{
		EventManager.Instance.OnSaveGame += MakeSave;
	}
	
	void OnDisable()
	{
		EventManager.Instance.OnSaveGame -= MakeSave;
	}
	
	private void MakeSave()
	{
		PlayerSaveManager.AddSave("flashLight", new Save(this));
	}

	private bool Load()
	{
		Save save = PlayerSaveManager.LoadSave<Save>("flashLight");
		
		if (save != null)
		{
			Init(save.BatteryCharge, save.BinkCount, save.State);
			return true;
		}
		
		return false;
	}
	
	public void Reset()
	{
		m_light.intensity = LightIntensity;
		Init(200, 20, STATE.Off);
	}

	private void Init(float charge, int blinkLeft, STATE state)
	{
		BatteryCharge = charge;
		BinkCount = blinkLeft;
		
		SetState(state);
	}
	
	public void Recharge(float charge)
	{
		BatteryCharge += charge;
		BatteryCharge = Mathf.Clamp(BatteryCharge, 0, 200);
		
		BinkCount = 20;
		m_light.intensity = LightIntensity;
		
		// return to enable state
		if (State == STATE.Blink)
		{
			State = STATE.On;
		}
	}
	
	public void SetState(STATE newState)
	{
		if(!Config.endlessFlashlight)
		{
			switch (newState)
			{
			case STATE.On:
				if (State == STATE.Off || State == STATE.None)
				{
					// Switching on needs more charge than minAmount, 0.2 by default. A refusal
					// from None is silent, while a refusal from Off shows the help text.
					if (BatteryCharge > minAmount)
					{
						m_light.enabled = true;
						State = newState;
						// The coroutine is started by name so that StopCoroutine with the same
						// name in the Off case can stop it.
						StartCoroutine("BatteryDiscarge");
					}
					else if (State == STATE.Off)
					{
						Singleton<UIManager>.Instance.ShowText((string)helpMsg);
					}
				}
				break;
			case STATE.Off:
				if (State != STATE.Off)
				{
					StopCoroutine("BatteryDiscarge");
				
					if (m_light.enabled)
					{
						m_light.enabled = false; 
					}
				
					State = newState;
				}
				break;
			case STATE.Blink:
				// Accepted only from None, which is how a loaded Blink state resumes flickering.
				if (State == STATE.None)
				{
					m_light.enabled = true;
					State = newState;
					StartCoroutine("BatteryDiscarge");
				}
				break;
			}
		}
		
		else
		{
			if (newState == STATE.On && State != STATE.On)
			{
				m_light.enabled = true;
			}
			else if (newState == STATE.Off && State != STATE.Off)
			{
				m_light.enabled = false;
			}
			State = newState;
		}
	}
	
	private IEnumerator BatteryDiscarge()
	{
		WaitForEndOfFrame timer = new WaitForEndOfFrame();
		
		while (true)
		{
			while (BatteryCharge > 0)
			{
				BatteryCharge -= Time.deltaTime;
			
				yield return timer;
			}
		
			// With the flicker budget already used up, the light goes straight out.
			if (BinkCount > 0)
			{
				State = STATE.Blink;
			
				// wait blink count
				do
				{
					// switch light
					m_light.enabled = m_light.enabled ? false : true;
				
					// "death light"
					if (!m_light.enabled)
					{
						m_light.intensity -= m_intensityStep;
					}
				
					yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f,0.5f));
				
					// The loop ends early once State leaves Blink, which Recharge does by setting
					// it to On.
					BinkCount--;
				} while (BinkCount > 0 && State == STATE.Blink);
			}
		
			// ok, battery power out
			// disable light & show message
			if (BatteryCharge <= 0)
			{
				if (m_light.enabled)
				{
					m_light.enabled = false;
				}
			
				State = STATE.Off;
			
				Singleton<UIManager>.Instance.ShowText((string)helpMsg);
			
				break;
			}
			else
			{
				// Reached when Recharge added charge during flickering. Full intensity and steady
				// light return, and the outer loop drains again.
				Debug.Log("Restart Discharge");
				m_light.intensity = LightIntensity;
				
				if (!m_light.enabled)
				{
					m_light.enabled = true;
				}
				
				State = STATE.On;
			}
		}
	}
}
