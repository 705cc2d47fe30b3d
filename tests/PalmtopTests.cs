/*
 * Tests the palmtop and the sleep panel. The palmtop must hide the HUD, narrow the player camera's
 * mask and close one page at a time. Its GPS map zooms, pans and recentres. The sleep panel opens
 * from a bed through the look button; the tests cover its watch text in two languages, the fast
 * clock while sleeping, and Cancel before and after waking. UiScene sets and reads serialized
 * fields, builds prefabs and wired objects, and makes one-language text bundles. UseBed places the
 * bed once per game and returns whatever panel the click opened.
 */
using System;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	// The inspector's part for the objects these tests place: serialized fields set by name, and prefabs
	// kept under an inactive holder so that, like assets, they never run until instantiated.
	static class UiScene
	{
		/// <summary>
		/// Returns the target so a new component can be set up inside an expression.
		/// </summary>
		public static T Set<T>( T target, string field, object value )
		{
			Inspector.Set( target, field, value );
			return target;
		}

		public static object Get( object target, string field )
		{
			return Inspector.Get( target, field );
		}

		public static GameObject Prefab( string name, params Type[] components )
		{
			// The holder is reused if found and deactivated on every call, so each prefab made
			// here stays asleep under it.
			var holder = GameObject.Find( "Prefabs" ) ?? new GameObject( "Prefabs" );
			holder.SetActive( false );
			return Wiring.Create( name, holder.transform, components );
		}

		public static T Add<T>( Transform parent, string name, params Type[] components ) where T : Component
		{
			// The requested type goes last, after any extras; Wire links the new object before the
			// component is returned.
			var all = new Type[components.Length + 1];
			components.CopyTo( all, 0 );
			all[components.Length] = typeof( T );
			var go = Wiring.Create( name, parent, all );
			Wiring.Wire( go );
			return go.GetComponent<T>();
		}

		public static Localization.LocalizedStringBundle Text( string english )
		{
			var bundle = new Localization.LocalizedStringBundle();
			// The bundle's string list is private, so it is reached through Inspector and given a
			// single English entry.
			var list = (System.Collections.IList)Get( bundle, "strings" );
			list.Add( new Localization.LocalizedString( english, SystemLanguage.English ) );
			return bundle;
		}

		public static TimeCounter Clock()
		{
			return TimeCounter.Instance;
		}
	}

	public class PalmtopTests
	{
		// The world under the map.
		static void World()
		{
			// A 200 by 200 terrain from the origin gives the GPS map the bounds its pans are held
			// inside.
			var terrain = new GameObject( "Terrain" ).AddComponent<Terrain>();
			terrain.terrainData = new TerrainData { size = new Vector3( 200f, 50f, 200f ) };
			EngineHost.Frame();
		}

		[Fact]
		public void PalmtopOpensHidesTheHudAndClosesPageByPage()
		{
			Game.NewGame();
			World();
			var camera = Player.Instance.FPCamera.GetComponent<Camera>();
			var normalMask = camera.cullingMask;

			Host.Click( "Palmtop Button" );
			EngineHost.Frames( 2 );
			var palmtop = UnityEngine.Object.FindObjectOfType<Palmtop>();
			Assert.NotNull( palmtop );
			Assert.False( UIManager.Instance.IsVisible );
			// While the palmtop is open, the camera's mask holds layer 5 alone; the mask saved
			// above is what closing must put back.
			Assert.Equal( 1 << 5, camera.cullingMask );

			var gps = palmtop.GetComponentInChildren<GPSPage>( true ).gameObject;
			var main = palmtop.transform.Find( "Main Page" ).gameObject;
			Host.Click( "GPS Button" );
			Assert.True( gps.activeSelf );
			Assert.False( main.activeSelf );
			// The first Close only leaves the GPS page for the main page, and the palmtop object
			// is still there.
			Host.Click( "Palmtop Close" );
			Assert.False( gps.activeSelf );
			Assert.True( main.activeSelf );
			Assert.NotNull( UnityEngine.Object.FindObjectOfType<Palmtop>() );

			Host.Click( "Palmtop Close" );
			Assert.True( UIManager.Instance.IsVisible );
			Assert.Equal( normalMask, camera.cullingMask );
			// After the second Close the group is at zero alpha at once, and the object is gone
			// within a hundred frames.
			Assert.Equal( 0f, palmtop.GetComponent<CanvasGroup>().alpha );
			EngineHost.Frames( 100 );
			Assert.True( palmtop == null );
		}

		[Fact]
		public void GpsMapZoomsWithinLimitsPansInsideTheTerrainAndCentresOnThePlayer()
		{
			Game.NewGame();
			World();
			Player.Instance.transform.position = new Vector3( 60f, 1f, 70f );
			Host.Click( "Palmtop Button" );
			Host.Click( "GPS Button" );
			EngineHost.Frame();
			var gps = UnityEngine.Object.FindObjectOfType<GPSPage>();
			var map = gps.GetComponentInChildren<Camera>();
			Assert.Equal( 60f, map.transform.position.x, 3 );
			Assert.Equal( 70f, map.transform.position.z, 3 );

			var slider = gps.GetComponentInChildren<Slider>();
			// Feeding 100 through the slider event clamps it to 40, the largest size the map
			// takes; a scroll of -100 then drives it down to the least, 5.
			slider.onValueChanged.Invoke( 100f );
			EngineHost.Frames( 60 );
			Assert.Equal( 40f, slider.value );
			Assert.Equal( 40f, map.orthographicSize, 1 );
			gps.OnZoom( new PointerEventData( null ) { scrollDelta = new Vector2( 0f, -100f ) } );
			EngineHost.Frames( 60 );
			Assert.Equal( 5f, map.orthographicSize, 1 );

			// A huge drag pushes the view as far as it goes toward the terrain's origin corner. At
			// orthographic size 5 the half-height is 5 and the half-width is 5 times the aspect,
			// so those are the lowest centre coordinates that keep the view inside the terrain.
			gps.OnDrag( new PointerEventData( null ) { delta = new Vector2( 10000f, 10000f ) } );
			EngineHost.Frame();
			var half = 5f * map.aspect;
			Assert.Equal( half, map.transform.position.x, 2 );
			Assert.Equal( 5f, map.transform.position.z, 2 );

			// Center puts the map back above the player, whose x is still 60.
			Host.Click( "Center" );
			Assert.Equal( 60f, map.transform.position.x, 3 );
		}

		// A bed placed before the player, named as its inspector would name it, holding the shipped panel;
		// the look button uses it and gives the panel it opened, if any.
		static SleepPanel UseBed()
		{
			var player = Player.Instance;
			if ( GameObject.Find( "Bed" ) == null ) {
				var bed = new GameObject( "Bed" );
				bed.AddComponent<BoxCollider>().size = new Vector3( 1f, 1f, 2f );
				// The bed is placed 1.5 units along the camera's forward so the look button picks
				// it up; the JSON sets the name the button must show.
				bed.transform.position = player.FPCamera.transform.position + player.FPCamera.transform.forward * 1.5f;
				JsonUtility.FromJsonOverwrite( "{\"m_name\":{\"strings\":[{\"value\":\"Bed\"}]}}", bed.AddComponent<Bed>() );
				UiScene.Set( bed.GetComponent<Bed>(), "sleepPanelPrefab", Resources.Load<GameObject>( "UI/SleepPanel" ) );
				Game.InViewOf( bed );
			}
			var look = (LookButton)UiScene.Get( UIManager.Instance, "lookButton" );
			Assert.Equal( "Bed", look.GetComponentInChildren<Text>().text );
			look.GetComponent<Button>().OnPointerClick( new PointerEventData( EventSystem.current ) );
			EngineHost.Frame();
			var panel = UnityEngine.Object.FindObjectOfType<SleepPanel>();
			// A panel, if one opened, sits directly under the HUD's transform.
			Assert.True( panel == null || panel.transform.parent == UIManager.Instance.transform );
			return panel;
		}

		// The sleep panel's watch shows the hour the sleep would end at: 12 hours in English, 24 in Russian.
		[Fact]
		public void WatchShowsTheGameClockIn12Or24Hours()
		{
			Game.NewGame();
			var panel = UseBed();
			var watch = (Watch)UiScene.Get( panel, "targetTimeWatch" );
			var slider = (Slider)UiScene.Get( panel, "timeSlider" );
			EngineHost.Frame();
			// With the slider at its starting 1 the watch reads 10:3x AM, so each slider step adds
			// an hour. 3 gives 12:3x PM; 4 gives 13:3x in the 24-hour Russian form and 01:3x PM in
			// English.
			Assert.Matches( "^10:3. AM$", watch.GetComponent<Text>().text );

			slider.value = 3f;
			EngineHost.Frame();
			Assert.Matches( "^12:3. PM$", watch.GetComponent<Text>().text );
			Localization.LocalizationManager.CurrentLanguage = SystemLanguage.Russian;
			try {
				slider.value = 4f;
				EngineHost.Frame();
				Assert.Matches( "^13:3.$", watch.GetComponent<Text>().text );
			} finally {
				// The language is reset in finally so a failed match cannot leave later tests in
				// Russian.
				Localization.LocalizationManager.CurrentLanguage = SystemLanguage.English;
			}
			EngineHost.Frame();
			Assert.Matches( "^01:3. PM$", watch.GetComponent<Text>().text );
			slider.value = 15f; // half past midnight
			EngineHost.Frame();
			// Fifteen hours on runs past midnight, which the 12-hour form writes as 12 AM rather
			// than 00.
			Assert.Matches( "^12:3. AM$", watch.GetComponent<Text>().text );
		}

		[Fact]
		public void SleepRunsTheClockFastToTheChosenHourThenClosesThePanel()
		{
			Game.NewGame();
			var clock = UiScene.Clock();
			EngineHost.Frames( 2 );
			bool started = false, ended = false;
			EventManager.Instance.OnSleepStart += () => started = true;
			EventManager.Instance.OnSleepEnd += () => ended = true;
			Player.Instance.DamageHandler.Damage( new DamageInfo( 25f, null, DamageInfo.DamageType.Physical ) );
			Assert.True( UseBed() == null ); // bleeding: no sleep
			Assert.False( EventManager.Instance.IsInputFreezed );
			// RemoveBleeding with 20 lets the bed work again, and input stays frozen while the
			// panel is open.
			Player.Instance.BleedingHandler.RemoveBleeding( 20f );
			var panel = UseBed();
			var slider = (Slider)UiScene.Get( panel, "timeSlider" );
			Assert.True( EventManager.Instance.IsInputFreezed );
			Assert.Equal( "1 h", ( (Text)UiScene.Get( panel, "timeText" ) ).text );

			slider.value = 8f;
			Assert.Equal( "8 h", ( (Text)UiScene.Get( panel, "timeText" ) ).text );
			var watch = (Watch)UiScene.Get( panel, "targetTimeWatch" );
			EngineHost.Frame();
			// Eight hours from a start near 9:3x gives 17:3x, which the English watch shows as
			// 05:3x.
			Assert.StartsWith( "05:3", watch.GetComponent<Text>().text );

			var before = clock.HoursSinceStart;
			Host.Click( "Sleep" );
			Assert.True( started );
			Assert.False( ( (Button)UiScene.Get( panel, "sleepButton" ) ).interactable );
			EngineHost.Frames( 10 );
			// While asleep the clock runs 600 times faster. After waking it is back at 1, and the
			// game time that passed lies between 8 and 9 hours.
			Assert.Equal( 600f, clock.TimeScale );
			EngineHost.Frames( 100 );

			Assert.True( clock.HoursSinceStart - before >= 8.0 );
			Assert.True( clock.HoursSinceStart - before < 9.0 );
			Assert.Equal( 1f, clock.TimeScale );
			Assert.True( ended );
			Assert.True( panel == null );
			Assert.False( EventManager.Instance.IsInputFreezed );
		}

		[Fact]
		public void TheUntouchedPanelSleepsTheHourItShows()
		{
			Game.NewGame();
			var clock = UiScene.Clock();
			var panel = UseBed();
			EngineHost.Frame();
			Assert.StartsWith( "10:3", ( (Watch)UiScene.Get( panel, "targetTimeWatch" ) ).GetComponent<Text>().text );
			var before = clock.HoursSinceStart;

			Host.Click( "Sleep" );
			EngineHost.Frames( 100 );

			// Sleeping with the slider left at 1 advances the clock by one hour, with up to half
			// an hour over allowed.
			Assert.InRange( clock.HoursSinceStart - before, 1.0, 1.5 );
			Assert.True( panel == null );
		}

		[Fact]
		public void CancelBeforeSleepingClosesThePanelAndLeavesTheClock()
		{
			Game.NewGame();
			var clock = UiScene.Clock();
			var panel = UseBed();
			var before = clock.HoursSinceStart;

			Host.Click( "Cancel" );
			EngineHost.Frames( 2 );

			Assert.True( panel == null );
			// Less than 0.1 game hours pass, so Cancel closed the panel before any fast clock ran.
			Assert.True( clock.HoursSinceStart - before < 0.1 );
			Assert.False( EventManager.Instance.IsInputFreezed );
		}

		// Cancel in the second after waking: the panel still closes itself and the sleep's end is sent.
		[Fact]
		public void CancelAfterWakingStillEndsTheSleep()
		{
			Game.NewGame();
			var clock = UiScene.Clock();
			bool ended = false;
			EventManager.Instance.OnSleepEnd += () => ended = true;
			var panel = UseBed();
			Host.Click( "Sleep" );
			EngineHost.Frames( 10 );
			// Ten frames after Sleep the time scale is back at 1, so the one-hour sleep has ended
			// before Cancel is pressed.
			Assert.Equal( 1f, clock.TimeScale );

			Host.Click( "Cancel" );
			EngineHost.Frames( 40 );

			Assert.True( ended );
			Assert.True( panel == null );
			Assert.False( EventManager.Instance.IsInputFreezed );
		}
	}
}
