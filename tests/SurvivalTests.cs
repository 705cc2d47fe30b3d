/*
 * Drives the player's survival handlers through a fresh game and checks their effects on health,
 * on their UI and on their sounds. Zones are made from JSON on new objects and fed trigger
 * messages directly with SendMessage, so no physics step is needed to put the player in or out of
 * them. The saving tests follow one order: change a level, Save, change it again, Restart, then
 * assert that the saved value returned. This shows the restart reloads the save rather than
 * keeping the live state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.PlayerTests;
using static Tests.Inspector;

namespace Tests
{
	// Survival: radiation, toxicity, bleeding, hunger and thirst, damage zones and detectors, the flashlight.
	public class SurvivalTests
	{
		static Player P { get { return Player.Instance; } }

		/// <summary>
		/// Sending this collider in OnTriggerEnter is what makes a zone treat the player as inside.
		/// </summary>
		static Collider Body { get { return P.GetComponent<Collider>(); } }

		/// <summary>
		/// AddComponent runs the zone's Awake before FromJsonOverwrite writes its fields, and keys
		/// absent from the JSON keep their defaults. The one frame then lets Start run with the
		/// written values. The BoxCollider is added before the zone so it exists from the zone's
		/// first callback.
		/// </summary>
		static T Zone<T>( string json ) where T : MonoBehaviour
		{
			var go = new GameObject( typeof( T ).Name );
			go.AddComponent<BoxCollider>();
			var zone = go.AddComponent<T>();
			JsonUtility.FromJsonOverwrite( json, zone );
			EngineHost.Frames( 1 );
			return zone;
		}

		/// <summary>
		/// SaveGame is followed by ten frames before the test changes any state, so the values
		/// written are the ones asserted after Restart.
		/// </summary>
		static void Save()
		{
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 10 );
		}

		/// <summary>
		/// RestartGame reloads from the last save; sixty frames let the level come back before the
		/// next asserts.
		/// </summary>
		static void Restart()
		{
			EventManager.Instance.RestartGame();
			EngineHost.Frames( 60 );
		}

		[Fact]
		public void ARadiationZoneIrradiatesThePlayerInItAndTheDoseHurtsAndIsSaved()
		{
			Game.NewGame();
			var rad = P.RadiationHandler;
			var zone = Zone<DamageZone>( "{\"damageType\":7,\"power\":10,\"injuryTime\":1,\"damage\":0}" );
			var skin = Get<Image>( rad, "skin" );
			var inZone = false;
			Get<UnityEngine.Events.UnityEvent>( zone, "onHasPlayers" ).AddListener( () => inZone = true );
			Get<UnityEngine.Events.UnityEvent>( zone, "onNoPlayers" ).AddListener( () => inZone = false );

			// A collider not on the player fires neither event, so only the player's entry sets
			// inZone.
			zone.SendMessage( "OnTriggerEnter", new GameObject( "Not the player" ).AddComponent<BoxCollider>() );
			Assert.False( inZone );
			zone.SendMessage( "OnTriggerEnter", Body );
			Assert.True( inZone );
			var clips = rad.GetComponent<AudioSource>();
			Assert.True( clips.isPlaying );
			// Power 10 over 30 * 5 + 5 frames gives the dose of 50 asserted next, ten for each of
			// the five seconds the frame count is written as.
			EngineHost.Frames( 30 * 5 + 5 );
			Assert.Equal( 50f, Get<float>( rad, "accumulatedRadiation" ) );
			Assert.True( skin.gameObject.activeSelf );
			Assert.Equal( Color.yellow, Get<Image>( rad, "highlight" ).color, new ColorComparer() );
			Assert.False( rad.IsSafeDose );
			Assert.InRange( P.DamageHandler.CurrentHealth, 90f, 99f ); // yellow state: 1 per second

			Assert.True( clips.isPlaying ); // the field clips repeat while in the field
			zone.SendMessage( "OnTriggerExit", Body );
			Assert.False( inZone );
			EngineHost.Frames( 15 );
			// Fifteen frames after leaving, the field clips have stopped.
			Assert.False( clips.isPlaying );
			Save();
			// Deradiate(45) leaves a dose of 5, which counts as safe; the Restart then brings back
			// the saved 50.
			rad.Deradiate( 45f );
			Assert.True( rad.IsSafeDose );
			Restart();
			Assert.Equal( 50f, Get<float>( rad, "accumulatedRadiation" ) );

			// Taking 49.6 from 50 leaves 0.4, yet the dose reads exactly 0, so a remainder this
			// small is cleared. With it the skin hides, and 90 frames pass without any loss of
			// health.
			rad.Deradiate( 49.6f );
			Assert.Equal( 0f, Get<float>( rad, "accumulatedRadiation" ) );
			Assert.False( skin.gameObject.activeSelf );
			var hp = P.DamageHandler.CurrentHealth;
			EngineHost.Frames( 90 );
			Assert.Equal( hp, P.DamageHandler.CurrentHealth );
		}

		// A restart while in a field ends the field's clips; the reloaded level starts them anew on entry.
		[Fact]
		public void ARestartInARadiationFieldStopsItsClips()
		{
			Game.NewGame();
			var zone = Zone<DamageZone>( "{\"damageType\":7,\"power\":10,\"injuryTime\":1,\"damage\":0}" );
			zone.SendMessage( "OnTriggerEnter", Body );
			var clips = P.RadiationHandler.GetComponent<AudioSource>();
			Assert.True( clips.isPlaying );

			Restart();
			// The same 15 frames given after leaving a field in the test above.
			EngineHost.Frames( 15 );
			Assert.False( clips.isPlaying );
		}

		[Fact]
		public void AChemicalZoneAddsToxicityWhoseStateHurtsEveryFrameAndIsSaved()
		{
			Game.NewGame();
			var tox = P.ToxicityHandler;
			var zone = Zone<DamageZone>( "{\"damageType\":8,\"power\":20,\"injuryTime\":1,\"damage\":0}" );

			zone.SendMessage( "OnTriggerEnter", Body );
			// Power 20 over two seconds of frames gives 40. That level still counts as safe and
			// shows the image but does no harm, so health stays at 100.
			EngineHost.Frames( 30 * 2 + 5 );
			Assert.Equal( 40f, tox.ToxicityLevel );
			Assert.True( tox.IsSafe );
			Assert.True( Get<Image>( tox, "image" ).gameObject.activeSelf );
			Assert.Equal( 100f, P.DamageHandler.CurrentHealth );

			// Another second in the zone raises the level to 60, past the safe range. The unsafe
			// state then costs about 3 health over the next 30 frames.
			EngineHost.Frames( 30 );
			zone.SendMessage( "OnTriggerExit", Body );
			Assert.False( tox.IsSafe );
			EngineHost.Frames( 30 );
			Assert.InRange( P.DamageHandler.CurrentHealth, 96.5f, 97.5f ); // 3 per second

			Save();
			// Detoxicate stops at 0, and a negative AddToxicity does not push below it; the
			// Restart restores the 60 saved just before.
			tox.Detoxicate( 60f );
			Assert.Equal( 0f, tox.ToxicityLevel );
			tox.AddToxicity( -5f );
			Assert.Equal( 0f, tox.ToxicityLevel );
			Restart();
			Assert.Equal( 60f, tox.ToxicityLevel );
		}

		[Fact]
		public void HitsStartBleedingThatHurtsAboveItsThresholdDecaysAndIsSaved()
		{
			Game.NewGame();
			var bleeding = P.BleedingHandler;

			// A 50-point fall hit leaves bleeding at 0, while a 25-point physical hit raises it to
			// 20.
			P.DamageHandler.Damage( new DamageInfo( 50f, null, DamageInfo.DamageType.Fall ) );
			Assert.Equal( 0f, bleeding.BleedingLevel );
			P.DamageHandler.Damage( new DamageInfo( 25f, null, DamageInfo.DamageType.Physical ) );
			Assert.Equal( 20f, bleeding.BleedingLevel );
			Assert.False( bleeding.IsSafe );
			Set( bleeding, "removeBleedingSpeed", 0f ); // held for the save round trip
			Save();
			// RemoveBleeding(20) empties the level to safe; the Restart brings back the saved 20.
			bleeding.RemoveBleeding( 20f );
			Assert.True( bleeding.IsSafe );
			Restart();
			Assert.Equal( 20f, bleeding.BleedingLevel );

			Set( bleeding, "removeBleedingSpeed", 4f );
			var hp = P.DamageHandler.CurrentHealth;
			// Over these 30 frames the level falls from 20 to about 16. The health lost, a tenth
			// of the level each second, lies between 1.6 at level 16 and 2.0 at level 20.
			EngineHost.Frames( 30 );
			Assert.InRange( bleeding.BleedingLevel, 15.9f, 16.1f ); // decays 4 per second
			Assert.InRange( hp - P.DamageHandler.CurrentHealth, 1.6f, 2.0f ); // a tenth of the level per second
		}

		[Fact]
		public void HungerAndThirstGrowWithTimeHurtInTheirDangerStatesAndAreSaved()
		{
			Game.NewGame();
			var hungry = P.HungryHandler;
			// Frames(300, 1f) passes 300 frames of one second each, so hunger rises by about one a
			// second to near 300 and stays in the green, harmless state.
			EngineHost.Frames( 300, 1f );
			Assert.InRange( hungry.HungryLevel.hungry, 299f, 302f );
			Assert.Equal( ColorTransition.State.Green, hungry.HungryLevel.State );
			Assert.True( hungry.IsSafe );
			Assert.Equal( 100f, P.DamageHandler.CurrentHealth );

			// At about 600 the thirst level is Yellow, which is enough to make IsSafe false and
			// start costing health.
			EngineHost.Frames( 300, 1f );
			Assert.Equal( ColorTransition.State.Yellow, hungry.ThirstyLevel.State );
			Assert.False( hungry.IsSafe );
			Assert.True( P.DamageHandler.CurrentHealth < 100f );

			// Eat(600) takes hunger back to the None state and hides its skin.
			hungry.HungryLevel.Eat( 600f );
			Assert.Equal( ColorTransition.State.None, hungry.HungryLevel.State );
			Assert.False( hungry.HungryLevel.skin.gameObject.activeSelf );
			Save();
			// Burn(1000) sets thirst to exactly 1000 after the save; the Restart restores the
			// roughly 600 it had when saved.
			hungry.ThirstyLevel.Burn( 1000f );
			Assert.Equal( 1000f, hungry.ThirstyLevel.hungry );
			Restart();
			Assert.InRange( hungry.ThirstyLevel.hungry, 600f, 605f );
		}

		// An item script as the level's executor runs it for a used item, written with a fractional time and a line break before a semicolon.
		[Fact]
		public void ItemScriptsReadFractionalTimesInACommaLocaleAndSkipTheSpacesBeforeTheirSemicolons()
		{
			Game.NewGame();
			var executor = Object.FindObjectOfType<ScriptExecutor>();
			var hungry = P.HungryHandler.HungryLevel;
			hungry.hungry = 500f;
			var culture = System.Globalization.CultureInfo.CurrentCulture;
			// ru-RU writes decimals with a comma, so the script's 0.5 must be read independently
			// of the current culture. The finally puts the culture back for later tests.
			System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo( "ru-RU" );
			try {
				var log = DialogueTests.Logged( () => {
					Get<List<ScriptExecutor.Script>>( executor, "scripts" ).Add( executor.CompileScript( "{calories=100:food;time=0.5:time;}\nAddCalories(calories):time\n;", "Snack" ).Clone() );
					// Starting from hunger 500, four frames of 0.25 seconds make one second,
					// enough for the half-second script to finish.
					EngineHost.Frames( 4, 0.25f );
				} );
				Assert.DoesNotContain( "[Error]", log );
				Assert.InRange( hungry.hungry, 400f, 402f ); // 100 calories over half a second, +1 a second from the clock
			} finally {
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
		}

		// From yellow to red the hunger hurts at the red state's pace.
		[Fact]
		public void HungerTurningRedHurtsAtTheRedPace()
		{
			Game.NewGame();
			var hunger = P.HungryHandler.HungryLevel;
			// A red state damage of 1 every 0.25 seconds is 4 per second, so the 30 frames after
			// the two Burn calls should cost between 3 and 5 health.
			Set( hunger, "redStateDamage", new ColorTransition.DamageData { damage = 1f, delay = 0.25f } );
			hunger.Burn( 600f );
			// Fifteen frames pass in the earlier state before the second Burn reaches Red, so the
			// red pace must take over from a state already running.
			EngineHost.Frames( 15 );
			hunger.Burn( 200f );
			Assert.Equal( ColorTransition.State.Red, hunger.State );

			var hp = P.DamageHandler.CurrentHealth;
			EngineHost.Frames( 30 );
			Assert.InRange( hp - P.DamageHandler.CurrentHealth, 3f, 5f );
		}

		[Fact]
		public void AWornDetectorShowsTheLevelOfTheZonesItSensesAboveItsThreshold()
		{
			Game.NewGame();
			var items = SQLite.Instance.GetAllItems( true );
			var detector = items.Find( i => i.Name == "gadget_detector" );
			// Each item is used on the player, then found among the inventory icons and worn
			// through its Wear button, with the inventory toggled open and shut around it.
			foreach ( var item in new[] { items.Find( i => i.Name == "armor_jacket" ), detector } ) {
				PickUpManager.Instance.GetPickUp( item ).OnUse( P );
				EngineHost.Frames( 2 );
				UIManager.Instance.OnInventoryButtonClick();
				// An icon matches by reference or, failing that, by name, as the inventory's item
				// may be a different object from the database row.
				System.Linq.Enumerable.First( Object.FindObjectsOfType<IconItem>(), i => i.Item == item || i.Item.Name == item.Name ).OnPointerClick( null );
				System.Linq.Enumerable.First( Object.FindObjectsOfType<ActionButton>(), b => b.GetComponentInChildren<Text>().enabled && b.GetComponentInChildren<Text>().text == "Wear" )
					.GetComponent<Button>().onClick.Invoke();
				EngineHost.Frames( 2 );
				UIManager.Instance.OnInventoryButtonClick();
			}
			var sensor = Object.FindObjectOfType<ZoneDetector>();
			var text = Object.FindObjectOfType<DetectorText>().Text;
			// Of the three zones only the 12-power one shows. The display reads 12.0 while it is
			// sensed and 0.0 once it leaves, so neither the 1-power zone nor the chemical one
			// counts.
			var strong = Zone<DamageZone>( "{\"damageType\":7,\"power\":12}" ).GetComponent<Collider>();
			var weak = Zone<DamageZone>( "{\"damageType\":7,\"power\":1}" ).GetComponent<Collider>();
			var chemical = Zone<DamageZone>( "{\"damageType\":8,\"power\":30}" ).GetComponent<Collider>();

			foreach ( var zone in new[] { strong, weak, chemical } )
				sensor.SendMessage( "OnTriggerEnter", zone );
			EngineHost.Frames( 60 );
			Assert.Equal( "12.0", text.text );
			sensor.SendMessage( "OnTriggerExit", strong );
			EngineHost.Frames( 60 );
			Assert.Equal( "0.0", text.text );
		}

		[Fact]
		public void AnOlderRadiationFieldIrradiatesAndHurtsThePlayerInIt()
		{
			Game.NewGame();
			// Radiation 5 and damage 2 per one-second interval over three seconds give a dose of
			// 15 and health of 100 − 6 = 94. After leaving, the dose stays at 15.
			var field = Zone<RadiationField>( "{\"radiation\":5,\"injuryTime\":1,\"damage\":2}" );
			field.SendMessage( "OnTriggerEnter", Body );
			EngineHost.Frames( 30 * 3 + 5 );
			Assert.Equal( 15f, Get<float>( P.RadiationHandler, "accumulatedRadiation" ) );
			Assert.Equal( 94f, P.DamageHandler.CurrentHealth );
			field.SendMessage( "OnTriggerExit", Body );
			EngineHost.Frames( 60 );
			Assert.Equal( 15f, Get<float>( P.RadiationHandler, "accumulatedRadiation" ) );
		}

		[Fact]
		public void BelowAFifthOfHealthThePlayerPantsUntilHealedOrDead()
		{
			Game.NewGame();
			// Single requires exactly one AudioSource named Pant below the radiation handler's
			// object.
			var pant = System.Linq.Enumerable.Single( P.RadiationHandler.GetComponentsInChildren<AudioSource>(), s => s.name == "Pant" );
			P.DamageHandler.Damage( new DamageInfo( 80f, null, DamageInfo.DamageType.Bullet ) );
			EngineHost.Frames( 30 );
			Assert.False( pant.isPlaying ); // 20 % is not below
			// One more point puts health at 19 of 100, below a fifth, and panting starts on the
			// next frame.
			P.DamageHandler.Damage( new DamageInfo( 1f, null, DamageInfo.DamageType.Bullet ) );
			EngineHost.Frames( 1 );
			Assert.True( pant.isPlaying );
			Assert.Equal( "pant", pant.clip.name );
			EngineHost.Frames( 30 );
			Assert.True( pant.isPlaying ); // again when the clip ends

			// Fifty more points kill the player, which stops the panting.
			P.DamageHandler.Damage( new DamageInfo( 50f, null, DamageInfo.DamageType.Bullet ) );
			EngineHost.Frames( 1 );
			Assert.False( pant.isPlaying );
		}

		[Fact]
		public void TheFlashlightButtonLightsItUntilTheBatteryFlickersOutAndARechargeBringsItBack()
		{
			Game.NewGame();
			var light = Get<FlashLight>( P, "flashLight" );
			var display = new GameObject( "Charge" );
			var fill = display.AddComponent<Image>();
			// The displayer gets no fields set; it sits on the same object as the Image whose fill
			// it sets.
			display.AddComponent<FlashlightChargeLevelDisplayer>();
			var button = Get<Button>( UIManager.Instance, "flashlight" );

			button.onClick.Invoke();
			Assert.Equal( FlashLight.STATE.On, light.State );
			Assert.True( light.GetComponent<Light>().enabled );
			// After 100 one-second frames the charge is about 100 and the fill 0.5, and this state
			// is saved.
			EngineHost.Frames( 100, 1f );
			Assert.InRange( light.BatteryCharge, 99f, 101f );
			Assert.Equal( 0.5f, fill.fillAmount, 2 );
			Save();

			// Another 101 seconds run the charge out and set the light blinking. Recharge(50)
			// brings it back on at full intensity within three seconds.
			EngineHost.Frames( 101, 1f );
			Assert.Equal( FlashLight.STATE.Blink, light.State );
			light.Recharge( 50f );
			EngineHost.Frames( 3, 1f );
			Assert.Equal( FlashLight.STATE.On, light.State );
			Assert.True( light.GetComponent<Light>().enabled );
			Assert.Equal( light.LightIntensity, light.GetComponent<Light>().intensity );

			// Eighty more seconds use up the recharge, so the light ends Off with no blinks left,
			// and the button cannot turn it on.
			EngineHost.Frames( 80, 1f );
			Assert.Equal( FlashLight.STATE.Off, light.State );
			Assert.False( light.GetComponent<Light>().enabled );
			Assert.Equal( 0, light.BinkCount );
			button.onClick.Invoke();
			Assert.Equal( FlashLight.STATE.Off, light.State ); // no charge left

			// Exiting and resuming loads the save made at about 100 charge, with the light on
			// again.
			Example.Host.Click( "exitGame" );
			EngineHost.Frames( 5 );
			Example.Host.Click( Example.Scenes.ResumeButton );
			EngineHost.Frames( 60 );
			light = Get<FlashLight>( P, "flashLight" );
			Assert.Equal( FlashLight.STATE.On, light.State );
			Assert.InRange( light.BatteryCharge, 95f, 101f );
		}

		/// <summary>
		/// Compares only r, g and b, each with Mathf.Approximately, so alpha is ignored. The
		/// constant hash puts every color in one bucket, so Equals alone decides.
		/// </summary>
		class ColorComparer : IEqualityComparer<Color>
		{
			public bool Equals( Color a, Color b ) { return Mathf.Approximately( a.r, b.r ) && Mathf.Approximately( a.g, b.g ) && Mathf.Approximately( a.b, b.b ); }
			public int GetHashCode( Color c ) { return 0; }
		}
	}
}
