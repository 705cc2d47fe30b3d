// Weapon kinds: shotgun, minigun, revolver, sniper rifle, crossbow and light flamer, dropping a weapon, the bullet's
// way through and off objects, hit effects, the crosshair and the quick slots; started from the HUD activities,
// the equipment's buttons, the engine's messages and the weapon animator's state behaviours (called by the host).
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.WeaponTests;

namespace Tests
{
	public class WeaponKindsTests
	{
		// The host's part of a looping animator state: state `name` at `time` (loops done + fraction), behaviour updated.
		static void Update( Weapon weapon, StateMachineBehaviour behaviour, string name, float time )
		{
			var animator = weapon.GetComponent<Animator>();
			animator.SetCurrentState( name, null, time, true, 0.5f );
			behaviour.OnStateUpdate( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
		}

		static void Fire( Weapon weapon )
		{
			Assert.True( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			Enter<FireStateHandler>( weapon, "Fire" );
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
			Assert.Equal( 4, shotgun.WeaponItem.Ammo.Count );
			Assert.Equal( 200f - 2 * 90f, Get<float>( enemy, "hp" ), 2 );

			Assert.True( Player.Instance.FPPlayer.Reload.TryStart( true ) );
			var animator = shotgun.GetComponent<Animator>();
			Assert.True( animator.GetBool( "Reload" ) );
			var shells = ScriptableObject.CreateInstance<ReloadBullets>();
			Enter<ReloadStateHandler>( shotgun, "Reload" );
			shells.OnStateEnter( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			Update( shotgun, shells, "Reload", 0.1f );
			Assert.Equal( 5, shotgun.WeaponItem.Ammo.Count );
			Update( shotgun, shells, "Reload", 0.6f );
			Assert.Equal( 5, shotgun.WeaponItem.Ammo.Count );
			Assert.True( animator.GetBool( "Reload" ) );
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

			Assert.True( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			EngineHost.Frames( 1 );
			Assert.False( minigun.Barrels.IsReady );
			Assert.False( animator.GetBool( "Fire" ) );
			EngineHost.Frames( 5 );
			Assert.True( minigun.Barrels.IsReady );
			Assert.True( animator.GetBool( "Fire" ) );
			Enter<FireStateHandler>( minigun, "Fire", 0.1f );
			EngineHost.Frames( 4 );
			Assert.Equal( 98, minigun.WeaponItem.Ammo.Count );
			Assert.Equal( 80f, Get<float>( enemy, "hp" ) );

			Player.Instance.FPPlayer.Attack.TryStop( true );
			Exit<FireStateHandler>( minigun );
			Assert.False( animator.GetBool( "Fire" ) );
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
			Assert.Equal( 2, animator.GetInteger( "Ammo to reload" ) );
			Enter<ReloadStateHandler>( revolver, "Reload start" );
			Enter<DropBullets>( revolver, "Reload start" );
			EngineHost.Frames( 18 );
			Assert.Equal( 8, cylinder.childCount );
			Assert.False( cylinder.GetChild( 0 ).gameObject.activeSelf );
			Assert.False( cylinder.GetChild( 1 ).gameObject.activeSelf );
			Assert.True( cylinder.GetChild( 2 ).gameObject.activeSelf );
			Exit<ReloadStateHandler>( revolver );
			EngineHost.Frames( 35 );
			Assert.Equal( 6, cylinder.childCount );

			Enter<ActivateBullet>( revolver, "Insert round" );
			EngineHost.Frames( 8 );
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

			Assert.True( Player.Instance.FPPlayer.Zoom.TryStart( true ) );
			Enter<ZoomInStateHandler>( sniper, "Zoom in" );
			Exit<ZoomInStateHandler>( sniper );
			Assert.True( scope.enabled );
			Assert.Equal( -5f, camera.ZoomOffset );
			Get<UnityEngine.UI.Button>( view, "zoomX3" ).onClick.Invoke();
			Assert.Equal( -15f, camera.ZoomOffset );

			Fire( sniper );
			Assert.Equal( 4, sniper.WeaponItem.Ammo.Count );
			var disabler = ScriptableObject.CreateInstance<SniperZoomDisabler>();
			var animator = sniper.GetComponent<Animator>();
			animator.SetCurrentState( "Bolt" );
			disabler.OnStateEnter( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			Assert.False( Player.Instance.FPPlayer.Zoom.Active );
			Assert.False( scope.enabled );
			Assert.Equal( 0f, camera.ZoomOffset );
			disabler.OnStateExit( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			Assert.True( Player.Instance.FPPlayer.Zoom.Active );
			Assert.True( scope.enabled );
			Assert.Equal( -5f, camera.ZoomOffset );
		}
	}
}
