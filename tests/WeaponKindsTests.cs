// Weapon kinds: shotgun, minigun, revolver, sniper rifle, crossbow and light flamer, dropping a weapon, the bullet's
// way through and off objects, hit effects, the crosshair and the quick slots; started from the HUD activities,
// the equipment's buttons, the engine's messages and the weapon animator's state behaviours (called by the host).
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.WeaponTests;
using static Tests.Inspector;

namespace Tests
{
	/// <summary>
	/// Drives each special weapon through the same host-side sequence a player and the animator
	/// would produce: start an activity, make an animator state current, call its state behaviour's
	/// enter, update or exit, then step frames and read ammo, enemy health, animator flags and HUD
	/// text. The shared helpers come from WeaponTests through the static import, and every test
	/// begins with NewGame so inventory, equipment and player start from a fresh game. The Fire and
	/// Update helpers here, and Plate for ballistic targets, give each test one trigger pull, one
	/// looping state update or one pierceable plate.
	/// </summary>
	public class WeaponKindsTests
	{
		// The host's part of a looping animator state: state `name` at `time` (loops done + fraction), behaviour updated.
		static void Update( Weapon weapon, StateMachineBehaviour behaviour, string name, float time )
		{
			// Unlike Enter, this marks the state as looping (the fourth argument true) and passes
			// 0.5 where Enter passes its length, so `time` 1.1 lands in the second loop of a
			// half-second state.
			var animator = weapon.GetComponent<Animator>();
			animator.SetCurrentState( name, null, time, true, 0.5f );
			behaviour.OnStateUpdate( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
		}

		static void Fire( Weapon weapon )
		{
			// Asserting the start makes a test fail at the trigger when the weapon refuses to
			// fire, not later at an ammo count.
			Assert.True( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			Enter<FireStateHandler>( weapon, "Fire" );
			// The trigger is released before the fire state's exit runs, so the exit finds the
			// button up; with this order each call cost one round in the shotgun test (6 to 4 over
			// two calls).
			Player.Instance.FPPlayer.Attack.TryStop( true );
			Exit<FireStateHandler>( weapon );
		}

		[Fact]
		public void AShotgunShotSpreadsNinePelletsAndItsReloadLoadsShellByShell()
		{
			NewGame();
			InInventory( Item<AmmoItem>( 7 ) );
			var shotgun = (Shotgun)Wear( 6, false );
			var enemy = CombatTests.Enemy( new Vector3( 0f, 1f, 3f ), 200f );

			Fire( shotgun );
			Fire( shotgun );
			// Two calls of Fire cost one shell each: 6 to 4.
			Assert.Equal( 4, shotgun.WeaponItem.Ammo.Count );
			// The enemy 3 units ahead loses 90 per shot: 200 - 2 * 90 = 20, checked to two
			// decimals.
			Assert.Equal( 200f - 2 * 90f, Get<float>( enemy, "hp" ), 2 );

			Assert.True( Player.Instance.FPPlayer.Reload.TryStart( true ) );
			var animator = shotgun.GetComponent<Animator>();
			Assert.True( animator.GetBool( "Reload" ) );
			// The shell loader is created once and kept, because it is entered once and then
			// updated across loops; Enter and Exit make a fresh behaviour each call.
			var shells = ScriptableObject.CreateInstance<ReloadBullets>();
			Enter<ReloadStateHandler>( shotgun, "Reload" );
			shells.OnStateEnter( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			// Time 0.1 is inside the first loop, and one shell goes in: 4 to 5.
			Update( shotgun, shells, "Reload", 0.1f );
			Assert.Equal( 5, shotgun.WeaponItem.Ammo.Count );
			// Time 0.6 is still the first loop, so no second shell is loaded and the Reload flag
			// stays set.
			Update( shotgun, shells, "Reload", 0.6f );
			Assert.Equal( 5, shotgun.WeaponItem.Ammo.Count );
			Assert.True( animator.GetBool( "Reload" ) );
			// Time 1.1 starts the second loop, and by the exit the magazine holds 6 with 8 shells
			// left in the inventory.
			Update( shotgun, shells, "Reload", 1.1f );
			Exit<ReloadStateHandler>( shotgun );

			Assert.Equal( 6, shotgun.WeaponItem.Ammo.Count );
			Assert.Equal( 8, shotgun.PlayerAmmo.Count );
			Assert.False( animator.GetBool( "Reload" ) );
			Assert.False( Player.Instance.FPPlayer.Reload.Active );
			Assert.Equal( "Ammo\n6/8", AmmoText().Replace( "\r", "" ) );
		}

		[Fact]
		public void TheMinigunFiresOnlyOnceItsBarrelsHaveSpunUpAndSpinsDownWhenReleased()
		{
			NewGame();
			var minigun = (MiniGun)Wear( 8, false );
			var animator = minigun.GetComponent<Animator>();
			var enemy = CombatTests.Enemy( new Vector3( 0f, 1f, 6f ), 100f );

			// Holding the trigger does not fire at once: after 1 frame the barrels are not ready
			// and the animator's Fire flag is off; after 5 more both hold.
			Assert.True( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			EngineHost.Frames( 1 );
			Assert.False( minigun.Barrels.IsReady );
			Assert.False( animator.GetBool( "Fire" ) );
			EngineHost.Frames( 5 );
			Assert.True( minigun.Barrels.IsReady );
			Assert.True( animator.GetBool( "Fire" ) );
			// A 0.1 length fire state and 4 frames give two rounds: 100 to 98, and the enemy 6
			// units away loses 10 per round, 100 to 80.
			Enter<FireStateHandler>( minigun, "Fire", 0.1f );
			EngineHost.Frames( 4 );
			Assert.Equal( 98, minigun.WeaponItem.Ammo.Count );
			Assert.Equal( 80f, Get<float>( enemy, "hp" ) );

			Player.Instance.FPPlayer.Attack.TryStop( true );
			Exit<FireStateHandler>( minigun );
			Assert.False( animator.GetBool( "Fire" ) );
			// The speed is read right after release so the later check can show it falling while
			// no round is spent.
			var spinning = minigun.Barrels.Speed;
			EngineHost.Frames( 10 );
			Assert.True( minigun.Barrels.Speed < spinning );
			Assert.Equal( 98, minigun.WeaponItem.Ammo.Count );
		}

		[Fact]
		public void TheRevolverDropsItsSpentRoundsAndLoadsRoundByRound()
		{
			NewGame();
			var revolver = (Revolver)Wear( 7 );
			var animator = revolver.GetComponent<Animator>();
			var cylinder = revolver.transform.Find( "Cylinder" );
			Fire( revolver );
			Fire( revolver );
			Assert.Equal( 4, revolver.WeaponItem.Ammo.Count );

			Assert.True( Player.Instance.FPPlayer.Reload.TryStart( true ) );
			// The count to reload is the magazine's gap: two shots from 6 leave 4, so 2.
			Assert.Equal( 2, animator.GetInteger( "Ammo to reload" ) );
			Enter<DropBullets>( revolver, "Reload start" );
			// After 18 frames the cylinder has 8 children; its first two (the two fired chambers)
			// are hidden and the third is still shown.
			EngineHost.Frames( 18 );
			Assert.Equal( 8, cylinder.childCount );
			Assert.False( cylinder.GetChild( 0 ).gameObject.activeSelf );
			Assert.False( cylinder.GetChild( 1 ).gameObject.activeSelf );
			Assert.True( cylinder.GetChild( 2 ).gameObject.activeSelf );
			// 35 frames later the two extra children are gone and the cylinder is back to 6.
			EngineHost.Frames( 35 );
			Assert.Equal( 6, cylinder.childCount );

			Enter<ReloadStateHandler>( revolver, "Insert round" );
			// Entering the insert state shows one round: child 0 becomes active while child 1
			// stays hidden, and the counts go 4 to 5 in the cylinder and 24 to 23 in the
			// inventory.
			Enter<ActivateBullet>( revolver, "Insert round" );
			EngineHost.Frames( 8 );
			Exit<ReloadStateHandler>( revolver );
			Assert.True( cylinder.GetChild( 0 ).gameObject.activeSelf );
			Assert.False( cylinder.GetChild( 1 ).gameObject.activeSelf );
			Assert.Equal( 5, revolver.WeaponItem.Ammo.Count );
			Assert.Equal( 23, revolver.PlayerAmmo.Count );
			Assert.Equal( "Ammo\n5/23", AmmoText().Replace( "\r", "" ) );
		}

		[Fact]
		public void TheSniperScopeZoomsInStepsAndIsLaidAsideWhileTheBoltIsWorked()
		{
			NewGame();
			var sniper = Wear( 9, false );
			var camera = Player.Instance.FPCamera;
			var view = Get<object>( UIManager.Instance, "sniperView" );
			var scope = Get<UnityEngine.UI.Image>( view, "scope" );
			var fieldOfView = camera.GetComponent<Camera>().fieldOfView;

			Assert.True( Player.Instance.FPPlayer.Zoom.TryStart( true ) );
			// Entering and leaving the zoom-in state shows the scope overlay and sets the camera's
			// zoom offset to its first step, -5.
			Enter<ZoomInStateHandler>( sniper, "Zoom in" );
			Exit<ZoomInStateHandler>( sniper );
			Assert.True( scope.enabled );
			Assert.Equal( -5f, camera.ZoomOffset );
			// The x3 button on the sniper view deepens the offset to -15, and the camera's field
			// of view drops by the same 15 degrees.
			Get<UnityEngine.UI.Button>( view, "zoomX3" ).onClick.Invoke();
			Assert.Equal( -15f, camera.ZoomOffset );
			Assert.Equal( fieldOfView - 15f, camera.GetComponent<Camera>().fieldOfView, 3 );

			Fire( sniper );
			Assert.Equal( 4, sniper.WeaponItem.Ammo.Count );
			var disabler = ScriptableObject.CreateInstance<SniperZoomDisabler>();
			var animator = sniper.GetComponent<Animator>();
			// The bolt state's behaviour is driven by hand: entering it lays the zoom aside
			// (activity off, scope hidden, offset 0).
			animator.SetCurrentState( "Bolt" );
			disabler.OnStateEnter( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			Assert.False( Player.Instance.FPPlayer.Zoom.Active );
			Assert.False( scope.enabled );
			Assert.Equal( 0f, camera.ZoomOffset );
			// Leaving the bolt state brings the zoom back at its first step, -5, not at the -15
			// chosen before the shot.
			disabler.OnStateExit( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			Assert.True( Player.Instance.FPPlayer.Zoom.Active );
			Assert.True( scope.enabled );
			Assert.Equal( -5f, camera.ZoomOffset );
		}

		[Fact]
		public void TheCrossbowLoosesItsBoltAndLoadsTheNextFromTheInventory()
		{
			NewGame();
			InInventory( Item<AmmoItem>( 5 ) );
			var crossbow = (Crossbow)Wear( 10, false );
			var animator = crossbow.GetComponent<Animator>();
			// The bolt shown on the loaded crossbow is looked up including inactive children, so
			// it is still found once firing hides it.
			var bolt = crossbow.GetComponentInChildren<Arrow>( true );
			Assert.True( animator.GetBool( "Has arrow" ) );

			Fire( crossbow );
			Assert.Equal( 0, crossbow.WeaponItem.Ammo.Count );
			Assert.False( bolt.gameObject.activeSelf );
			Assert.False( animator.GetBool( "Has arrow" ) );
			// The loosed bolt is a separate Arrow, the only one other than the crossbow's own,
			// flying at 30 units per second.
			Assert.Equal( 30f, Object.FindObjectsOfType<Arrow>().Single( a => a != bolt ).GetComponent<Rigidbody>().velocity.magnitude, 3 );
			// Emptying the crossbow sets the Reload flag without any reload button.
			Assert.True( animator.GetBool( "Reload" ) );

			Enter<ReloadStateHandler>( crossbow, "Reload" );
			Assert.True( Player.Instance.FPPlayer.Reload.Active );
			// Two frames inside the reload state load the next bolt from the inventory: 0 to 1,
			// the shown bolt returns and no ammo icon is left.
			EngineHost.Frames( 2 );
			Exit<ReloadStateHandler>( crossbow );

			Assert.Equal( 1, crossbow.WeaponItem.Ammo.Count );
			Assert.True( bolt.gameObject.activeSelf );
			Assert.True( animator.GetBool( "Has arrow" ) );
			Assert.False( Player.Instance.FPPlayer.Reload.Active );
			Assert.DoesNotContain( Icons(), i => i.Item is AmmoItem );
		}

		[Fact]
		public void TheLightFlamerBurnsFuelWhileHeldAndItsFlameSetsAFlamableAlight()
		{
			NewGame();
			var flamer = (LightFlamer)Wear( 11, false );
			var flame = flamer.GetComponentInChildren<Flame>();
			var crate = new GameObject( "Crate" );
			var flamable = crate.AddComponent<Flamable>();

			Assert.True( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			Assert.True( flamer.GetComponent<Animator>().GetBool( "Fire" ) );
			Assert.True( flame.GetComponent<ParticleSystem>().isPlaying );
			EngineHost.Frames( 20 );
			// Twenty frames with the trigger held burn 2 fuel, 100 to 98.
			Assert.Equal( 98, flamer.WeaponItem.Ammo.Count );
			// The engine reports the flame's particles reaching the crate.
			flame.SendMessage( "OnParticleCollision", crate );
			flame.SendMessage( "OnParticleCollision", crate );
			// Each particle collision with the crate adds 10 to its burning amount: two messages,
			// 20.
			Assert.Equal( 20f, Get<float>( flamable, "flamingAmount" ) );

			Player.Instance.FPPlayer.Attack.TryStop( true );
			Assert.False( flame.GetComponent<ParticleSystem>().isPlaying );
			EngineHost.Frames( 30 );
			// With the trigger released the flame stops and 30 more frames burn no fuel.
			Assert.Equal( 98, flamer.WeaponItem.Ammo.Count );
		}

		[Fact]
		public void DroppingTheWeaponInHandLeavesItsPickUpBesideThePlayer()
		{
			NewGame();
			var pistol = WearPistol();
			var holder = Player.Instance.GetComponentInChildren<PlayerWeapon>();
			// The hand's weapon is found through the full equipment frame, so the same icon can be
			// dropped.
			var icon = Equpment.Instance.GetComponentsInChildren<EqupmentFrame>().First( f => f.Full ).IconItem;

			Equpment.Instance.DropItem( icon );
			EngineHost.Frames( 2 );

			// The pistol is compared with `==` because a destroyed engine object only equals null
			// through the engine's overloaded operator.
			Assert.True( pistol == null );
			Assert.True( holder.UsedWeapon == null );
			Assert.Equal( 0, holder.WeaponCount );
			Assert.DoesNotContain( Equpment.Instance.GetComponentsInChildren<EqupmentFrame>(), f => f.Full );
			var pickUp = Object.FindObjectsOfType<PickUpItem>().Single( p => ReferenceEquals( p.Item, icon.Item ) );
			// The pick-up lies within 3 units of the player and its weapon item keeps the 8 rounds
			// in its magazine.
			Assert.True( Vector3.Distance( pickUp.transform.position, Player.Instance.transform.position ) < 3f );
			Assert.Equal( 8, ( (WeaponItem)pickUp.Item ).Ammo.Count );
		}

		static GameObject Plate( Vector3 at, Vector3 size )
		{
			var go = new GameObject( "Plate" );
			go.transform.position = at;
			// Only the collider's size is set; its centre stays at the object's position, so `at`
			// is the plate's middle.
			go.AddComponent<BoxCollider>().size = size;
			// The ballistic component is what lets a shot pass through or bounce off the plate;
			// without it the plate would be a plain collider.
			go.AddComponent<Decorations.BallisticObject>();
			return go;
		}

		[Fact]
		public void ABulletPiercesAThinPlateHeadOnAndRicochetsOffAWallItGrazes()
		{
			NewGame();
			var sniper = Wear( 9, false );
			var plate = Plate( new Vector3( 0f, 1f, 3f ), new Vector3( 4f, 4f, 0.1f ) );
			var behind = CombatTests.Enemy( new Vector3( 0f, 1f, 6f ), 100f );

			Fire( sniper );
			// Through the thin plate the bullet keeps half its damage: 100 - 90 * 0.5 = 55.
			Assert.Equal( 100f - 90f * 0.5f, Get<float>( behind, "hp" ), 2 );
			Object.Destroy( plate );
			Object.Destroy( behind.gameObject );
			// Destroy takes effect at the end of a frame; the frames clear the plate and enemy
			// before the second shot.
			EngineHost.Frames( 40 );

			// Turned 80 degrees right: the shot grazes a long wall and bounces off it into an enemy on the far side.
			Player.Instance.transform.rotation = Quaternion.Euler( 0f, 80f, 0f );
			Plate( new Vector3( 10f, 1f, 2.05f ), new Vector3( 20f, 4f, 0.1f ) );
			var aside = CombatTests.Enemy( new Vector3( 16f, 1f, 1.2f ), 100f );
			Fire( sniper );
			// The ricochet carries 0.3 of the damage: 100 - 90 * 0.3 = 73.
			Assert.Equal( 100f - 90f * 0.3f, Get<float>( aside, "hp" ), 2 );
		}

		// The pistol holds its shot effects (tracers, plasma trail, spent shells); the enemy's impact effect is the scene's.
		[Fact]
		public void AShotLeavesItsImpactTracerPlasmaTrailAndASpentShell()
		{
			NewGame();
			var pistol = WearPistol();
			var enemy = CombatTests.Enemy( new Vector3( 0f, 1f, 6f ), 100f );
			Set( enemy.gameObject.AddComponent<SFX.SFXHitManager>(), "impactEffect", Resources.Load<GameObject>( "Effects/Impact" ) );
			var creator = pistol.GetComponentInChildren<SFX.TracerCreator>();
			// A frame passes so the newly added hit manager and the pistol's effect components
			// have started before the shot.
			EngineHost.Frames( 1 );

			Fire( pistol );
			EngineHost.Frames( 1 );

			var impact = GameObject.Find( "Impact(Clone)" );
			// Both the impact and the plasma trail sit at z 5.5, where the shot met the enemy, and
			// the impact faces back along the shot.
			Assert.Equal( 5.5f, impact.transform.position.z, 2 );
			Assert.Equal( Vector3.back, impact.transform.forward );
			var plasma = GameObject.Find( "Plasma(Clone)" );
			Assert.True( plasma.activeSelf );
			Assert.Equal( 5.5f, plasma.transform.position.z, 2 );
			var tracer = Object.FindObjectOfType<SFX.Tracer>();
			// While it flies the tracer is detached from its creator and already past the muzzle's
			// z.
			Assert.True( tracer.transform.position.z > 0f && tracer.transform.parent == null );
			var spent = GameObject.Find( "Shell(Clone)" );
			Assert.True( spent.GetComponent<Rigidbody>().velocity.z > 0f );

			EngineHost.Frames( 60 );
			// After 60 frames the impact and plasma objects are destroyed, while the tracer is
			// only hidden and put back under its creator.
			Assert.True( plasma == null && impact == null );
			Assert.False( tracer.gameObject.activeSelf );
			Assert.Same( creator.transform, tracer.transform.parent );
		}

		[Fact]
		public void TheCrosshairTakesTheWeaponsLookMarksWhatItAimsAtAndHidesWhileZoomed()
		{
			NewGame();
			var pistol = WearPistol();
			var hud = new GameObject( "Crosshair" );
			// The object is kept inactive while its components are added so the crosshair reads
			// its layer marks and image only once they are set.
			hud.SetActive( false );
			var image = hud.AddComponent<UnityEngine.UI.Image>();
			image.sprite = Sprite.Create( new Texture2D( 1, 1 ), new Rect( 0, 0, 1, 1 ), Vector2.zero );
			image.color = Color.white;
			// The mark type is a nested non-public type of Crosshair, so it is built and put into
			// a typed array by reflection.
			var mark = System.Activator.CreateInstance( typeof( Crosshair ).GetNestedType( "LayerSetup", System.Reflection.BindingFlags.NonPublic ) );
			// Water is the engine's built-in layer 4, the layer the crate is later put on.
			Set( mark, "layerName", "Water" );
			Set( mark, "layerColor", Color.red );
			var marks = System.Array.CreateInstance( mark.GetType(), 1 );
			marks.SetValue( mark, 0 );
			Set( hud.AddComponent<Crosshair>(), "layerView", marks );
			hud.SetActive( true );
			var look = new CrosshairSetup();
			Set( look, "sprite", Sprite.Create( new Texture2D( 1, 1 ), new Rect( 0, 0, 1, 1 ), Vector2.zero ) );
			Set( look, "size", new Vector2( 48f, 48f ) );
			Set( pistol, "crosshairView", look );

			// The pistol's crosshair look is set after it was drawn, so the test holsters and
			// redraws it for the crosshair to pick up the new sprite and size.
			Player.Instance.SwitchWeaponHideState();
			EngineHost.Frames( 1 );
			Exit<PutAwayStateHandler>( pistol );
			EngineHost.Frames( 2 );
			Player.Instance.SwitchWeaponHideState();
			EngineHost.Frames( 2 );
			Assert.Same( look.Sprite, image.sprite );
			Assert.Equal( new Vector2( 48f, 48f ), image.rectTransform.sizeDelta );

			var crate = new GameObject( "Crate" );
			crate.layer = 4;
			crate.transform.position = new Vector3( 0f, 1f, 5f );
			crate.AddComponent<BoxCollider>().size = Vector3.one * 2f;
			EngineHost.Frames( 1 );
			// With the crate 5 units ahead on layer 4 the crosshair turns red; moved 10 units
			// aside, it goes back to white.
			Assert.Equal( Color.red, image.color );
			crate.transform.position = new Vector3( 10f, 1f, 5f );
			EngineHost.Frames( 1 );
			Assert.Equal( Color.white, image.color );

			Assert.True( Player.Instance.FPPlayer.Zoom.TryStart( true ) );
			// Zooming hides the crosshair and releasing the zoom shows it again.
			Assert.False( image.enabled );
			Assert.True( Player.Instance.FPPlayer.Zoom.TryStop( true ) );
			Assert.True( image.enabled );
		}

		[Fact]
		public void AQuickSlotKeyStopsTheReloadPutsTheWeaponAwayAndTakesThatSlotsWeapon()
		{
			NewGame();
			var pistol = WearPistol();
			var rifle = Wear( 3, false );
			var holder = Player.Instance.GetComponentInChildren<PlayerWeapon>();
			var wear = Player.Instance.FPPlayer.WearWeapon;
			// The pistol took hand slot 0, so the rifle worn second is in slot 1.
			Assert.Equal( 1, rifle.WeaponItem.currentSlot );
			Fire( pistol );
			Assert.True( Player.Instance.FPPlayer.Reload.TryStart( true ) );

			// Choosing slot 1 during a reload is accepted and cancels the reload at once.
			Assert.True( wear.TryStart( 1 ) );
			Assert.False( Player.Instance.FPPlayer.Reload.Active );
			Assert.False( wear.Active );
			// A second choice is refused while the first switch is still pending.
			Assert.False( wear.TryStart( 0 ) );
			EngineHost.Frames( 1 );
			Exit<PutAwayStateHandler>( pistol );
			EngineHost.Frames( 2 );

			Assert.Same( rifle, holder.UsedWeapon );
			Assert.True( rifle.gameObject.activeSelf );
			Assert.False( pistol.gameObject.activeSelf );
			// The rifle came without rounds, so its HUD reads a full magazine of 30 and none in
			// reserve.
			Assert.Equal( "Ammo\n30/0", AmmoText().Replace( "\r", "" ) );
			// Choosing the slot already in hand is refused.
			Assert.False( wear.TryStart( 1 ) );
		}

		[Fact]
		public void AnEmptiedShotgunReloadsWhenItsFireStateEndsOnlyIfShellsAreAtHand()
		{
			NewGame();
			var shotgun = (Shotgun)Wear( 6, false );
			var animator = shotgun.GetComponent<Animator>();
			shotgun.WeaponItem.Ammo.Count = 1;

			Assert.True( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			Enter<FireStateHandler>( shotgun, "Fire" );
			Assert.Equal( 0, shotgun.WeaponItem.Ammo.Count );
			// Firing the last shell empties the shotgun but does not set Reload yet, and the
			// attack is stopped and refused.
			Assert.False( animator.GetBool( "Reload" ) );
			Assert.False( Player.Instance.FPPlayer.Attack.Active );
			Assert.False( Player.Instance.FPPlayer.Attack.TryStart( true ) );

			InInventory( Item<AmmoItem>( 7 ) );
			// Shells added before the fire state ends are found by its exit, which starts a reload
			// of the full 6.
			Exit<FireStateHandler>( shotgun );
			Assert.True( Player.Instance.FPPlayer.Reload.Active );
			Assert.True( animator.GetBool( "Reload" ) );
			Assert.Equal( 6, animator.GetInteger( "Ammo to reload" ) );
		}

		[Fact]
		public void ReleasingTheMinigunBeforeItsBarrelsAreUpFiresNothing()
		{
			NewGame();
			var minigun = (MiniGun)Wear( 8, false );

			Assert.True( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			EngineHost.Frames( 2 );
			Player.Instance.FPPlayer.Attack.TryStop( true );
			// Released after 2 frames, earlier than the 6 the barrels took to be ready, the
			// barrels stop and no round is spent.
			EngineHost.Frames( 10 );

			Assert.False( minigun.Barrels.IsActive );
			Assert.False( minigun.GetComponent<Animator>().GetBool( "Fire" ) );
			Assert.Equal( 100, minigun.WeaponItem.Ammo.Count );
		}

		[Fact]
		public void ALightFlamerRunDryGoesOutAndRefillsItsTankFromTheInventory()
		{
			NewGame();
			InInventory( Item<AmmoItem>( 13 ) );
			var flamer = (LightFlamer)Wear( 11, false );
			var animator = flamer.GetComponent<Animator>();
			var flame = flamer.GetComponentInChildren<ParticleSystem>();
			flamer.WeaponItem.Ammo.Count = 2;

			Assert.True( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			// Twenty frames burn the last 2 fuel, as in the other flamer test: the flame goes out
			// and Reload is set by itself.
			EngineHost.Frames( 20 );
			Assert.Equal( 0, flamer.WeaponItem.Ammo.Count );
			Assert.False( animator.GetBool( "Fire" ) );
			Assert.False( flame.isPlaying );
			Assert.True( animator.GetBool( "Reload" ) );

			Enter<ReloadStateHandler>( flamer, "Reload" );
			Exit<ReloadStateHandler>( flamer );
			// One pass through the reload state fills the tank to 100 and uses up the ammo icon.
			Assert.Equal( 100, flamer.WeaponItem.Ammo.Count );
			Assert.DoesNotContain( Icons(), i => i.Item is AmmoItem );
		}

		[Fact]
		public void ABulletPiercesNoMorePlatesThanItsWeaponAllowsAndAStrongPlateStopsIt()
		{
			NewGame();
			var sniper = Wear( 9, false );
			Plate( new Vector3( 0f, 1f, 3f ), new Vector3( 4f, 4f, 0.1f ) );
			Plate( new Vector3( 0f, 1f, 4f ), new Vector3( 4f, 4f, 0.1f ) );
			var enemy = CombatTests.Enemy( new Vector3( 0f, 1f, 6f ), 100f );
			Fire( sniper );
			// Two plates stop the sniper's bullet, so the enemy behind keeps all 100.
			Assert.Equal( 100f, Get<float>( enemy, "hp" ) );

			// Find returns one of the two plates; the other is kept and raised to a penetration
			// threshold of 60, which also stops the shot.
			Object.Destroy( GameObject.Find( "Plate" ) );
			EngineHost.Frames( 40 );
			Set( GameObject.Find( "Plate" ).GetComponent<Decorations.BallisticObject>(), "penetrationThreshold", 60f );
			Fire( sniper );
			Assert.Equal( 100f, Get<float>( enemy, "hp" ) );
			// Both shots spent rounds whether or not they got through: 5 to 3.
			Assert.Equal( 3, sniper.WeaponItem.Ammo.Count );
		}
	}
}
