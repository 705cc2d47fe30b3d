/*
 * Opens a trader's shop through the real UI and checks buying, selling, refusals, the dialogue
 * hand-off, saving and restocking by the money and items on both sides. The helpers read
 * UIManager's private windows by field name (buyWindow or sellWindow) and their cell lists
 * (allItems or selectedItems). Deal presses a window's button and waits a frame. OpenShop starts a
 * new game, makes a trader with the given money, sets the player's money and uses the trader, so a
 * test using it begins with the shop open.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalraVio;
using Localization;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Xunit;
using static Tests.Inspector;

namespace Tests
{
	public class TradeTests
	{
		static Window Shop( string side )
		{
			return Get<Window>( UIManager.Instance, side );
		}

		static List<IconItem> Icons( string side, string list )
		{
			return Get<CellHolder>( Shop( side ), list ).icons;
		}

		static IconItem Icon( string side, string name )
		{
			return Icons( side, "allItems" ).First( x => x.Item.Name == name );
		}

		static void Deal( string side )
		{
			Get<Button>( Shop( side ), "button" ).onClick.Invoke();
			EngineHost.Frames( 1 );
		}

		static NPC OpenShop( float playerMoney, float traderMoney = 500f )
		{
			Game.NewGame();
			var npc = DialogueTests.Trader( null, traderMoney );
			Player.Instance.Money = playerMoney;
			npc.OnUse( Player.Instance );
			EngineHost.Frames( 1 );
			return npc;
		}

		[Fact]
		public void BuyingPaysTheTraderWithMarkupAndClosingReturnsTheRestToHim()
		{
			var npc = OpenShop( 100f );
			Assert.True( UIManager.Instance.ShopActive );
			Assert.Equal( new[] { "drug_medkit", "food_bread" }, Icons( "buyWindow", "allItems" ).Select( x => x.Item.Name ).OrderBy( x => x ) );

			Icon( "buyWindow", "food_bread" ).OnPointerClick( null );
			ItemsTests.Press( "Move" );
			Deal( "buyWindow" );

			// Bread costs 15 with the trader's 1.1 markup, so 16.5 moves from the player's 100 to
			// the trader's 500.
			Assert.Equal( 100f - 15f * 1.1f, Player.Instance.Money, 3 );
			Assert.Equal( 500f + 15f * 1.1f, npc.Money, 3 );
			// The bought bread sits in the sell window's list, the player's side, until the shop
			// closes.
			Assert.Contains( Icons( "sellWindow", "allItems" ), x => x.Item.Name == "food_bread" );

			// Closing hands the bread to the inventory and leaves the trader only the medkit.
			UIManager.Instance.OnEqupmentExitClick();
			EngineHost.Frames( 2 );
			Assert.False( UIManager.Instance.ShopActive );
			Assert.False( EventManager.Instance.IsInputFreezed );
			Assert.Contains( Inventory.Instance.GetIcons(), x => x.Item.Name == "food_bread" );
			Assert.Equal( new[] { "drug_medkit" }, npc.Items.Select( x => x.Name ) );
		}
			/// <summary>
			/// The jacket is worn before the trader appears; taking it off in the shop puts it into
			/// the sale list.
			/// </summary>
			[Fact]
		public void SellingIsPaidByTheTraderAndBeyondHisMoneyTheForceSellTakesAllHeHas()
		{
			Game.NewGame();
			foreach ( var name in new[] { "food_bread", "drug_medkit", "armor_jacket" } )
				Inventory.Instance.CreateIcon( SQLite.Instance.GetAllItems( true ).First( x => x.Name == name ) );
			var jacket = Object.FindObjectsOfType<IconItem>().First( x => x.Item.Name == "armor_jacket" );
			jacket.OnPointerClick( null );
			ItemsTests.Press( "Wear" );
			var npc = DialogueTests.Trader( null, 50f );
			Player.Instance.Money = 0f;
			npc.OnUse( Player.Instance );
			EngineHost.Frames( 1 );

			jacket.OnPointerClick( null ); // taken off into the sale list
			ItemsTests.Press( "Take off" );
			Assert.Equal( WearState.AllSaleItems, jacket.Item.wearState );
			Icon( "sellWindow", "food_bread" ).OnPointerClick( null );
			ItemsTests.Press( "Move" );
			Deal( "sellWindow" );
			// Bread sells at its plain 15, leaving the trader 50 − 15 = 35.
			Assert.Equal( 15f, Player.Instance.Money );
			Assert.Equal( 35f, npc.Money );
			Assert.Contains( Icons( "buyWindow", "allItems" ), x => x.Item.Name == "food_bread" );

			var popUp = Get<PopUpSell>( UIManager.Instance, "popUpSell" );
			// The medkit is worth more than the trader's 35, so the deal opens the pop-up instead
			// of paying. Discard keeps both sums, and a confirmed second deal pays all 35, leaving
			// the player 50 and the trader 0.
			UIManager.Instance.MoveForSell( Icon( "sellWindow", "drug_medkit" ), 1 );
			Deal( "sellWindow" );
			Assert.True( popUp.isActive );
			Assert.Equal( "The trader has only 35.00 RU. Sell for that?", Get<Text>( popUp, "body" ).text );
			Assert.Equal( 15f, Player.Instance.Money );
			Get<Button>( popUp, "discard" ).onClick.Invoke();
			Assert.False( popUp.isActive );
			Assert.Equal( 35f, npc.Money );
			Deal( "sellWindow" );
			Assert.True( popUp.isActive );
			Get<Button>( popUp, "confirm" ).onClick.Invoke();
			Assert.False( popUp.isActive );
			Assert.Equal( 50f, Player.Instance.Money );
			Assert.Equal( 0f, npc.Money );
			Assert.Contains( Icons( "buyWindow", "allItems" ), x => x.Item.Name == "drug_medkit" );
		}

		[Fact]
		public void WithoutEnoughMoneyTheDealIsRefusedWithANotice()
		{
			// With 50 the player cannot pay for the medkit: the notice shows, both sums stay and
			// the medkit stays selected.
			var npc = OpenShop( 50f );
			var notice = Object.FindObjectOfType<PopUpNotification>();
			Assert.False( notice.isActive );
			UIManager.Instance.MoveForBuy( Icon( "buyWindow", "drug_medkit" ), 1 );
			Deal( "buyWindow" );

			Assert.True( notice.isActive );
			Assert.Equal( "Not enough money.", Get<Text>( notice, "body" ).text );
			Assert.Equal( 50f, Player.Instance.Money );
			Assert.Equal( 500f, npc.Money );
			Assert.Contains( Icons( "buyWindow", "selectedItems" ), x => x.Item.Name == "drug_medkit" );
		}

		/// <summary>
		/// While the shop is open the dialogue window hides. Closing the shop shows it again, and
		/// the main UI returns only after Bye.
		/// </summary>
		[Fact]
		public void TradingFromTheDialogueHidesItUntilTheShopCloses()
		{
			Game.NewGame();
			var npc = DialogueTests.Trader();
			npc.OnUse( Player.Instance );
			EngineHost.Frames( 2 );
			DialogueTests.Window().transform.Find( "Trade" ).GetComponent<Button>().onClick.Invoke();
			EngineHost.Frames( 1 );
			Assert.True( UIManager.Instance.ShopActive );
			Assert.False( DialogueTests.Window().IsVisible );
			Assert.True( UIManager.Instance.IsVisible );

			UIManager.Instance.OnEqupmentExitClick();
			EngineHost.Frames( 1 );
			Assert.False( UIManager.Instance.ShopActive );
			Assert.True( DialogueTests.Window().IsVisible );
			Assert.False( UIManager.Instance.IsVisible );
			Assert.Equal( 2, npc.Items.Count );
			DialogueTests.Choose( "Bye." );
			Assert.True( UIManager.Instance.IsVisible );
		}

		[Fact]
		public void MoneyMarkupDialogueAndRestockTimeAreSavedAndLoaded()
		{
			Game.NewGame();
			// The regular trader's dialogue sets the markup to 1, so bread goes at cost and the
			// trader reaches 500 + 15 = 515.
			var npc = DialogueTests.Trader( "Dialogues/TraderRegular" );
			npc.OnUse( Player.Instance );
			EngineHost.Frames( 2 );
			Assert.Equal( new[] { "Trader: Back again? For a regular I sell at cost." }, DialogueTests.Lines( "Content" ) );
			DialogueTests.Choose( "Bye." );
			Assert.Equal( 1f, npc.Markup );
			Player.Instance.Money = 100f;
			npc.StartTrading();
			UIManager.Instance.MoveForBuy( Icon( "buyWindow", "food_bread" ), 1 );
			Deal( "buyWindow" );
			UIManager.Instance.OnEqupmentExitClick();
			Assert.Equal( 515f, npc.Money );
			var restock = Get<double>( npc, "nextTimeToUpdate" );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 10 );
			Object.Destroy( npc.gameObject );
			EngineHost.Frames( 1 );

			// A new trader built after the save reads back its money, markup, dialogue ID, restock
			// time and a stock of the medkit alone.
			npc = DialogueTests.Trader();
			Assert.Equal( 515f, npc.Money );
			Assert.Equal( 1f, npc.Markup );
			Assert.Equal( "Dialogue 1", npc.Dialogue.DialogueID );
			Assert.Equal( restock, Get<double>( npc, "nextTimeToUpdate" ) );
			Assert.Equal( new[] { "drug_medkit" }, npc.Items.Select( x => x.Name ) );
		}

		[Fact]
		public void TheStockIsRestockedFromItsDefaultsEveryUpdateTimeGameHours()
		{
			var npc = OpenShop( 100f );
			UIManager.Instance.MoveForBuy( Icon( "buyWindow", "food_bread" ), 1 );
			Deal( "buyWindow" );
			UIManager.Instance.OnEqupmentExitClick();
			Assert.Equal( new[] { "drug_medkit" }, npc.Items.Select( x => x.Name ) );

			// After nine game hours the stock is still one item, and the tenth hour restocks the
			// bread, so the update time lies between nine and ten hours.
			TimeCounter.Instance.AddTimeAmount( 9 * TimeCounter.SecondsInHour );
			EngineHost.Frames( 12, 1f );
			Assert.Single( npc.Items );
			TimeCounter.Instance.AddTimeAmount( 1 * TimeCounter.SecondsInHour );
			EngineHost.Frames( 12, 1f );
			Assert.Equal( new[] { "drug_medkit", "food_bread" }, npc.Items.Select( x => x.Name ).OrderBy( x => x ) );
		}
	}
}
