// Weapons: equip, switch, holster, fire, reload and zoom, started from the HUD activities, the equipment's wear
// button and the weapon animator's state behaviours (called by the host, as the controller's states would).
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Inspector;

namespace Tests
{
	/// <summary>
	/// Runs the common weapon lifecycle, covering equip, switch, holster, fire, reload, take off,
	/// drop and zoom, against a fresh game, and supplies the helpers the other weapon tests import
	/// statically. A test calls NewGame, wears a weapon through the inventory and equipment, then
	/// plays the animator's part by making a state current and calling a newly created state
	/// behaviour's enter or exit. Frames are stepped between these calls so the game's components
	/// react, and results are read from the weapon, the hand's holder, the animator's flags, the
	/// playing sounds and the HUD's ammo text. Private fields are reached with the Inspector's Get
	/// and Set.
	/// </summary>
	public class WeaponTests
	{
		// Scene part ---------------------------------------------------------------------------------

		internal static void NewGame()
		{
			Game.NewGame();
			// The inventory's weight label needs at least one localized string; an English
			// "{0:0.0}/{1}" is added only when the bundle is empty, so repeated NewGame calls add
			// no duplicates.
			var weightLabel = Get<Localization.LocalizedStringBundle>( Inventory.Instance, "bottomString" );
			if ( weightLabel.StringsCount == 0 )
				Get<System.Collections.Generic.List<Localization.LocalizedString>>( weightLabel, "strings" ).Add( new Localization.LocalizedString( "{0:0.0}/{1}", SystemLanguage.English ) );
		}

		// The catalogue's items: `table` row `id`, as a new copy.
		internal static T Item<T>( int id ) where T : BaseItem
		{
			// First throws when no item of type T has that id, so a wrong id fails the test here.
			return SQLite.Instance.GetAllItems( true ).OfType<T>().First( i => i.Id == id );
		}

		// Puts the item into the inventory (its icon is loaded by IconPath) and returns its icon.
		internal static IconItem InInventory( BaseItem item )
		{
			Inventory.Instance.CreateIcon( item );
			// The icon is matched by reference, so two copies of the same catalogue item each get
			// their own icon.
			return Icons().First( i => ReferenceEquals( i.Item, item ) );
		}

		internal static System.Collections.Generic.List<IconItem> Icons()
		{
			return Get<CellHolder>( Inventory.Instance, "cellHolder" ).icons;
		}

		// The inventory's wear button (ActionPopUp.InventoryWear) on catalogue weapon `id` (1 pistol, 2 bat), with a box of rounds.
		internal static Weapon Wear( int id, bool withAmmo = true )
		{
			if ( withAmmo )
				InInventory( Item<AmmoItem>( 1 ) );
			var icon = InInventory( Item<WeaponItem>( id ) );
			Equpment.Instance.AddItem( icon );
			// Two frames let the equipment take the weapon into a hand slot and draw it.
			EngineHost.Frames( 2 );
			// Inactive children are included because a second weapon worn beside one in hand stays
			// inactive.
			return Player.Instance.GetComponentsInChildren<Weapon>( true ).First( w => ReferenceEquals( w.WeaponItem, icon.Item ) );
		}

		internal static Weapon WearPistol( bool withAmmo = true )
		{
			return Wear( 1, withAmmo );
		}

		// The host's part of the weapon's animator: the state `name` becomes current and its behaviour T is entered/left.
		internal static void Enter<T>( Weapon weapon, string name, float length = 0.2f ) where T : StateMachineBehaviour
		{
			var animator = weapon.GetComponent<Animator>();
			// The state is not looping and starts at time 0; `length` sets how long one pass
			// takes, which sets how fast a held trigger repeats.
			animator.SetCurrentState( name, null, 0f, false, length );
			// A new behaviour instance is made for each call, so nothing kept on the instance
			// carries from Enter to Exit.
			ScriptableObject.CreateInstance<T>().OnStateEnter( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
		}

		internal static void Exit<T>( Weapon weapon ) where T : StateMachineBehaviour
		{
			var animator = weapon.GetComponent<Animator>();
			// Exit reports whatever state is current now, normally the one the last Enter set.
			ScriptableObject.CreateInstance<T>().OnStateExit( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
		}

		// How many of the weapon's sound sources play now.
		static int Playing( Weapon weapon )
		{
			// The count is compared before and after an action, so sounds already playing do not
			// matter.
			return weapon.GetComponentsInChildren<AudioSource>().Count( s => s.isPlaying );
		}

		internal static string AmmoText()
		{
			var ui = UIManager.Instance;
			var holder = Get<object>( ui, "playerWeapon" );
			return Get<Text>( holder, "ammo" ).text;
		}

		// Tests ----------------------------------------------------------------------------------------

		[Fact]
		public void WearingAPistolPutsItInHandAndShowsItsAmmo()
		{
			NewGame();
			var pistol = WearPistol();

			Assert.IsType<Pistol>( pistol );
			Assert.True( pistol.gameObject.activeSelf );
			// The first weapon worn takes hand slot 0, its animator's Retrive flag is set, and the
			// HUD shows a full 8 with the box's 24 in reserve.
			Assert.Equal( 0, pistol.WeaponItem.currentSlot );
			Assert.True( pistol.GetComponent<Animator>().GetBool( "Retrive" ) );
			Assert.Equal( "Ammo\n8/24", AmmoText().Replace( "\r", "" ) );
		}

		[Fact]
		public void NextWeaponPutsTheFirstAwayTakesTheSecondAndSavesTheChoice()
		{
			NewGame();
			var first = WearPistol();
			var second = WearPistol( false );
			var holder = Player.Instance.GetComponentInChildren<PlayerWeapon>();
			Assert.Same( first, holder.UsedWeapon );
			Assert.False( second.gameObject.activeSelf );

			Player.Instance.NextWeapon();
			EngineHost.Frames( 2 );
			// The switch waits on the put-away: the old weapon's PutAway flag is set and the
			// holder reports a change in progress until the put-away state is left.
			Assert.True( first.GetComponent<Animator>().GetBool( "PutAway" ) );
			Assert.True( holder.ChangeWeaponNow );
			Exit<PutAwayStateHandler>( first );
			EngineHost.Frames( 2 );

			Assert.Same( second, holder.UsedWeapon );
			Assert.False( first.gameObject.activeSelf );
			Assert.True( second.gameObject.activeSelf );
			Assert.False( holder.ChangeWeaponNow );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 5 );
			// Saving takes a few frames; the stored selected index is 1, the second pistol.
			Assert.Equal( 1, PlayerSaveManager.LoadSave<int>( "selectedWeaponIndex" ) );
		}

		// A hand slot out of range puts the weapon away and keeps it for the next switch; asked again with
		// nothing in hand it does nothing.
		[Fact]
		public void WearingAnEmptyHandSlotPutsTheWeaponAwayAndKeepsIt()
		{
			NewGame();
			var pistol = WearPistol();
			var holder = Player.Instance.GetComponentInChildren<PlayerWeapon>();

			// Slot -1 is out of range, yet the request is accepted and puts the pistol away.
			Assert.True( Player.Instance.FPPlayer.WearWeapon.TryStart( -1 ) );
			EngineHost.Frames( 1 );
			Exit<PutAwayStateHandler>( pistol );
			EngineHost.Frames( 2 );
			Assert.Null( holder.UsedWeapon );
			Assert.False( pistol.gameObject.activeSelf );
			Player.Instance.FPPlayer.WearWeapon.TryStart( -1 );
			EngineHost.Frames( 2 );
			// Asked again with nothing in hand, no change starts.
			Assert.False( holder.ChangeWeaponNow );

			Player.Instance.NextWeapon();
			EngineHost.Frames( 2 );
			// The pistol put away is still held, so the next switch brings it back.
			Assert.Same( pistol, holder.UsedWeapon );
			Assert.True( pistol.gameObject.activeSelf );
		}

		// The weapon holder still tells of a new choice after a restart has rebuilt its slots.
		[Fact]
		public void AfterARestartWearingTheOtherHandSlotIsStillAnnounced()
		{
			NewGame();
			var holder = Player.Instance.GetComponentInChildren<PlayerWeapon>();
			var changes = 0;
			// The handler is attached before the restart, so the count shows the subscription
			// still fires after the holder's slots are rebuilt.
			holder.SelectedWeaponChanged += () => changes++;
			EventManager.Instance.RestartGame();
			EngineHost.Frames( 60 );
			var first = WearPistol();
			WearPistol( false );

			Assert.True( Player.Instance.FPPlayer.WearWeapon.TryStart( 1 ) );
			EngineHost.Frames( 1 );
			Exit<PutAwayStateHandler>( first );
			EngineHost.Frames( 2 );
			// Exactly one change is announced: the switch to slot 1.
			Assert.Equal( 1, changes );
		}

		[Fact]
		public void HidingTheWeaponPutsItAwayAndShowingItTakesItOut()
		{
			NewGame();
			var pistol = WearPistol();

			Player.Instance.SwitchWeaponHideState();
			EngineHost.Frames( 1 );
			Exit<PutAwayStateHandler>( pistol );
			EngineHost.Frames( 2 );
			Assert.True( pistol.InHideState );
			Assert.False( pistol.gameObject.activeSelf );
			// While hidden the attack either is refused or does not set the Fire flag.
			Assert.False( Player.Instance.FPPlayer.Attack.TryStart( true ) && pistol.GetComponent<Animator>().GetBool( "Fire" ) );

			Player.Instance.SwitchWeaponHideState();
			EngineHost.Frames( 2 );
			Assert.False( pistol.InHideState );
			Assert.True( pistol.gameObject.activeSelf );
		}

		[Fact]
		public void ReloadFillsTheMagazineFromTheInventoryRounds()
		{
			NewGame();
			var pistol = WearPistol();
			var playing = Playing( pistol );
			Player.Instance.FPPlayer.Attack.TryStart( true );
			Enter<FireStateHandler>( pistol, "Fire" );
			Player.Instance.FPPlayer.Attack.TryStop( true );
			Exit<FireStateHandler>( pistol );
			Assert.Equal( 7, pistol.WeaponItem.Ammo.Count );
			// The shot starts one more sound than before.
			Assert.Equal( playing + 1, Playing( pistol ) ); // the shot

			Assert.True( Player.Instance.FPPlayer.Reload.TryStart( true ) );
			Assert.True( pistol.GetComponent<Animator>().GetBool( "Reload" ) );
			Enter<ReloadStateHandler>( pistol, "Reload" );
			// the reload state's sound behaviour, as the weapon's animator holds it
			var sound = ScriptableObject.CreateInstance<AnimatorIDSoundPlayer>();
			// The reload sound behaviour is configured through JSON as the animator asset would
			// hold it; a delay of 0 makes it play on its first update.
			JsonUtility.FromJsonOverwrite( "{\"id\":\"reload\",\"normalizedDelay\":0}", sound );
			sound.OnStateUpdate( pistol.GetComponent<Animator>(), pistol.GetComponent<Animator>().GetCurrentAnimatorStateInfo( 0 ), 0 );
			Assert.Equal( playing + 2, Playing( pistol ) );
			Exit<ReloadStateHandler>( pistol );

			Assert.Equal( 8, pistol.WeaponItem.Ammo.Count );
			// A reload of one round moves it from the inventory: 7 to 8 in the magazine, 24 to 23
			// in reserve.
			Assert.Equal( 23, ( (Firearm)pistol ).PlayerAmmo.Count );
			Assert.Equal( "Ammo\n8/23", AmmoText().Replace( "\r", "" ) );
			Assert.False( Player.Instance.FPPlayer.Reload.Active );
		}

		[Fact]
		public void TakingOffTheWeaponInHandEmptiesTheHandAndItsFrame()
		{
			NewGame();
			var pistol = WearPistol();
			var holder = Player.Instance.GetComponentInChildren<PlayerWeapon>();
			var icon = Equpment.Instance.GetComponentsInChildren<EqupmentFrame>().First( f => f.Full ).IconItem;
			var done = false;

			Equpment.Instance.RemoveItem( icon, () => done = true );
			EngineHost.Frames( 2 );
			// The removal waits for the weapon to be put away, so the callback has not run and the
			// pistol still exists.
			Assert.False( done ); // put away first
			Assert.True( pistol != null );
			Exit<PutAwayStateHandler>( pistol );
			EngineHost.Frames( 2 );

			Assert.True( done );
			Assert.Null( holder.UsedWeapon );
			Assert.True( pistol == null );
			Assert.Equal( 0, holder.WeaponCount );
			Assert.DoesNotContain( Equpment.Instance.GetComponentsInChildren<EqupmentFrame>(), f => f.Full );
			// The item keeps no hand slot once taken off: -1.
			Assert.Equal( -1, ( (WeaponItem)icon.Item ).currentSlot );
		}

		// Dropped from the hand, the pistol leaves nothing to reload.
		[Fact]
		public void DroppingTheWeaponInHandLeavesNothingToReload()
		{
			NewGame();
			var pistol = WearPistol();
			var holder = Player.Instance.GetComponentInChildren<PlayerWeapon>();
			Player.Instance.FPPlayer.Attack.TryStart( true );
			Enter<FireStateHandler>( pistol, "Fire" );
			Player.Instance.FPPlayer.Attack.TryStop( true );
			Exit<FireStateHandler>( pistol );

			Equpment.Instance.DropItem( Equpment.Instance.GetComponentsInChildren<EqupmentFrame>().First( f => f.Full ).IconItem );
			EngineHost.Frames( 2 );

			Assert.True( pistol == null );
			// ReferenceEquals checks that the holder's reference is really cleared, not just
			// pointing at a destroyed object.
			Assert.True( ReferenceEquals( holder.UsedWeapon, null ) );
			Assert.Equal( 0, holder.WeaponCount );
			// With no weapon in hand the reload is refused.
			Assert.False( Player.Instance.FPPlayer.Reload.TryStart( true ) );
		}

		[Fact]
		public void TheLastRoundStartsAReloadByItselfAndAnEmptyPistolCannotFire()
		{
			NewGame();
			var pistol = WearPistol();
			var animator = pistol.GetComponent<Animator>();
			for ( var shot = 0; shot < 8; shot++ ) {
				Player.Instance.FPPlayer.Attack.TryStart( true );
				Enter<FireStateHandler>( pistol, "Fire" );
				Player.Instance.FPPlayer.Attack.TryStop( true );
				Exit<FireStateHandler>( pistol );
			}
			Assert.Equal( 0, pistol.WeaponItem.Ammo.Count );
			Assert.Equal( "Ammo\n0/24", AmmoText().Replace( "\r", "" ) );
			var playing = Playing( pistol );

			Assert.False( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			// Trying to fire empty is refused but plays one sound, and neither Fire nor Reload is
			// set at once.
			Assert.Equal( playing + 1, Playing( pistol ) ); // the empty click
			Assert.False( animator.GetBool( "Fire" ) );
			Assert.False( animator.GetBool( "Reload" ) );
			EngineHost.Frames( 30 );
			// After 30 frames the empty pistol starts its reload by itself.
			Assert.True( animator.GetBool( "Reload" ) );
			Assert.True( Player.Instance.FPPlayer.Reload.Active );
		}

		[Fact]
		public void TheRifleFiresOnceEveryFireStateLengthUntilReleased()
		{
			NewGame();
			var rifle = Wear( 3, false );
			var enemy = CombatTests.Enemy( new Vector3( 0f, 1f, 6f ), 100f );

			Player.Instance.FPPlayer.Attack.TryStart( true );
			Enter<FireStateHandler>( rifle, "Fire", 0.1f );
			// With a 0.1 length state, 7 frames held give 3 shots: 30 to 27, and 20 damage each
			// brings the enemy from 100 to 40.
			EngineHost.Frames( 7 );
			Player.Instance.FPPlayer.Attack.TryStop( true );
			Exit<FireStateHandler>( rifle );
			EngineHost.Frames( 10 );

			Assert.Equal( 27, rifle.WeaponItem.Ammo.Count );
			Assert.Equal( 40f, Get<float>( enemy, "hp" ) );
			Assert.False( rifle.GetComponent<Animator>().GetBool( "Fire" ) );
		}

		[Fact]
		public void AimAssistTurnsTheViewTowardAnEnemyNearTheCrosshair()
		{
			NewGame();
			var enemy = CombatTests.Enemy( new Vector3( 2f, 1f, 10f ), 100f );
			enemy.gameObject.layer = 9;
			var helper = new GameObject( "Aim Helper" );
			// Kept inactive until the aim mask is set, so the helper starts with layer 9, the
			// enemy's layer.
			helper.SetActive( false );
			Set( helper.AddComponent<AimHelper>(), "aimMask", (LayerMask)( 1 << 9 ) );
			helper.SetActive( true );
			EngineHost.Frames( 10 );

			var yaw = Player.Instance.FPCamera.transform.eulerAngles.y;
			// The enemy is 2 units right at 10 ahead, about 11.3 degrees off centre; a yaw between
			// 0.5 and 11.4 shows the view turned toward it without passing it.
			Assert.True( yaw > 0.5f && yaw < 11.4f, yaw.ToString() );
		}

		[Fact]
		public void TheWeaponHolderAnimatorFollowsWalkingFiringAndAHardLanding()
		{
			NewGame();
			var go = new GameObject( "Weapon Holder" );
			go.SetActive( false );
			var animator = go.AddComponent<Animator>();
			go.AddComponent<WeaponHolderAnimationController>();
			go.SetActive( true );
			var controller = Player.Instance.FPController;

			controller.MoveDirection = Vector3.forward;
			EngineHost.Frames( 30 );
			Assert.True( animator.GetFloat( "Movement speed" ) > 1f );
			// The fire state's enter is called on the holder's own animator, with default state
			// info, to report firing.
			ScriptableObject.CreateInstance<FireStateHandler>().OnStateEnter( animator, new AnimatorStateInfo(), 0 );
			EngineHost.Frames( 30 );
			Assert.True( animator.GetBool( "Is not in idle" ) );
			// While firing the holder shows as not idle and its movement speed falls near 0 even
			// though the controller still moves forward.
			Assert.True( animator.GetFloat( "Movement speed" ) < 0.1f );
			controller.MoveDirection = Vector3.zero;

			controller.Grounded = false;
			EngineHost.Frames( 1 );
			Assert.True( animator.GetBool( "Is in air" ) );
			// Dropping the player one unit while in the air and then landing sets the Fall flag
			// for a hard landing.
			Player.Instance.transform.position += Vector3.down;
			EngineHost.Frames( 1 );
			controller.Grounded = true;
			Assert.True( animator.GetBool( "Fall" ) );
		}

		[Fact]
		public void ZoomingInAimsTheWeaponAndSlowsTheLook()
		{
			NewGame();
			var pistol = (Pistol)WearPistol();

			Assert.True( Player.Instance.FPPlayer.Zoom.TryStart( true ) );
			Assert.True( pistol.GetComponent<Animator>().GetBool( "ZoomOn" ) );
			Enter<ZoomInStateHandler>( pistol, "Zoom in" );
			Assert.True( pistol.IsZoomed );
			// Zooming in sets the procedural aim handler's aim state and lowers look sensitivity
			// to 0.2 on x.
			Assert.True( Get<bool>( pistol.GetComponent<ProceduralAimHandler>(), "aimState" ) );
			Assert.Equal( 0.2f, Player.Instance.GetComponent<FPInputMobile>().MouseLookSensitivity.x, 3 );

			Assert.True( Player.Instance.FPPlayer.Zoom.TryStop( true ) );
			Assert.True( pistol.GetComponent<Animator>().GetBool( "ZoomOff" ) );
			Enter<ZoomOutStateHandler>( pistol, "Zoom out" );
			// The zoom ends only once the zoom-out state is entered and left.
			Exit<ZoomOutStateHandler>( pistol );
			Assert.False( pistol.IsZoomed );
		}
	}
}
