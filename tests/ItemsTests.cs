// Items, inventory, equipment and looting: each job started where the player or the engine starts it.
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Inspector;

namespace Tests
{
	/// <summary>
	/// The helpers below find objects by scene-wide search and by catalogue name, so a test that
	/// leaves stray pick-ups or icons behind can make a later Single or First lookup fail.
	/// </summary>
	public class ItemsTests
	{
		/// <summary>
		/// Instance members of any visibility, so the reflection calls in LootBox can reach the
		/// ItemHolder fields that are not public.
		/// </summary>
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		/// <summary>
		/// Returns the first catalogue entry whose Name equals the key; First throws
		/// InvalidOperationException when none matches, so a misspelt key fails the test at once.
		/// </summary>
		static BaseItem Catalogue( string name )
		{
			return SQLite.Instance.GetAllItems( true ).First( i => i.Name == name );
		}

		// The player interacts with a world item of the catalogue; returns its inventory icon.
		internal static IconItem PickUp( string name )
		{
			// GetPickUp builds a world pick-up for the catalogue item and OnUse takes it as the
			// player; the icon is searched only after two frames, the wait every action in these
			// tests gets.
			var pickUp = PickUpManager.Instance.GetPickUp( Catalogue( name ) );
			pickUp.OnUse( Player.Instance );
			EngineHost.Frames( 2 );
			return Icon( name );
		}

		static IconItem Icon( string name )
		{
			// FirstOrDefault gives null when no icon carries the name, as after a drop or a last
			// use; with two icons of one name it returns whichever FindObjectsOfType lists first.
			return Object.FindObjectsOfType<IconItem>().FirstOrDefault( i => i.Item.Name == name );
		}

		/// <summary>
		/// Fetches the holder's grid by the member name cellHolder; the layout and highlight tests
		/// inspect it.
		/// </summary>
		static CellHolder Grid( object holder )
		{
			return Get<CellHolder>( holder, "cellHolder" );
		}

		/// <summary>
		/// Searched on every access and never cached, so after RestartGame it finds the manager
		/// that exists then.
		/// </summary>
		static UIManager UI { get { return Object.FindObjectOfType<UIManager>(); } }

		// The pop-up's buttons now showing a label.
		static string[] Actions()
		{
			// Only labels whose Text is enabled count, so buttons the pop-up hides are left out;
			// sorting lets the result be compared with fixed arrays such as Drop, Unload, Wear.
			return Object.FindObjectsOfType<ActionButton>().Select( b => b.GetComponentInChildren<Text>() )
				.Where( t => t.enabled ).Select( t => t.text ).OrderBy( t => t ).ToArray();
		}

		internal static void Press( string action )
		{
			// Invokes the click handler directly instead of simulating a pointer; First throws
			// when no visible button shows the label, so an action the pop-up does not offer fails
			// the test.
			Object.FindObjectsOfType<ActionButton>().First( b => b.GetComponentInChildren<Text>().enabled && b.GetComponentInChildren<Text>().text == action )
				.GetComponent<Button>().onClick.Invoke();
			EngineHost.Frames( 2 );
		}

		// The how-many pop-up: slider to count, OK.
		static void HowMany( int count )
		{
			// The slider is set before OK is pressed, so the confirmed count is whatever the
			// slider holds; Unity's Slider clamps a value outside its range.
			var window = Get<PopUpHowMany>( UI, "howManyWindow" );
			Get<Slider>( window, "m_slider" ).value = count;
			Get<Button>( window, "confirmButton" ).onClick.Invoke();
			EngineHost.Frames( 2 );
		}

		[Fact]
		public void PickingUpAWorldItemPutsItsIconInTheInventory()
		{
			Game.NewGame();
			var pickUp = PickUpManager.Instance.GetPickUp( Catalogue( "food_bread" ) );

			pickUp.OnUse( Player.Instance );
			EngineHost.Frames( 2 );

			// The destroyed pick-up compares equal to null through Unity's overloaded equality,
			// which is how these tests check that an object is gone.
			Assert.True( pickUp == null );
			Assert.Single( Inventory.Instance.Items );
			Assert.Equal( WearState.Inventory, Icon( "food_bread" ).Item.wearState );
			// One loaf weighs 0.3, and the label pairs the carried weight with 70.
			Assert.Equal( 0.3f, Inventory.Instance.Weight, 3 );
			Assert.Equal( "0.3/70", Get<Text>( Inventory.Instance, "weight" ).text );
		}

		[Fact]
		public void TheInventoryButtonOpensAndClosesUnlessAccessIsLockedOrTheBagIsOpen()
		{
			Game.NewGame();
			// The button is found under the member inventoryButton and its Button component is
			// clicked directly.
			var button = Get<Button>( Get<object>( UI, "inventoryButton" ), "button" );

			// One click opens the inventory and the equipment together; the equipment's exit
			// button closes both.
			button.onClick.Invoke();
			Assert.True( Inventory.Instance.isActive );
			Assert.True( Equpment.Instance.isActive );
			Get<Button>( Equpment.Instance, "exitButton" ).onClick.Invoke();
			Assert.False( Inventory.Instance.isActive );
			Assert.False( Equpment.Instance.isActive );

			// An animator state that locks access (e.g. while reloading).
			var locker = ScriptableObject.CreateInstance<InventoryAccessStateChanger>();
			// The mode is written through JsonUtility as a serialized field, and OnStateEnter is
			// called by hand with no animator.
			JsonUtility.FromJsonOverwrite( "{\"mode\":1}", locker );
			locker.OnStateEnter( null, default( AnimatorStateInfo ), 0 );
			button.onClick.Invoke();
			Assert.False( Inventory.Instance.isActive );

			// Access is given back first, so the closed result that follows comes only from the
			// bag's CanvasGroup being at full alpha.
			EventManager.Instance.SendInventoryAccessStateChanged( true );
			DropBag.Instance.GetComponent<CanvasGroup>().alpha = 1f;
			button.onClick.Invoke();
			Assert.False( Inventory.Instance.isActive );
		}

		[Fact]
		public void ThePopUpDropsPartOfAStackIntoTheWorld()
		{
			Game.NewGame();
			// This pick-up yields a stack of 24 rounds, as the two-calibre test also shows.
			var ammo = PickUp( "ammo_9x18" );
			UI.OnInventoryButtonClick();

			// A click with null event data opens both the pop-up and the properties window for the
			// icon.
			ammo.OnPointerClick( null );
			Assert.Equal( new[] { "Drop" }, Actions() );
			Assert.True( Get<ItemProperties>( UI, "propretiesWindow" ).isActive );
			Press( "Drop" );
			// Dropping 10 of 24 leaves 14, and the weight of 0.14 then works out to 0.01 per
			// round.
			HowMany( 10 );

			Assert.Equal( 14, ammo.Item.Count );
			Assert.Equal( 14, Inventory.Instance.Items.Single().Count ); // the rest stays in the saved inventory
			// Single also shows the drop made one world pick-up holding all 10, not one per round.
			var dropped = Object.FindObjectsOfType<PickUpItem>().Single();
			Assert.Equal( 10, dropped.Item.Count );
			Assert.Equal( 0.14f, Inventory.Instance.Weight, 3 );
		}

		// Each catalogue item, dropped from the inventory, lies in the world and comes back through the look button.
		[Fact]
		public void EveryCatalogueItemIsDroppedAndPickedUpAgainThroughTheLookButton()
		{
			Game.NewGame();
			var look = Get<LookButton>( UI, "lookButton" );
			Player.Instance.FPPlayer.Rotation.Set( new Vector2( 60f, 0f ) ); // looking down where items are dropped
			// Each pass picks up one catalogue item, drops the whole stack and takes it back
			// through the look button; items stay in the inventory between passes, but the only
			// world pick-up at any time is the one just dropped.
			foreach ( var item in SQLite.Instance.GetAllItems( true ) ) {
				PickUpManager.Instance.GetPickUp( item ).OnUse( Player.Instance );
				EngineHost.Frames( 2 );
				// Every item's description key must have a localized text that differs from the
				// key itself.
				Assert.NotEqual( item.Description, Localization.LocalizationManager.GetLocalized( item.Description, SystemLanguage.Unknown ) );
				if ( item.Count == 0 )
					continue; // the melee weapon's no-rounds row: nothing to drop
				// This call opens the inventory, and the second one after the drop closes it
				// again.
				UI.OnInventoryButtonClick();
				var icon = Icon( item.Name );
				icon.OnPointerClick( null );
				Press( "Drop" );
				// Only a stack of more than one asks how many; the whole count is dropped so
				// nothing stays behind.
				if ( icon.Item.Count > 1 )
					HowMany( icon.Item.Count );
				UI.OnInventoryButtonClick();
				var dropped = Object.FindObjectsOfType<PickUpItem>().Single();
				// The trigger callback is sent by message with the player's collider, so no
				// physics step is needed.
				dropped.GetComponentInChildren<ViewField>().SendMessage( "OnTriggerEnter", Player.Instance.GetComponent<Collider>() );
				EngineHost.Frames( 3 );
				// After three frames the look button's label shows the dropped item's display
				// name.
				Assert.Equal( dropped.GetName, look.GetComponentInChildren<Text>().text );
				Assert.NotEqual( item.Name, dropped.GetName ); // the English name, not the catalogue key

				// Pressing look takes the item: no pick-up remains in the world and the key is
				// back among the inventory's items.
				look.GetComponent<Button>().onClick.Invoke();
				EngineHost.Frames( 2 );
				Assert.Empty( Object.FindObjectsOfType<PickUpItem>() );
				Assert.Contains( item.Name, Inventory.Instance.Items.Select( i => i.Name ) );
			}
		}

		// Rounds of another calibre make a stack of their own.
		[Fact]
		public void PickedUpRoundsOfTwoCalibresMakeTwoStacks()
		{
			Game.NewGame();
			PickUp( "ammo_9x18" );
			PickUp( "ammo_12x70" );

			// The 9x18 pick-up yields 24 rounds and the 12x70 one 10; sorting the name-count
			// strings makes the stacks' order irrelevant.
			Assert.Equal( new[] { "ammo_12x70 10", "ammo_9x18 24" }, Inventory.Instance.Items.Select( i => i.Name + " " + i.Count ).OrderBy( n => n ) );
		}

		[Fact]
		public void UsingFoodRunsItsScriptAndFeedsTheHungerUntilTheStackIsGone()
		{
			Game.NewGame();
			var bread = PickUp( "food_bread" );
			// The level object is kept so the later check reads the value that the food and its
			// script changed; 900 leaves room for the 500 they remove.
			var hungry = Player.Instance.HungryHandler.HungryLevel;
			hungry.hungry = 900f;
			UI.OnInventoryButtonClick();

			bread.OnPointerClick( null );
			// Contains rather than Equal, so other actions may be offered as well.
			Assert.Contains( "Use", Actions() );
			Press( "Use" );
			// Ten frames at 1f give the four-second script time to finish; 900 − 300 − 200 = 400
			// is the floor, and the upper bound allows for the clock's rise over those frames.
			EngineHost.Frames( 10, 1f );

			// Using the only loaf destroys its icon and empties the inventory.
			Assert.True( bread == null );
			Assert.Empty( Inventory.Instance.Items );
			// 300 calories from the item, 200 from its script over 4 s, +1 a second from the clock.
			Assert.InRange( hungry.hungry, 400f, 420f );
		}

		[Fact]
		public void TheGridPlacesIconsFirstFitGrowsWhenFullAndTheWeightStopsThePlayer()
		{
			Game.NewGame();
			var grid = Grid( Inventory.Instance );
			var bread = PickUp( "food_bread" );
			// Each lambda picks up one jacket and takes the grid's newest icon, expected last in
			// icons; ToList runs all 19 pick-ups right here.
			var jackets = Enumerable.Range( 0, 19 ).Select( i => { PickUp( "armor_jacket" ); return grid.icons.Last(); } ).ToList();

			// Beside the bread three 2x3 jackets fit, then four a band: 19 fill the 16 rows.
			Assert.Equal( new ItemSize( 0, 0 ), bread.position );
			Assert.Equal( new ItemSize( 0, 1 ), jackets[0].position );
			Assert.Equal( new ItemSize( 3, 0 ), jackets[3].position );
			Assert.Equal( new ItemSize( 12, 6 ), jackets[18].position );
			// All 19 jackets fit while the grid holds 16 rows.
			Assert.Equal( 16, Get<int>( grid, "row" ) );

			// The 20th jacket does not fit, so the grid grows to 32 rows and the jacket goes into
			// the new band.
			PickUp( "armor_jacket" );
			Assert.Equal( 32, Get<int>( grid, "row" ) );
			Assert.Equal( new ItemSize( 15, 0 ), grid.icons.Last().position );
			// Bread 0.3 plus 20 jackets gives 70.3, so one jacket weighs 3.5; just over 70 the
			// player is still not stuck.
			Assert.Equal( "70.3/70", Get<Text>( Inventory.Instance, "weight" ).text );
			Assert.False( Player.Instance.FPController.StateEnabled( "Stuck" ) );
			PickUp( "armor_jacket" );
			PickUp( "armor_jacket" );
			// At 22 jackets the weight is 77.3 and the player still moves; the 23rd, at 80.8, sets
			// Stuck and shows the overload text.
			Assert.False( Player.Instance.FPController.StateEnabled( "Stuck" ) );
			PickUp( "armor_jacket" );
			Assert.True( Player.Instance.FPController.StateEnabled( "Stuck" ) );
			Assert.True( Get<Text>( UI, "overload" ).enabled );
		}

		// A free cell too narrow for a jacket (the bread's, dropped, beside the bottle) doesn't hide the free columns after it.
		[Fact]
		public void AnIconTakesTheFirstFreeColumnsPastACellTooNarrowForIt()
		{
			Game.NewGame();
			var grid = Grid( Inventory.Instance );
			var bread = PickUp( "food_bread" );
			PickUp( "water_bottle" );
			UI.OnInventoryButtonClick();
			bread.OnPointerClick( null );
			// Dropping the bread frees its cell at the start of the first row, beside the bottle.
			Press( "Drop" );

			PickUp( "armor_jacket" );
			// The jacket goes to (0, 2), the first columns wide enough, rather than to a later
			// band.
			Assert.Equal( new ItemSize( 0, 2 ), grid.icons.Last().position );
		}

		static Box LootBox( string items, IDKeyPair key = null )
		{
			// The items text is spliced into one group with chance 1; the loot and id fields live
			// on ItemHolder and are not public, hence reflection with Flags. A null key leaves the
			// box with no id, and three frames let the box fill itself before it is returned.
			var loot = ScriptableObject.CreateInstance<ItemsGroupSet>();
			JsonUtility.FromJsonOverwrite( "{\"groups\":[{\"chance\":1,\"items\":[" + items + "]}]}", loot );
			var box = new GameObject( "Box" ).AddComponent<Box>();
			typeof( ItemHolder ).GetField( "loot", Flags ).SetValue( box, loot );
			typeof( ItemHolder ).GetField( "id", Flags ).SetValue( box, key );
			EngineHost.Frames( 3 );
			return box;
		}

		[Fact]
		public void LootingABoxMovesItemsBothWaysAndClosingPutsTheRestBack()
		{
			Game.NewGame();
			// The scrap entry gives no count, and the box later holds one garbage_scrap.
			var box = LootBox( "{\"prefabName\":\"Assets/Resources/Items/PickUps/Ammo9x18.prefab\",\"count\":24},{\"prefabName\":\"Assets/Resources/Items/PickUps/Scrap.prefab\"}" );
			var bread = PickUp( "food_bread" );

			// While the bag is open the box reports no items of its own: its contents appear as
			// bag icons.
			box.OnUse( Player.Instance );
			Assert.True( DropBag.Instance.isActive );
			Assert.True( Inventory.Instance.isActive );
			Assert.Equal( 0, box.ItemsCount );
			var ammo = Icon( "ammo_9x18" );
			Assert.Equal( WearState.Bag, ammo.Item.wearState );

			ammo.OnPointerClick( null );
			// A bag item offers only Take off; taking 4 of 24 leaves 20 in the bag.
			Assert.Equal( new[] { "Take off" }, Actions() );
			Press( "Take off" );
			HowMany( 4 );
			Assert.Equal( 20, ammo.Item.Count );
			Assert.Equal( 4, Inventory.Instance.Items.Single( i => i.Name == "ammo_9x18" ).Count );

			bread.OnPointerClick( null );
			Assert.Contains( "To the bag", Actions() );
			// An inventory item offers To the bag among its actions, and pressing it moves the
			// item to the bag side.
			Press( "To the bag" );
			Assert.Equal( WearState.Bag, bread.Item.wearState );

			// Closing the equipment closes the bag as well and writes everything still in the bag
			// back to the box: the 20 rounds, the bread and the scrap.
			Get<Button>( Equpment.Instance, "exitButton" ).onClick.Invoke();
			Assert.False( DropBag.Instance.isActive );
			Assert.Equal( new[] { "ammo_9x18", "food_bread", "garbage_scrap" }, box.Items.Select( i => i.Name ).OrderBy( n => n ) );
			Assert.Equal( 20, box.Items.Single( i => i.Name == "ammo_9x18" ).Count );

			box.OnUse( Player.Instance );
			// Take all merges the box's 20 rounds with the 4 already held into one stack of 24,
			// for three stacks in all.
			Get<Button>( DropBag.Instance, "takeAll" ).onClick.Invoke();
			Assert.Equal( 24, Inventory.Instance.Items.Single( i => i.Name == "ammo_9x18" ).Count );
			Assert.Equal( 3, Inventory.Instance.Items.Count );
		}

		[Fact]
		public void WearingArmourShowsItsProtectionAndOpensArmourSlotsForAWornGadget()
		{
			Game.NewGame();
			var jacket = PickUp( "armor_jacket" );
			var dosimeter = PickUp( "gadget_dosimeter" );
			UI.OnInventoryButtonClick();

			dosimeter.OnPointerClick( null );
			// Without worn armour the dosimeter offers no Wear, while the jacket does.
			Assert.DoesNotContain( "Wear", Actions() );
			jacket.OnPointerClick( null );
			Assert.Contains( "Wear", Actions() );
			Press( "Wear" );
			Assert.Equal( WearState.Player, jacket.Item.wearState );
			// The equipment shows the jacket's protection of 20.
			Assert.Equal( "20", Get<Text>( Equpment.Instance, "armorText" ).text );

			dosimeter.OnPointerClick( null );
			Press( "Wear" );
			Assert.Equal( WearState.Player, dosimeter.Item.wearState );
			// Wearing the dosimeter puts an IrradiatePlayerFeature under the player's camera at 5
			// per second.
			var worn = Object.FindObjectOfType<IrradiatePlayerFeature>();
			Assert.Equal( Player.Instance.FPCamera.transform, worn.transform.parent );
			Assert.Equal( 5f, worn.AmountPerSecond );
			// Thirty frames of 0.1 give three seconds, so about 3 × 5 = 15 radiation builds up.
			EngineHost.Frames( 30, 0.1f );
			Assert.InRange( Get<float>( Player.Instance.RadiationHandler, "accumulatedRadiation" ), 14f, 16f );

			// Taking the jacket off also takes off the gadget worn in its slot and destroys the
			// feature.
			jacket.OnPointerClick( null );
			Press( "Take off" );
			Assert.Equal( WearState.Inventory, jacket.Item.wearState );
			Assert.Equal( "0", Get<Text>( Equpment.Instance, "armorText" ).text );
			Assert.Equal( WearState.Inventory, dosimeter.Item.wearState );
			Assert.True( worn == null );
		}

		// A plate with no features worn in the jacket's armour slot adds its protection.
		[Fact]
		public void APlateWornInTheJacketsArmourSlotAddsItsProtection()
		{
			Game.NewGame();
			var jacket = PickUp( "armor_jacket" );
			// CreateIcon puts the plate straight into the inventory without a world pick-up; it
			// borrows the dosimeter's icon and pick-up prefabs.
			Inventory.Instance.CreateIcon( new ArmorItem( "ArmorItem", 3, "armor_plate", "armor_plate_desc", 1f, 100f, new ItemSize( 1, 1 ),
				"Assets/Resources/Items/Icons/Dosimeter.prefab", "Assets/Resources/Items/PickUps/Dosimeter.prefab", 5, WearTypes.ArmorSlot, WearState.None ) );
			UI.OnInventoryButtonClick();
			jacket.OnPointerClick( null );
			Press( "Wear" );

			Icon( "armor_plate" ).OnPointerClick( null );
			Press( "Wear" );
			Assert.Equal( WearState.Player, Icon( "armor_plate" ).Item.wearState );
			// 25 is the jacket's 20 plus the plate's 5.
			Assert.Equal( "25", Get<Text>( Equpment.Instance, "armorText" ).text );
		}

		// The armour slots the jacket opens follow it while their panel is hidden and shown again.
		[Fact]
		public void TheJacketsArmourSlotsStayRightWhenTheirPanelIsShownAgain()
		{
			Game.NewGame();
			var jacket = PickUp( "armor_jacket" );
			var slots = Get<RectTransform>( Equpment.Instance, "armorItemsHolder" ).gameObject;
			// GetComponentsInChildren skips inactive objects by default, so the count is only
			// taken while the panel is active.
			System.Func<int> open = () => slots.GetComponentsInChildren<EqupmentFrame>().Count( f => f.enabled );
			UI.OnInventoryButtonClick();
			jacket.OnPointerClick( null );
			Press( "Wear" );
			// Hiding and showing the panel must leave exactly one open slot.
			slots.SetActive( false );
			slots.SetActive( true );
			Assert.Equal( 1, open() );

			// The jacket is taken off while the panel is hidden and worn again after it is shown;
			// the count must still be one, not zero or two.
			slots.SetActive( false );
			jacket.OnPointerClick( null );
			Press( "Take off" );
			slots.SetActive( true );
			jacket.OnPointerClick( null );
			Press( "Wear" );
			Assert.Equal( 1, open() );
		}

		// Worn one after another in the jacket's slot, for a second each: a charger, a deradiator and a healer.
		[Fact]
		public void WornGadgetsChargeTheFlashlightLowerTheDoseAndHeal()
		{
			Game.NewGame();
			var player = Player.Instance;
			var flashLight = Object.FindObjectOfType<FlashLight>();
			// The flashlight starts at 20, the dose at 30 and 30 damage is taken, so each gadget's
			// effect shows as a change from those values.
			typeof( FlashLight ).GetProperty( "BatteryCharge" ).SetValue( flashLight, 20f );
			player.RadiationHandler.Irradiate( 30f );
			player.DamageHandler.Damage( new DamageInfo( 30f, null, DamageInfo.DamageType.Unknown ) );
			var jacket = PickUp( "armor_jacket" );
			UI.OnInventoryButtonClick();
			jacket.OnPointerClick( null );
			Press( "Wear" );
			// Each gadget is worn for ten frames of 0.1, one second, then taken off before the
			// next, so their effects do not overlap.
			foreach ( var name in new[] { "gadget_charger", "gadget_deradiator", "gadget_healer" } ) {
				var gadget = PickUp( name );
				gadget.OnPointerClick( null );
				Press( "Wear" );
				EngineHost.Frames( 10, 0.1f );
				gadget.OnPointerClick( null );
				Press( "Take off" );
			}

			// Each range is a starting value moved by about one second of the charger, the
			// deradiator or the healer.
			Assert.InRange( flashLight.BatteryCharge, 22f, 22.5f );
			Assert.InRange( Get<float>( player.RadiationHandler, "accumulatedRadiation" ), 28.5f, 29.2f );
			Assert.InRange( player.DamageHandler.CurrentHealth, 70.9f, 71.5f );
		}

		[Fact]
		public void QuickSlotsUseTheirItemAndAntiradinLowersTheDose()
		{
			Game.NewGame();
			var antiradin = PickUp( "drug_antiradin" );
			// The second pick-up stacks onto the first, so the one icon holds 2.
			PickUp( "drug_antiradin" );
			Player.Instance.RadiationHandler.Irradiate( 70f );
			UI.OnInventoryButtonClick();
			antiradin.OnPointerClick( null );
			// Wearing the drug places it in quick slot 0.
			Press( "Wear" );
			Assert.Equal( WearState.Player, antiradin.Item.wearState );

			// Slot 0 takes one dose and lowers the dose from 70 to about 20.
			EventManager.Instance.UseSlot( 0 );
			Assert.Equal( 1, antiradin.Item.Count );
			Assert.InRange( Get<float>( Player.Instance.RadiationHandler, "accumulatedRadiation" ), 19f, 21f );
			// Slot 1 is empty, so using it changes nothing.
			EventManager.Instance.UseSlot( 1 );
			Assert.Equal( 1, antiradin.Item.Count );
			// Using the last dose destroys the icon and frees the quick slot.
			EventManager.Instance.UseSlot( 0 );
			EngineHost.Frames( 2 );
			Assert.True( antiradin == null );
			Assert.True( Equpment.Instance.CanPutOnQuickSelect );
		}

		// The properties window's lines, each as its name=value.
		static System.Collections.Generic.IEnumerable<string> PropertyLines( ItemProperties window )
		{
			// Reads the lineHolder list and joins each line's label and count texts, in list
			// order.
			return Get<System.Collections.Generic.List<ItemPropertiesLine>>( window, "lineHolder" )
				.Select( l => Get<Text>( l, "text" ).text + "=" + Get<Text>( l, "count" ).text );
		}

		[Fact]
		public void ThePropertiesWindowListsTheItemsStats()
		{
			Game.NewGame();
			var medkit = PickUp( "drug_medkit" );
			UI.OnInventoryButtonClick();
			medkit.OnPointerClick( null );

			var window = Get<ItemProperties>( UI, "propretiesWindow" );
			Assert.True( window.isActive );
			Assert.Equal( "Medkit", Get<Text>( window, "itemName" ).text );
			Assert.Equal( "Heals wounds, lowers radiation and toxins.", Get<Text>( window, "description" ).text );
			Assert.Equal( "0.2 kg", Get<Text>( window, "weight" ).text );
			Assert.Equal( "80 RU", Get<Text>( window, "price" ).text );
			// Lines are compared in the window's order, not sorted.
			Assert.Equal( new[] { "heal=50", "radiation=10", "time=2" }, PropertyLines( window ) );
		}

		// A weapon whose model holds its own lines shows those, not the firearm's with a calibre.
		[Fact]
		public void TheBatsPropertiesShowItsOwnLines()
		{
			Game.NewGame();
			var bat = PickUp( "melee_bat" );
			UI.OnInventoryButtonClick();
			bat.OnPointerClick( null );

			var window = Get<ItemProperties>( UI, "propretiesWindow" );
			Assert.Equal( "Bat", Get<Text>( window, "itemName" ).text );
			Assert.Equal( new[] { "damage=30", "comfort=0.9" }, PropertyLines( window ) ); // no calibre line
		}

		[Fact]
		public void AmmoAndItsWeaponHighlightEachOther()
		{
			Game.NewGame();
			var pistol = PickUp( "pistol_pm" );
			var ammo = PickUp( "ammo_9x18" );
			UI.OnInventoryButtonClick();
			var grid = Grid( Inventory.Instance );

			ammo.OnPointerClick( null );
			// The list is fetched once; later checks read this same object, so they expect the
			// grid to empty and refill it in place rather than replace it.
			var lit = Get<System.Collections.Generic.List<Transform>>( grid, "backlight" );
			// Two highlights, one of them at the pistol's anchored position.
			Assert.Equal( 2, lit.Count );
			Assert.Contains( lit, b => b.GetComponent<RectTransform>().anchoredPosition == pistol.GetComponent<RectTransform>().anchoredPosition );
			// Closing the pop-up clears every highlight.
			Get<Button>( Get<ActionPopUp>( UI, "popUp" ), "close" ).onClick.Invoke();
			Assert.Empty( lit );

			pistol.OnPointerClick( null );
			Assert.Equal( 2, lit.Count );
			Assert.Contains( lit, b => b.GetComponent<RectTransform>().anchoredPosition == ammo.GetComponent<RectTransform>().anchoredPosition );
		}

		static void Use( string name )
		{
			// Opens the pop-up of the first icon found with that name and presses Use.
			Icon( name ).OnPointerClick( null );
			Press( "Use" );
		}

		[Fact]
		public void DrugsWaterEnergyAndBatteriesEachDoTheirPart()
		{
			Game.NewGame();
			foreach ( var name in new[] { "drug_medkit", "water_bottle", "drink_energy", "battery_small" } )
				PickUp( name );
			var player = Player.Instance;
			// Health, thirst, energy and charge are set low first so each item's effect can be
			// measured: 60 damage, thirst 500, energy 50, charge 20.
			player.DamageHandler.Damage( new DamageInfo( 60f, null, DamageInfo.DamageType.Unknown ) );
			player.HungryHandler.ThirstyLevel.hungry = 500f;
			player.EnergyHandler.Energy = 50f;
			var flashLight = Object.FindObjectOfType<FlashLight>();
			typeof( FlashLight ).GetProperty( "BatteryCharge" ).SetValue( flashLight, 20f );
			var growth = player.EnergyHandler.GrowthSpeed;
			UI.OnInventoryButtonClick();

			Use( "drug_medkit" );
			Use( "water_bottle" );
			Use( "drink_energy" );
			Use( "battery_small" );
			// The drink raises the growth speed by 2 at once and the battery sets the charge to
			// 200 at once.
			Assert.Equal( growth + 2f, player.EnergyHandler.GrowthSpeed );
			Assert.Equal( 200f, flashLight.BatteryCharge );
			// Forty frames of 0.1 give four seconds for the medkit and the water to act.
			EngineHost.Frames( 40, 0.1f );

			Assert.InRange( player.DamageHandler.CurrentHealth, 89f, 91f );
			Assert.InRange( player.HungryHandler.ThirstyLevel.hungry, 185f, 210f );
			Assert.Empty( Inventory.Instance.Items );
			// After thirty frames at 1f the drink's boost has run out and growth is back to the
			// base kept earlier.
			EngineHost.Frames( 30, 1f );
			Assert.Equal( growth, player.EnergyHandler.GrowthSpeed );
		}

		[Fact]
		public void TheWeaponPopUpUnloadsItsRoundsIntoTheInventory()
		{
			Game.NewGame();
			var pistol = PickUp( "pistol_pm" );
			UI.OnInventoryButtonClick();

			pistol.OnPointerClick( null );
			Assert.Equal( new[] { "Drop", "Unload", "Wear" }, Actions() );
			// The pistol comes loaded with 8 rounds, and unloading makes a 9x18 stack of 8.
			Press( "Unload" );

			Assert.Equal( 0, ( (WeaponItem)pistol.Item ).Ammo.Count );
			Assert.Equal( 8, Icon( "ammo_9x18" ).Item.Count );
			pistol.OnPointerClick( null );
			// An empty weapon no longer offers Unload.
			Assert.Equal( new[] { "Drop", "Wear" }, Actions() );

			// The RPG's rocket comes out with the catalogue rocket's 3x1 icon.
			PickUp( "rpg" ).OnPointerClick( null );
			Press( "Unload" );
			Assert.Equal( Catalogue( "ammo_rocket" ).IconSize, Icon( "ammo_rocket" ).Item.IconSize );
		}

		[Fact]
		public void AHolderTakesItsSavedItemsElseItsLootElseNothing()
		{
			Game.NewGame();
			var key = ScriptableObject.CreateInstance<IDKeyPair>();
			// The key gives the box a save identity; with nothing saved under it yet, the box
			// takes its loot of two scrap.
			JsonUtility.FromJsonOverwrite( "{\"key\":\"Box\",\"id\":7}", key );
			var box = LootBox( "{\"prefabName\":\"Assets/Resources/Items/PickUps/Scrap.prefab\",\"count\":2}", key );
			Assert.Equal( "garbage_scrap", box.Items.Single().Name );
			Assert.Equal( 2, box.Items.Single().Count );

			// Clear and AddItem replace the box's contents, and UpdateBoxItems saves them under
			// its key.
			box.Clear();
			box.AddItem( Catalogue( "food_bread" ) );
			SQLite.Instance.UpdateBoxItems( new ItemHolder[] { box } );
			// A new box with the same key takes the saved bread, not its own scrap loot.
			Assert.Equal( new[] { "food_bread" }, LootBox( "{\"prefabName\":\"Assets/Resources/Items/PickUps/Scrap.prefab\"}", key ).Items.Select( i => i.Name ) );

			// A box with neither loot nor key: if Items is null right after AddComponent, the box
			// is read again after its start frames, and either way it must hold nothing.
			Assert.Empty( new GameObject( "Empty Box" ).AddComponent<Box>().Items ?? LootBoxItemsAfterStart() );
		}

		// The inventory and its worn items are saved with the game and come back, once, when it restarts from the save.
		[Fact]
		public void TheInventoryAndItsWornItemsComeBackFromTheSave()
		{
			Game.NewGame();
			PickUp( "food_bread" );
			var helmet = PickUp( "armor_helmet" );
			UI.OnInventoryButtonClick();
			helmet.OnPointerClick( null );
			Press( "Wear" );
			// The save holds the bread and the worn helmet; the water picked up afterwards is not
			// in it.
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 2 );
			PickUp( "water_bottle" );

			// Thirty frames let the restart finish loading before the checks.
			EventManager.Instance.RestartGame();
			EngineHost.Frames( 30 );

			Assert.Equal( new[] { "armor_helmet", "food_bread" }, Inventory.Instance.Items.Select( i => i.Name ).OrderBy( n => n ) );
			// Counting icons as well as items shows each saved item gets one icon, not two.
			Assert.Equal( new[] { "armor_helmet", "food_bread" }, Object.FindObjectsOfType<IconItem>().Select( i => i.Item.Name ).OrderBy( n => n ) );
			Assert.Equal( WearState.Player, Icon( "armor_helmet" ).Item.wearState );
			Assert.Equal( "10", Get<Text>( Equpment.Instance, "armorText" ).text );
			// 1.5 is the bread's 0.3 plus a helmet of 1.2.
			Assert.Equal( 1.5f, Inventory.Instance.Weight, 3 );
		}

		// A loot box the player emptied stays empty after a save and a restart.
		[Fact]
		public void ALootBoxEmptiedAndSavedStaysEmptyAfterARestart()
		{
			Game.NewGame();
			var key = ScriptableObject.CreateInstance<IDKeyPair>();
			JsonUtility.FromJsonOverwrite( "{\"key\":\"Box\",\"id\":7}", key );
			const string scrap = "{\"prefabName\":\"Assets/Resources/Items/PickUps/Scrap.prefab\"}";
			LootBox( scrap, key ).OnUse( Player.Instance );
			// Take all empties the box, and the exit writes its empty contents back before the
			// save.
			Get<Button>( DropBag.Instance, "takeAll" ).onClick.Invoke();
			Get<Button>( Equpment.Instance, "exitButton" ).onClick.Invoke();
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 2 );

			EventManager.Instance.RestartGame();
			EngineHost.Frames( 30 );

			// After the restart a box with the same key gets the saved empty list instead of its
			// scrap loot.
			Assert.Empty( LootBox( scrap, key ).Items );
		}

		static System.Collections.Generic.IList<BaseItem> LootBoxItemsAfterStart()
		{
			// Three frames let the box run its start; Single then requires exactly one box named
			// Empty Box.
			EngineHost.Frames( 3 );
			return Object.FindObjectsOfType<Box>().Single( b => b.name == "Empty Box" ).Items;
		}

		[Fact]
		public void DroppingAWornHelmetTakesItsArmourOffAndLaysItInTheWorld()
		{
			Game.NewGame();
			var helmet = PickUp( "armor_helmet" );
			UI.OnInventoryButtonClick();
			helmet.OnPointerClick( null );
			Press( "Wear" );
			Assert.Equal( "10", Get<Text>( Equpment.Instance, "armorText" ).text );

			helmet.OnPointerClick( null );
			// A worn item offers Drop as well as Take off.
			Assert.Equal( new[] { "Drop", "Take off" }, Actions() );
			Press( "Drop" );

			// Dropping it destroys the icon, removes its 10 protection, lays one world pick-up and
			// leaves the inventory weightless.
			Assert.True( helmet == null );
			Assert.Equal( "0", Get<Text>( Equpment.Instance, "armorText" ).text );
			Assert.Equal( "armor_helmet", Object.FindObjectsOfType<PickUpItem>().Single().Item.Name );
			Assert.Empty( Inventory.Instance.Items );
			Assert.Equal( 0f, Inventory.Instance.Weight );
		}
	}
}
