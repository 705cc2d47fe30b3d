/*
 * Drives crafting through the scene the way a player would. Each test starts a new game and builds
 * a workbench wired with the workbench and failure recipe groups from Resources. It fills the
 * bench with items taken from the SQLite item list, opens it as the player and clicks a bag
 * button. Craft then waits frames while the craft panel pauses time, shows its result and closes,
 * and the tests read the bag's icons, the panel title and the preview probabilities. The last test
 * follows opened recipes through a save, a quit to the menu, a resume and the palmtop's recipe
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Example;
using Interactables;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Inspector;

namespace Tests
{
	// The workbench and the recipe book: the scene's objects a craft needs, the player's clicks, the results read back.
	public class CraftingTests
	{
		/// <summary>
		/// These are item names as they appear in the SQLite item list, and Item looks them up by
		/// Name.
		/// </summary>
		const string Medkit = "drug_medkit", Bandage = "drug_bandage", Scrap = "garbage_scrap", Jacket = "armor_jacket";

		static GameObject Make( string name, Transform parent, params System.Type[] components )
		{
			return Wiring.Create( name, parent, components );
		}

		static Workbench MakeWorkbench( params BaseItem[] items )
		{
			var bench = Make( "Workbench", null, typeof( BoxCollider ), typeof( Workbench ) ).GetComponent<Workbench>();
			Set( bench, "recipeGroups", new List<RecipeGroup> { Resources.Load<RecipeGroup>( "Recipes/Groups/Workbench" ) } );
			Set( bench, "failureGroups", new List<RecipeGroup> { Resources.Load<RecipeGroup>( "Recipes/Groups/Failures" ) } );
			// If the inventory's money string bundle has no value, JSON fills it and the bottom
			// string with plain format patterns before the bench is used.
			if ( (string)(Localization.LocalizedStringBundle)Get( Inventory.Instance, "moneyString" ) == null )
				JsonUtility.FromJsonOverwrite( "{\"bottomString\":{\"strings\":[{\"value\":\"{0:0.0}/{1}\"}]},\"moneyString\":{\"strings\":[{\"value\":\"{0}\"}]}}", Inventory.Instance );
			// Two frames let the new bench start up before items go into it.
			EngineHost.Frames( 2 );
			foreach ( var item in items )
				bench.AddItem( item );
			return bench;
		}

		static BaseItem Item( string name, int count = 1 )
		{
			var item = SQLite.Instance.GetAllItems().Find( x => x.Name == name );
			var stackable = item as StackableItem;
			// Stackable items are copied with the wanted count, while any other item comes back as
			// the list's own instance and the count is ignored.
			return stackable != null ? stackable.Copy( count ) : item;
		}

		static List<IconItem> BagIcons()
		{
			return ( (CellHolder)Get( DropBag.Instance, "cellHolder" ) ).icons;
		}

		static Dictionary<string, int> Counts( IEnumerable<BaseItem> items )
		{
			var counts = new Dictionary<string, int>();
			foreach ( var item in items )
				counts[item.Name] = ( counts.ContainsKey( item.Name ) ? counts[item.Name] : 0 ) + item.Count;
			return counts;
		}

		// Opens the workbench, clicks the bag's craft or disassemble button and waits out the panel's 5 s + 3 s.
		static CraftPanel Craft( string button, params (string name, int count)[] items )
		{
			Game.NewGame();
			var panel = Object.FindObjectOfType<CraftPanel>();
			var bench = MakeWorkbench( items.Select( i => Item( i.name, i.count ) ).ToArray() );
			bench.OnUse( Player.Instance );
			EngineHost.Frame();
			Assert.Equal( 1f, ( (Button)Get( DropBag.Instance, button ) ).GetComponent<CanvasGroup>().alpha );
			Host.Click( button );
			EngineHost.Frames( 10 );
			Assert.Equal( 0f, Time.timeScale );
			Assert.Equal( 1f, panel.GetComponent<CanvasGroup>().alpha );
			EngineHost.Frames( 150 );
			return panel;
		}

		[Fact]
		public void AssemblyDrawsOneWeightedResultIntoTheBagWhichGoesBackToTheWorkbenchOnClose()
		{
			var panel = Craft( "craftButton", ( Bandage, 2 ), ( Scrap, 1 ) );

			// Two bandages and one scrap match a workbench recipe with two weighted outcomes,
			// shown as 75% and 25% in the preview, and exactly one of them is drawn.
			var results = BagIcons().Select( i => i.Item ).ToList();
			Assert.Single( results );
			Assert.Contains( results[0].Name, new[] { Medkit, Bandage } );
			Assert.Equal( 1, results[0].Count );
			var preview = ( (RectTransform)Get( panel, "possibleCraftsPanel" ) ).GetComponentsInChildren<CraftItemIcon>();
			Assert.Equal( new[] { "75%", "25%" }, preview.Select( i => i.ProbabilityText.text ) );
			Assert.Equal( "Assembly", ( (Text)Get( panel, "title" ) ).text );

			EngineHost.Frames( 100 );
			Assert.Equal( 1f, Time.timeScale );
			Assert.Equal( 0f, panel.GetComponent<CanvasGroup>().alpha );

			// Closing the equipment screen moves the bag's contents back into the workbench and
			// hides the craft button again.
			UIManager.Instance.OnEqupmentExitClick();
			var bench = Object.FindObjectOfType<Workbench>();
			Assert.Equal( results[0].Name, Assert.Single( bench.Items ).Name );
			Assert.Equal( 0f, ( (Button)Get( DropBag.Instance, "craftButton" ) ).GetComponent<CanvasGroup>().alpha );
		}

		[Fact]
		public void DisassemblyGivesEveryResultWithItsCount()
		{
			var panel = Craft( "disasembleButton", ( Jacket, 1 ) );

			var counts = Counts( BagIcons().Select( i => i.Item ) );
			// One jacket takes apart into 3 scrap and 2 bandages, each given with its full count.
			Assert.Equal( new Dictionary<string, int> { { Scrap, 3 }, { Bandage, 2 } }, counts );
			Assert.Equal( "Disassembly", ( (Text)Get( panel, "title" ) ).text );
		}

		// Counts must sum exactly (3 bandages are not the recipe's 2) and the type must fit (the jacket's recipe
		// is a disassembly): a failure recipe is drawn and yields as many of its item as went in.
		[Theory]
		[InlineData( false, 4 )]
		[InlineData( true, 1 )]
		public void NoMatchingRecipeTurnsTheItemsIntoTrash( bool jacket, int count )
		{
			// With false, 3 bandages and 1 scrap make 4 items, so 4 scrap come out. With true, the
			// one jacket gives 1 scrap.
			var panel = jacket ? Craft( "craftButton", ( Jacket, 1 ) ) : Craft( "craftButton", ( Bandage, 3 ), ( Scrap, 1 ) );

			var item = Assert.Single( BagIcons() ).Item;
			Assert.Equal( Scrap, item.Name );
			Assert.Equal( count, item.Count );
			Assert.Equal( "Trash", ( (Text)Get( panel, "title" ) ).text );
		}

		[Fact]
		public void AnEmptyBagShowsTheWarningAndCraftsNothing()
		{
			Game.NewGame();
			var panel = Object.FindObjectOfType<CraftPanel>();
			MakeWorkbench().OnUse( Player.Instance );
			Host.Click( "craftButton" );
			// With nothing in the bag, the click opens the no-items warning and never the craft
			// panel. OK closes the warning, and time is left running.
			EngineHost.Frames( 5 );

			Assert.Equal( 1f, ( (Panel)Get( panel, "noItemsPanel" ) ).Group.alpha );
			Assert.Equal( 0f, panel.GetComponent<CanvasGroup>().alpha );
			Assert.Empty( BagIcons() );
			Host.Click( "No Items OK" );
			Assert.Equal( 0f, ( (Panel)Get( panel, "noItemsPanel" ) ).Group.alpha );
			Assert.Equal( 1f, Time.timeScale );
		}

		// The recipe book: an interactable note opens recipes, they are saved under "Recipes", come back
		// with a resumed game and the palmtop's recipe list shows them with their probabilities.
		[Fact]
		public void ARecipeNoteOpensRecipesThatAreSavedLoadedAndListed()
		{
			Game.NewGame();
			var note = Make( "Recipe Note", null, typeof( BoxCollider ), typeof( InteractableObject ), typeof( RecipeOpener ) );
			// Medkit is listed twice, yet the count below is 2: a recipe already opened is not
			// counted again.
			Set( note.GetComponent<RecipeOpener>(), "recipesToBeOpened", new List<Recipe> { Resources.Load<Recipe>( "Recipes/Medkit" ), Resources.Load<Recipe>( "Recipes/JacketParts" ), Resources.Load<Recipe>( "Recipes/Medkit" ) } );
			EngineHost.Frame();
			note.GetComponent<InteractableObject>().OnUse( Player.Instance );
			Assert.Equal( 2, Object.FindObjectOfType<RecipesHolder>().RecipesCount );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 10 );
			var saved = PlayerSaveManager.LoadSave<string>( "Recipes" );
			// The save under "Recipes" is a string naming the opened recipes, and the check looks
			// for "medkit" in lower case.
			Assert.True( saved.Contains( "medkit" ), saved );

			// Quitting to the menu and resuming loads the saved game, after which the recipes come
			// back from the save.
			Host.Click( "exitGame" );
			EngineHost.Frames( 5 );
			Host.Click( Scenes.ResumeButton );
			EngineHost.Frames( 60 );

			var holder = Object.FindObjectOfType<RecipesHolder>();
			Assert.Equal( 2, holder.RecipesCount );
			Host.Click( "Palmtop Button" );
			Host.Click( "Recipes Button" );
			var list = Object.FindObjectOfType<RecipesPanel>();
			var rows = list.GetComponentsInChildren<RecipeItem>();
			Assert.Equal( new[] { "Medkit", "Jacket parts" }, rows.Select( r => ( (Text)Get( r, "recipeItemText" ) ).text ) );
			// The medkit row shows its two outcome chances, while the jacket parts row has no
			// probability panel showing.
			Assert.Equal( new[] { "75%", "25%" }, Percentages( rows[0], "recipeResultsPanel" ) );
			Assert.Empty( Percentages( rows[1], "recipeResultsPanel" ) );
			Assert.Equal( 240f, ( (RectTransform)list.transform ).rect.height );
		}

		static IEnumerable<string> Percentages( RecipeItem row, string panel )
		{
			// Only icons whose probability panel is active count, so a row without shown chances
			// yields an empty list.
			return ( (RectTransform)Get( row, panel ) ).GetComponentsInChildren<RecipeItemIcon>()
				.Where( i => ( (RectTransform)Get( i, "probabilityPanel" ) ).gameObject.activeSelf )
				.Select( i => ( (Text)Get( i, "probabilityText" ) ).text );
		}
	}
}
