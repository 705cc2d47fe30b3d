/*
 * Tests that drive the quest system through a freshly started game. Level must run first, since
 * the other helpers reach the player, inventory and event manager through their singleton
 * instances. GiveBread changes the inventory, EngineHost.Frames advances the engine so the quest
 * holder and state machines act, and the asserts then check the active and completed quests, the
 * node reached in a quest's "Main" layer, bread and money. Some tests build machines in code
 * through Blueprint and read their variables back from the runtime clone. One test adds a quest to
 * the static available-quests array and restores the shipped array afterwards.
 */
using System.Collections.Generic;
using GalteVel;
using QuestSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class QuestTests
	{
		/// <summary>
		/// Loaded from Resources on every get; tests compare it through HasActiveQuest and
		/// HasCompletedQuest rather than by holding one instance.
		/// </summary>
		static QuestStateMachine Quest0
		{
			get { return Resources.Load<QuestStateMachine>( "Quests/Quest 0" ); }
		}

		// The level's player holds the quests, updating them every 0.5 s.
		static PlayerQuestsHolder Level()
		{
			Game.NewGame();
			return Player.Instance.GetComponent<PlayerQuestsHolder>();
		}

		static void GiveBread( int count )
		{
			// Copy is used so the count set below applies to the item handed to the inventory, not
			// to the AllItems entry.
			var bread = Inventory.AllItems.Find( x => x.PrefabName == "Bread" ).Copy();
			bread.Count = count;
			Inventory.Instance.CreateIcon( bread );
		}

		static int Bread
		{
			get {
				// Sums Count over every stack named Bread, so stacks of 2 and 1 read as 3; no
				// bread reads as 0.
				int count = 0;
				foreach ( var item in Inventory.Instance.Items )
					if ( item.PrefabName == "Bread" )
						count += item.Count;
				return count;
			}
		}

		// The game's save event. Player.OnDisable throws at a scene unload before it unsubscribes its Save
		// (src/Player.cs:417, :436), so a player of an earlier test's level would still be called: dropped here.
		static void Save()
		{
			// The delegate is read from a private instance field by reflection, so at least one
			// subscriber must exist for GetInvocationList.
			var field = typeof( EventManager ).GetField( "OnSaveGame", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic );
			var handlers = (System.Action)field.GetValue( EventManager.Instance );
			// Unity's overloaded == makes a destroyed object's target compare equal to null, which
			// picks out the handlers left behind by earlier levels.
			foreach ( var handler in handlers.GetInvocationList() )
				if ( handler.Target is Object && (Object)handler.Target == null )
					handlers -= (System.Action)handler;
			// The pruned delegate is written back before SaveGame, so only live objects receive
			// the save.
			field.SetValue( EventManager.Instance, handlers );
			EventManager.Instance.SaveGame();
		}

		static ActionsLayer Main( PlayerQuestsHolder holder, string questId = "Quest 0" )
		{
			// Returns the "Main" layer of the active quest with the given id, or null once that
			// quest is no longer active.
			for ( int i = 0; i < holder.ActiveQuestsCount; i++ )
				if ( holder.GetActiveQuest( i ).Key.QuestId == questId )
					return holder.GetActiveQuest( i ).Value.Find<ActionsLayer>( x => x.LayerName == "Main" );
			return null;
		}

		[Fact]
		public void TheOfferTickLayerStartsTheQuestOnceThePlayerHasBreadAndLocksItself()
		{
			var holder = Level();
			EngineHost.Frames( 50 );
			// Fifty frames with no bread leave the quest unstarted.
			Assert.Equal( 0, holder.ActiveQuestsCount );

			GiveBread( 1 );
			EngineHost.Frames( 50 );

			Assert.Equal( 1, holder.ActiveQuestsCount );
			Assert.True( holder.HasActiveQuest( Quest0 ) );
			Assert.Equal( "bring", Main( holder ).CurrentNode.name );
			Save();
			// The deactivated offer layer is read from the save store, so Save must run first.
			Assert.Contains( "Offer", PlayerSaveManager.LoadSave<string>( "Deactivated layers" ) );
			EngineHost.Frames( 50 );
			// Fifty more frames with bread still held must not start the quest a second time.
			Assert.Equal( 1, holder.ActiveQuestsCount );
		}

		[Fact]
		public void ATickLayerLockedAndSavedStaysLockedAfterALoadWhileItsQuestsOtherTickLayerRuns()
		{
			var quest = Blueprint.Machine<QuestStateMachine>();
			Inspector.Set( quest, "questId", "Watch" );
			// "Once" logs and then disables its own layer; "Always" has a single empty node and
			// keeps the quest ticking.
			var once = Blueprint.Node( Blueprint.Layer<TickLayer>( quest, "Once" ) );
			Blueprint.Act<LogAction>( once, "valueToPrint", Blueprint.Var<StringVariable>( quest, "value", "once ticked" ) );
			Blueprint.Act<DisableTickLayer>( once );
			Blueprint.Node( Blueprint.Layer<TickLayer>( quest, "Always" ) );
			var available = typeof( QuestHolderSerializedData ).GetField( "availableQuests", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic );
			var shipped = QuestHolderSerializedData.AvailableQuests;
			// The private static array is replaced by a copy of the shipped quests plus this one;
			// finally restores the original.
			available.SetValue( null, new List<QuestStateMachine>( shipped ) { quest }.ToArray() );
			try {
				Assert.Contains( "[Log] once ticked", DialogueTests.Logged( () => { Level(); EngineHost.Frames( 10 ); } ) );
				ApplicationManager.Instance.SaveGame();
				EngineHost.Frames( 5 );

				// After the restart the "Once" layer must stay disabled, so its message must not
				// be logged again.
				Assert.DoesNotContain( "once ticked", DialogueTests.Logged( () => { EventManager.Instance.RestartGame(); EngineHost.Frames( 150 ); } ) );
			} finally {
				available.SetValue( null, shipped );
			}
		}

		[Fact]
		public void BringingTheBreadTakesItPaysAndCompletesTheQuest()
		{
			var holder = Level();
			// Read after Level so the starting money cancels out of the check.
			var money = Player.Instance.Money;
			GiveBread( 3 );
			EngineHost.Frames( 150 );

			Assert.Equal( 0, holder.ActiveQuestsCount );
			Assert.Equal( 1, holder.CompletedQuestsCount );
			Assert.True( holder.HasCompletedQuest( Quest0 ) );
			// Three loaves minus the two the quest takes leaves 1.
			Assert.Equal( 1, Bread );
			Assert.Equal( money + 50f, Player.Instance.Money );
		}

		[Fact]
		public void QuestsSavedMidwayResumeFromTheirSavedNodesAfterALoad()
		{
			var holder = Level();
			holder.StartQuest( Resources.Load<QuestStateMachine>( "Quests/Quest 1" ) );
			GiveBread( 2 );
			// Advances up to 300 frames until Quest 0's "Main" layer reaches "deliver", checking
			// for null first because the quest starts only after the bread arrives.
			for ( int i = 0; i < 300 && ( Main( holder ) == null || Main( holder ).CurrentNode == null || Main( holder ).CurrentNode.name != "deliver" ); i++ )
				EngineHost.Frame();
			Assert.Equal( "deliver", Main( holder ).CurrentNode.name );
			GiveBread( 1 );
			ApplicationManager.Instance.SaveGame(); // the inventory too
			EngineHost.Frames( 5 );
			// Read after the save, because the restart brings money back to its saved value.
			var money = Player.Instance.Money;

			EventManager.Instance.RestartGame();
			EngineHost.Frames( 150 );

			// 2 + 1 = 3 loaves were saved; after the reload Quest 0 takes 2, pays 50 and
			// completes, leaving 1, while Quest 1 remains at "bring".
			Assert.Equal( 1, holder.CompletedQuestsCount );
			Assert.Equal( money + 50f, Player.Instance.Money );
			Assert.Equal( 1, Bread );
			Assert.Equal( 1, holder.ActiveQuestsCount );
			Assert.Equal( "bring", Main( holder, "Quest 1" ).CurrentNode.name );
		}

		[Fact]
		public void TheQuestLogListsActiveQuestsAndAClickShowsTheDescription()
		{
			var holder = Level();
			holder.StartQuest( Quest0 );
			Example.Host.Click( "Palmtop Button" );
			Example.Host.Click( "Quests Button" );
			// One frame lets the opened page fill its list.
			EngineHost.Frame();
			var log = GameObject.Find( "Active Quests" );
			var page = Object.FindObjectOfType<QuestsPage>();
			var description = Object.FindObjectOfType<QuestDescriptionPanel>();

			Assert.Equal( 1, log.transform.childCount );
			// With one entry, the list's rect is 40 units tall.
			Assert.Equal( 40f, ( (RectTransform)log.transform ).rect.height );
			var listed = log.transform.GetChild( 0 );
			Assert.Equal( "Bread for the camp", listed.GetComponentInChildren<Text>().text );
			listed.GetComponent<Button>().onClick.Invoke();
			Assert.True( description.IsVisible );
			Assert.Equal( "Bring two loaves of bread to the camp.", ( (Text)Inspector.Get( description, "questDescription" ) ).text );
			// Opening the description hides the quest page; closing the palmtop reverses both.
			Assert.False( page.gameObject.activeSelf );
			Example.Host.Click( "Palmtop Close" );
			Assert.False( description.IsVisible );
			Assert.True( page.gameObject.activeSelf );
		}

		[Fact]
		public void QuestWorldNodesFindTaggedObjectsAndChangeTheInventoryMoneyAndMap()
		{
			Level();
			var cook = new GameObject( "Cook" ).AddComponent<Tag>();
			Inspector.Set( cook, "objectTag", "Cook" );
			Inspector.Set( new GameObject( "Cook 2" ).AddComponent<Tag>(), "objectTag", "Cook" );
			// Two objects carry the "Cook" tag: the find action must return the first one, and the
			// count action must report 2.
			EngineHost.Frame();
			var money = Player.Instance.Money;
			var m = Blueprint.Machine<StateMachine>();
			var tag = Blueprint.Var<StringVariable>( m, "value", "Cook" );
			var bread = Blueprint.Var<StringVariable>( m, "value", "Bread" );
			var found = Blueprint.Var<GameObjectVariable>( m );
			var count = Blueprint.Var<IntegerVariable>( m );
			var ten = Blueprint.Var<FloatVariable>( m, "floatValue", 10f );
			var layer = Blueprint.Layer<ActionsLayer>( m, "Main" );
			var node = Blueprint.Node( layer );
			Blueprint.Act<FindObjectWithQuestTag>( node, "tag", tag, "target", found );
			Blueprint.Act<GetObjectsWithQuestTagCount>( node, "tag", tag, "target", count );
			// The actions run in order: add, remove, add leaves one loaf. The money change removes
			// 10, and the location change closes the gate.
			Blueprint.Act<AddItemToInventory>( node, "prefabName", bread );
			Blueprint.Act<RemoveItemFromInventory>( node, "prefabName", bread );
			Blueprint.Act<AddItemToInventory>( node, "prefabName", bread );
			Blueprint.Act<ChangeMoney>( node, "action", ChangeMoney.MoneyActionType.RemoveMoney, "moneyAmount", ten );
			Blueprint.Act<ChangeLocationState>( node, "locationID", MapTests.VillagePath + MapTests.Gate, "state", false );
			var owner = Blueprint.Owner( m );

			EngineHost.Frames( 2 );

			var clone = owner.RuntimeStateMachine;
			// Variables are read from the runtime clone through Blueprint.In, because the actions
			// write to the clone rather than to the blueprint.
			Assert.Same( cook.gameObject, Blueprint.In( clone, found ).GameObject );
			Assert.Equal( 2, Blueprint.In( clone, count ).IntegerValue );
			Assert.Equal( 1, Bread );
			Assert.Equal( money - 10f, Player.Instance.Money );
			// The location change is not in the save store yet; after Save, an entry point created
			// later reads the gate as closed.
			Assert.False( PlayerSaveManager.HasKey( MapTests.VillagePath + MapTests.Gate ) );
			Save();
			var village = MapTests.EntryPoint( Vector3.zero );
			EngineHost.Frames( 2 );
			Assert.False( village.IsOpen );
		}

		[Fact]
		public void HasQuestAndHasItemFollowTheirStates()
		{
			var holder = Level();
			var m = Blueprint.Machine<StateMachine>();
			var bread = Blueprint.Var<StringVariable>( m, "value", "Bread" );
			var two = Blueprint.Var<IntegerVariable>( m, "integerValue", 2 );
			// Each call builds a new condition, so every assert reads the current quest and
			// inventory state.
			System.Func<object, bool> quest = state => Blueprint.Cond<HasQuest>( m, "quest", Quest0, "state", state ).IsSatisfied;
			System.Func<object, bool> has = type => Blueprint.Cond<HasItem>( m, "prefabName", bread, "count", two, "comparingType", type ).IsSatisfied;

			Assert.True( quest( HasQuest.QuestState.Unassigned ) );
			Assert.False( quest( HasQuest.QuestState.Active ) );
			// With no bread, a plain check for 2 fails and "less than 2" holds.
			Assert.False( has( HasItem.ComparingType.Simple ) );
			Assert.True( has( HasItem.ComparingType.Less ) );
			holder.StartQuest( Quest0 );
			GiveBread( 2 );
			Assert.True( quest( HasQuest.QuestState.Active ) );
			Assert.False( quest( HasQuest.QuestState.Unassigned ) );
			Assert.True( quest( HasQuest.QuestState.NotCompleted ) );
			// GiveBread is seen at once without running frames: 2 loaves equal 2, are not greater,
			// and are less than or equal.
			Assert.True( has( HasItem.ComparingType.Equal ) );
			Assert.False( has( HasItem.ComparingType.Greater ) );
			Assert.True( has( HasItem.ComparingType.LessOrEqual ) );
		}
	}
}
