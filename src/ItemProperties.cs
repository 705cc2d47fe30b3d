/*
 * Item detail window that shows name, description, weight, price and one row per stat. Show clears
 * the previous rows and fills the texts. AddPropertys then clones the template line for each stat,
 * and the template itself shows weight as the last row. Rows are described by the serialized
 * Description, whose array order must follow Id. Close destroys the clones, hides the template,
 * runs the stored callback and hides the window.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ItemProperties : BaseUIWindow {

	#region content classes
	[System.Serializable]
	public class LineDescription
	{
		public Localization.LocalizedStringBundle text;
		public Sprite sprite;
	}

	[System.Serializable]
	public class CustomLineDescription : LineDescription
	{
		public string typeName;
	}

	[System.Serializable]
	public class Description
	{
		/// <summary>
		/// Each constant is an index into both Names and the serialized description array; for
		/// example Names[13] is "fire rate", matching fireRate = 13.
		/// </summary>
		public static class Id
		{
			public const int antiradin = 0;
			public const int energy = 1;
			public const int battery = 2;
			public const int heal = 3;

			public const int weight = 4;

			public const int armor = 5;
			public const int protectionChemical = 6;
			public const int protectionHeat = 7;
			public const int protectionPsycho = 8;
			public const int protectionRadiation = 9;

			public const int accuracy = 10;
			public const int comfort = 11;
			public const int damage = 12;
			public const int fireRate = 13;
			public const int ammoCapacity = 14;
			public const int caliber = 15;

			public const int food = 16;
			public const int water = 17;

			public const int slowdown = 18;

			public const int time = 19;
			public const int bleeding = 20;


			public static string[] Names = 
			{
				"antiradin", 
				"energy", 
				"battery", 
				"heal", 
				"weight", 
				"armor", 
				"chemical", 
				"heat", 
				"psycho", 
				"radiation", 
				"accuracy", 
				"comfort", 
				"damage", 
				"fire rate", 
				"ammo capacity", 
				"caliber",
				"food",
				"water",
				"slowdown",
				"time",
				"bleeding"
			};

			/// <summary>
			/// Reverse lookup from a name to its index. The match is exact and case-sensitive, so
			/// "Fire rate" returns -1.
			/// </summary>
			public static int GetByID(string name)
			{
				return System.Array.FindIndex<string>(Names, x => x == name);
			}
		}

		[SerializeField] private LineDescription[] description;

		/// <summary>
		/// No bounds check, so an inspector array shorter than the requested Id throws.
		/// </summary>
		public LineDescription Get(int index)
		{
			return description[index];
		}

		/// <summary>
		/// Returns null for a name not in Id.Names, so callers can try customDescriptions next.
		/// </summary>
		public LineDescription GetByName(string name)
		{
			LineDescription description = null;

			int index = System.Array.FindIndex<string>(Id.Names, x => x == name);
			if(index != -1)
			   description = this.description[index];

			return description;
		}
	}
	#endregion

	[SerializeField] private Button close;
	[SerializeField] private ItemPropertiesLine line;
	[SerializeField] private Text itemName, description, weight, price;

	/// <summary>
	/// Passed to string.Format as the format text, with the weight or price as the single argument.
	/// </summary>
	[SerializeField] private Localization.LocalizedStringBundle 
		moneyString = new Localization.LocalizedStringBundle(), 
		questItemString = new Localization.LocalizedStringBundle(), 
		weightString = new Localization.LocalizedStringBundle();

	/// <summary>
	/// Holds only the clones. The template line is never added, so Clear never destroys it.
	/// </summary>
	private List<ItemPropertiesLine> lineHolder = new List<ItemPropertiesLine>();

	/// <summary>
	/// Replaced on every Show, and may be null; invoked from Close.
	/// </summary>
	private System.Action OnClickCallback;
	[SerializeField] private Description lineDescription;
	/// <summary>
	/// Fallback rows looked up by typeName when a property name is not one of Id.Names.
	/// </summary>
	[SerializeField] private List<CustomLineDescription> customDescriptions;

	protected override void Awake()
	{
		base.Awake();
		close.onClick.AddListener(Close);
	}

	public void Show(BaseItem item, System.Action callback = null)
	{
		// Drops the rows of the previously shown item so they do not pile up.
		Clear();

		OnClickCallback = callback;

		itemName.text = Localization.LocalizationManager.GetLocalized(item.Name, SystemLanguage.Unknown);
		weight.text = string.Format((string)weightString, item.TotalWeight);
		price.text = item.IsQuestItem ? (string)questItemString : string.Format((string)moneyString, item.ScaledPrice);
		string desc = Localization.LocalizationManager.GetLocalized(item.Description, SystemLanguage.Unknown);
		// A null or empty localized description leaves the field blank.
		if(!string.IsNullOrEmpty(desc))
			description.text = desc;
		else
			description.text = string.Empty;

		AddPropertys(item);

		// Weight goes on the template rather than a clone, and SetAsLastSibling moves it after
		// every clone in the layout. The "0.##" format gives 2.5 as "2.5", 3 as "3" and 1.256 as
		// "1.26".
		this.line.Setup(lineDescription.Get(Description.Id.weight), item.TotalWeight.ToString("0.##"));
		this.line.transform.SetAsLastSibling();

		SetActive(true);
	}

	private ItemPropertiesLine MakeLine()
	{
		var line = GameObject.Instantiate<ItemPropertiesLine>(this.line);
		// Passing false keeps the clone's local layout values under the template's parent instead
		// of preserving its world position.
		line.transform.SetParent(this.line.transform.parent, false);
		lineHolder.Add(line);
		return line;
	}

	/// <summary>
	/// Looks up the drug's script on the scene's ScriptExecutor. It adds one row per script
	/// variable whose type matches a built-in name or a custom typeName; other variables are
	/// skipped without a log.
	/// </summary>
	private void MakeLinesForKit(DrugItem kit)
	{
		var gameExecutor = GameObject.FindObjectOfType<ScriptExecutor>();
		var script = gameExecutor.GetScript(kit.ScriptName);

		var variables = script.variables;			
		if(variables == null)
		{
			Debug.LogError("Error while creating lines for " + kit.HealPower);
			return;
		}

		foreach (var variable in variables) {
			var data = lineDescription.GetByName(variable.type);
			if(data == null)
				data = customDescriptions.Find(x => x.typeName == variable.type);
			if(data != null)
				MakeLine().Setup(data, variable.value);
		}
	}

	private void AddPropertys(BaseItem item)
	{
		// Types are compared exactly, so a subclass of any type other than DrugItem matches no
		// branch and gets no extra rows.
		var itemType = item.GetType();

		if (itemType == typeof(ArmorItem))
		{
			var armor = (ArmorItem)item;

			MakeLine().Setup(lineDescription.Get(Description.Id.armor), armor.Strength.ToString());
			if (armor.Features != null)
			{
				foreach (var feature in armor.Features)
				{
					// Armor feature types outside these five cases add no row.
					switch (feature.Type)
					{
						case ArmorFeature.TYPE.Chemical:
							MakeLine().Setup(lineDescription.Get(Description.Id.protectionChemical), feature.Power.ToString());
							break;
						case ArmorFeature.TYPE.Heat:
							MakeLine().Setup(lineDescription.Get(Description.Id.protectionHeat), feature.Power.ToString());
							break;
						case ArmorFeature.TYPE.Psycho:
							MakeLine().Setup(lineDescription.Get(Description.Id.protectionPsycho), feature.Power.ToString());
							break;
						case ArmorFeature.TYPE.Radiation:
							MakeLine().Setup(lineDescription.Get(Description.Id.protectionRadiation), feature.Power.ToString());
							break;
						case ArmorFeature.TYPE.Slowdown:
							MakeLine().Setup(lineDescription.Get(Description.Id.slowdown), feature.Power.ToString());
							break;
					}
				}
			}
		}
		else if (itemType == typeof(WeaponItem))
		{
			var weapon = (WeaponItem)item;
			CustomPropertiesList customPropertiesList =
				ObjectManager.Instance.GetPrefab(weapon.ModelPath).GetComponent<CustomPropertiesList>();
			// Unity's Component-to-bool test is false when the prefab has no CustomPropertiesList.
			// In that case the six fixed weapon stats are listed; otherwise only the prefab's
			// listed properties are shown.
			if (!customPropertiesList)
			{

				MakeLine().Setup(lineDescription.Get(Description.Id.accuracy), weapon.Accuracy.ToString());
				MakeLine().Setup(lineDescription.Get(Description.Id.comfort), weapon.Comfort.ToString());
				MakeLine().Setup(lineDescription.Get(Description.Id.damage), weapon.Damage.ToString());
				MakeLine().Setup(lineDescription.Get(Description.Id.fireRate), weapon.FireRate.ToString());
				MakeLine().Setup(lineDescription.Get(Description.Id.ammoCapacity), weapon.AmmoCount.ToString());
				MakeLine().Setup(lineDescription.Get(Description.Id.caliber), Config.GetAmmoName(weapon.Caliber));
			}
			else
			{
				for (int i = 0; i < customPropertiesList.Properties.Count; i++)
				{
					LineDescription description =
						lineDescription.GetByName(customPropertiesList.Properties[i].PropertyName);
					if (description == null)
					{
						description = customDescriptions
							.Find(x => x.typeName == customPropertiesList.Properties[i].PropertyName);
					}

					// Unknown property names are logged and skipped, so the remaining rows still
					// appear.
					if (description == null)
						Debug.LogError("No description " + customPropertiesList.Properties[i].PropertyName + " was found");
					else
						MakeLine().Setup(description, customPropertiesList.Properties[i].Value);
				}
			}
		}
		else if (itemType == typeof(AmmoItem))
		{
			var ammo = (AmmoItem)item;
			MakeLine().Setup(lineDescription.Get(Description.Id.caliber), Config.GetAmmoName(ammo.Caliber));
		}
		else if(itemType == typeof(AntiradinItem))
		{
			var antiradin = (AntiradinItem)item;
			MakeLine().Setup(lineDescription.Get(Description.Id.antiradin), antiradin.AntiRadiation.ToString());
		}
		else if(itemType == typeof(BatteryItem))
		{
			var battery = (BatteryItem)item;
			MakeLine().Setup(lineDescription.Get(Description.Id.battery), battery.Capacity.ToString());
		}
		else if(itemType == typeof(DrugItem) || itemType.IsSubclassOf(typeof(DrugItem)))
		{
			var drug = (DrugItem)item;
			MakeLinesForKit(drug);

			if(itemType == typeof(AquaItem))
			{
				var aqua = (AquaItem)item;
				MakeLine().Setup(lineDescription.Get(Description.Id.water), aqua.Calories.ToString());
			}
			else if(itemType == typeof(FoodItem))
			{
				var food = (FoodItem)item;
				MakeLine().Setup(lineDescription.Get(Description.Id.food), food.Calories.ToString());
			}
		}
		else if(itemType == typeof(EnergyItem))
		{
			var energy = (EnergyItem)item;
			MakeLine().Setup(lineDescription.Get(Description.Id.energy), energy.Energy.ToString());
		}
		else if(itemType == typeof(SpecialItem))
		{
			var special = (SpecialItem)item;

			var info = special.Infos;
			for(int i = 0; i < info.features.Count; i++)
			{
				var feature = info.features[i];
				// Feature names are matched against Id.Names; an unknown name is logged and
				// skipped.
				int descIndex = Description.Id.GetByID(feature.featureName);
				if(descIndex == -1)
				{
					Debug.LogError("No feature with name " + feature.featureName);
					continue;
				}
				MakeLine().Setup(lineDescription.Get(descIndex), feature.featureValue.ToString());
			}
		}
	}

	/// <summary>
	/// The callback runs after the rows are cleared but before the window is hidden.
	/// </summary>
	public void Close()
	{
		Clear();
		line.Close();

		if(OnClickCallback != null)
			OnClickCallback();

		SetActive(false);
	}

	public void Clear()
	{
		// Unity's Destroy takes effect at the end of the frame, but the list is emptied at once so
		// later MakeLine calls do not add to stale entries.
		for(int i = 0; i < lineHolder.Count; i++)
			Destroy(lineHolder[i].gameObject);
		lineHolder.Clear();
	}
}
