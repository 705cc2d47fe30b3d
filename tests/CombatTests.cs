// Combat: what the player's weapons do to the world — enemies hurt, killed and made lootable, melee, arrows,
// rockets and flame.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.WeaponTests;
using static Tests.Inspector;

namespace Tests
{
	public class CombatTests
	{
		// An enemy as a level holds it: body collider and rigidbody, hp bar, view field (its loot trigger) and damage field.
		internal static Enemy Enemy( Vector3 at, float hp )
		{
			var go = new GameObject( "Enemy" );
			// The object stays inactive while it is assembled, so under Unity's rules the Enemy
			// and field components wake only at SetActive(true), with hp, hpView and the children
			// already in place.
			go.SetActive( false );
			go.transform.position = at;
			go.AddComponent<BoxCollider>().size = new Vector3( 2f, 2f, 1f );
			go.AddComponent<Rigidbody>();
			go.AddComponent<MeshRenderer>();
			var enemy = go.AddComponent<Enemy>();
			Set( enemy, "hp", hp );
			var bar = new GameObject( "HP" );
			bar.transform.SetParent( go.transform, false );
			Set( enemy, "hpView", bar.AddComponent<Image>() );
			var view = new GameObject( "View Field" );
			view.transform.SetParent( go.transform, false );
			view.AddComponent<SphereCollider>().isTrigger = true;
			view.AddComponent<ViewField>();
			var field = new GameObject( "Damage Field" );
			field.transform.SetParent( go.transform, false );
			field.AddComponent<SphereCollider>().isTrigger = true;
			field.AddComponent<DamageField>();
			go.SetActive( true );
			EngineHost.Frames( 1 );
			return enemy;
		}

		[Fact]
		public void APistolShotHurtsTheEnemyAndSpendsARound()
		{
			NewGame();
			var pistol = WearPistol();
			var enemy = Enemy( new Vector3( 0f, 1f, 6f ), 100f );

			// TryStart turns the attack on, which the pistol's Animator shows as its Fire bool,
			// and Enter then drives the FireStateHandler into the Fire state that shoots.
			Assert.True( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			Assert.True( pistol.GetComponent<Animator>().GetBool( "Fire" ) );
			Enter<FireStateHandler>( pistol, "Fire" );
			EngineHost.Frames( 1 );

			// One shot takes 25: hp goes from 100 to 75, the bar shows 75/100 = 0.75, and the ammo
			// text reads 7/24 once the round is spent.
			Assert.Equal( 75f, Get<float>( enemy, "hp" ) );
			Assert.Equal( 0.75f, Get<Image>( enemy, "hpView" ).fillAmount, 3 );
			Assert.Equal( "Ammo\n7/24", AmmoText().Replace( "\r", "" ) );
		}

		[Fact]
		public void AKilledEnemyStopsHurtingAndItsBodyCanBeLooted()
		{
			NewGame();
			var pistol = WearPistol();
			// At 20 hp a single 25-point shot is enough to kill.
			var enemy = Enemy( new Vector3( 0f, 1f, 6f ), 20f );
			var field = enemy.GetComponentInChildren<DamageField>();
			// While the enemy is alive the view field's trigger is off, so the body cannot be
			// looted yet.
			Assert.False( enemy.GetComponentInChildren<ViewField>().Trigger.enabled );

			Player.Instance.FPPlayer.Attack.TryStart( true );
			Enter<FireStateHandler>( pistol, "Fire" );
			// Five frames let the death handling finish: the body turns kinematic, the loot
			// trigger comes on, the damage field goes inactive and a Box component is added.
			EngineHost.Frames( 5 );

			Assert.True( enemy.Dead );
			Assert.True( enemy.GetComponent<Rigidbody>().isKinematic );
			Assert.True( enemy.GetComponentInChildren<ViewField>().Trigger.enabled );
			Assert.False( Get<bool>( field, "active" ) );
			Assert.NotNull( enemy.GetComponent<Box>() );
		}

		[Fact]
		public void ABowLoosesItsArrowWhichSticksInTheEnemyAndHurtsIt()
		{
			NewGame();
			var bow = Wear( 4, false );
			var enemy = Enemy( new Vector3( 0f, 1f, 6f ), 100f );
			// This is the arrow shown on the bow. Firing hides it and spawns a separate flying
			// arrow, found below as the one Arrow that is not this one.
			var nocked = bow.GetComponentInChildren<Arrow>( true );

			Assert.True( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			Assert.True( bow.GetComponent<Animator>().GetBool( "Fire" ) );
			Enter<FireStateHandler>( bow, "Fire" );

			Assert.False( nocked.gameObject.activeSelf );
			Assert.Equal( 0, bow.WeaponItem.Ammo.Count );
			var flying = Object.FindObjectsOfType<Arrow>().Single( a => a != nocked );
			var body = flying.GetComponent<Rigidbody>();
			Assert.False( body.isKinematic );
			Assert.Equal( 30f, body.velocity.magnitude, 3 );
			Assert.True( flying.GetComponent<Collider>().enabled );

			// The engine reports the arrow's hit on the enemy's body.
			flying.SendMessage( "OnCollisionEnter", new Collision( enemy.GetComponent<BoxCollider>() ) );
			EngineHost.Frames( 1 );

			// The arrow does 80 here (100 to 20), and flying == null holds because Unity's
			// equality treats a destroyed object as null.
			Assert.Equal( 20f, Get<float>( enemy, "hp" ) );
			Assert.True( flying == null );
			// Knocked back along the arrow's flight, away from the archer.
			var push = enemy.GetComponent<Rigidbody>().velocity;
			Assert.True( push.z > 0f && Mathf.Abs( push.y ) < 0.01f, push.ToString() );
		}

		[Fact]
		public void AnRPGRocketFliesAndItsBlastHurtsTheEnemyByDistance()
		{
			NewGame();
			var rpg = Wear( 5, false );
			// The enemy stands 3 units ahead, inside the 5-unit blast radius that the damage check
			// below assumes.
			var enemy = Enemy( new Vector3( 0f, 1f, 3f ), 100f );
			var banged = false;
			var loaded = rpg.GetComponentInChildren<RPGRocket>( true );

			Assert.True( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			Enter<FireStateHandler>( rpg, "Fire" );
			Assert.False( loaded.gameObject.activeSelf );
			Assert.Equal( 0, rpg.WeaponItem.Ammo.Count );
			var rocket = Object.FindObjectsOfType<RPGRocket>().Single( r => r != loaded );
			Get<UnityEngine.Events.UnityEvent>( rocket, "onBang" ).AddListener( () => banged = true );
			EngineHost.Frames( 10 );
			Assert.True( rocket.transform.position.z > 1.5f );

			// The engine reports the rocket entering the enemy's body.
			rocket.SendMessage( "OnTriggerEnter", enemy.GetComponent<BoxCollider>() );

			Assert.True( banged );
			var distance = Vector3.Distance( enemy.transform.position, rocket.transform.position );
			// Damage falls off linearly to zero at 5 units: at a distance of 2 the blast does 100
			// × (1 − 2/5) = 60, leaving 40 hp.
			Assert.Equal( 100f - 100f * ( 1f - distance / 5f ), Get<float>( enemy, "hp" ), 2 );
			Assert.False( Get<Collider>( rocket, "trigger" ).enabled );

			// A rocket from the inventory loads the launcher again.
			InInventory( Item<AmmoItem>( 6 ) );
			// The attack is stopped before the reload is started, and the reload then takes the
			// inventory's ammo item and puts it in the launcher.
			Player.Instance.FPPlayer.Attack.TryStop( true );
			Assert.True( Player.Instance.FPPlayer.Reload.TryStart( true ) );
			Enter<ReloadStateHandler>( rpg, "Reload" );
			Exit<ReloadStateHandler>( rpg );
			Assert.Equal( 1, rpg.WeaponItem.Ammo.Count );
			Assert.DoesNotContain( Inventory.Instance.Items, i => i is AmmoItem );
		}

		[Fact]
		public void ABatSwingHitsTheEnemyInReachWithItsDamageModifier()
		{
			NewGame();
			var bat = Wear( 2, false );
			var enemy = Enemy( new Vector3( 0f, 1f, 1.5f ), 100f );
			// The modifier on the enemy is set to halve incoming damage.
			var modifier = enemy.gameObject.AddComponent<MultiplyDamageModifier>();
			Set( modifier, "multiplier", 0.5f );

			Assert.True( Player.Instance.FPPlayer.Attack.TryStart( true ) );
			var animator = bat.GetComponent<Animator>();
			Assert.True( animator.GetBool( "Fire" ) );
			// The MeleeAttack state behaviour is made and driven by hand: the Animator is put in
			// "Attack A", then OnStateEnter and two OnStateUpdate calls run the swing.
			var swing = ScriptableObject.CreateInstance<MeleeAttack>();
			Set( swing, "attackName", "Attack A" );
			animator.SetCurrentState( "Attack A", null, 0f, false, 0.5f );
			swing.OnStateEnter( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			swing.OnStateUpdate( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			swing.OnStateUpdate( animator, animator.GetCurrentAnimatorStateInfo( 0 ), 0 );
			EngineHost.Frames( 15 );

			// The swing takes 15 hp after the 0.5 multiplier, which means 30 before it.
			Assert.Equal( 85f, Get<float>( enemy, "hp" ) );
		}
	}
}
