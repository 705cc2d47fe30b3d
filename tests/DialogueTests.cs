/*
 * End-to-end tests of NPC dialogue inside a booted game. Each test starts a new game, spawns a
 * trader, opens the talk with NPC.OnUse and advances the engine with EngineHost.Frames. It then
 * reads the main dialogue window's "Content" and "Variants" children as text and clicks replies
 * through their EventTrigger. Node actions are built on an in-memory DialogueStateMachine with
 * Node and Var, and run by calling OnEnter directly. Logged captures console output so logged
 * errors can be asserted. Persistence is checked by saving through ApplicationManager and reading
 * the keys back from PlayerSaveManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GalraVio;
using GalteVel;
using Localization;
using TheSunGalteVel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tests.Inspector;

namespace Tests
{
	/// <summary>
	/// The facts share singletons such as Player, the dialogue window manager and
	/// LocalizationManager, so each one starts its own game. Game.cs disables test parallelization
	/// for the assembly so these globals never overlap.
	/// </summary>
	public class DialogueTests
	{
		// A trader standing in the level, with the serialized fields the scene would give it.
		internal static NPC Trader( string dialogue = "Dialogues/Trader", float money = 500f, Action<GameObject> more = null )
		{
			// The object stays inactive while its fields are set, so NPC's Awake and OnEnable only
			// run after id, money and dialogue are in place.
			var go = new GameObject( "Trader" );
			go.SetActive( false );
			var npc = go.AddComponent<NPC>();
			var id = ScriptableObject.CreateInstance<IDKeyPair>();
			id.Key = "NPC";
			id.Id = 800;
			Set( npc, "id", id );
			Set( npc, "NPCId", "trader" );
			Set( npc, "money", money );
			// A null path leaves the NPC with no dialogue instead of calling Resources.Load.
			Set( npc, "dialogue", dialogue == null ? null : Resources.Load<DialogueStateMachine>( dialogue ) );
			// Fills the localized name the way a serialized asset would, which is why every line
			// the trader says starts with "Trader: ".
			JsonUtility.FromJsonOverwrite( "{\"m_name\":{\"strings\":[{\"value\":\"Trader\",\"language\":10}]}}", npc );
			// The callback gets the still-inactive object, so components it adds (the
			// InteractionSaver in the history test) are configured before they wake.
			if ( more != null )
				more( go );
			go.SetActive( true );
			// Five frames let Start and the first updates run before the trader is used.
			EngineHost.Frames( 5 );
			return npc;
		}

		internal static MainDialogueWindow Window()
		{
			// Asserts follow whichever window instance the manager currently holds, which also
			// works after a level reload.
			return DialogueWindowsManager.Instance.GetDialogueWindow<MainDialogueWindow>();
		}

		internal static string[] Lines( string panel )
		{
			var t = Window().transform.Find( panel );
			// Children are read in sibling order, so arrays compare in display order. An empty
			// panel gives an empty array. A missing panel makes Find return null and this call
			// throw.
			return Enumerable.Range( 0, t.childCount ).Select( i => t.GetChild( i ).GetComponent<Text>().text ).ToArray();
		}

		// A tap on a shown reply, as the event system delivers it to the reply's EventTrigger.
		internal static void Choose( string reply )
		{
			var t = Window().transform.Find( "Variants" );
			// Every child whose text matches is clicked. A reply that isn't shown clicks nothing,
			// so the test fails at the following asserts rather than here.
			for ( int i = 0; i < t.childCount; i++ )
				if ( t.GetChild( i ).GetComponent<Text>().text == reply )
					t.GetChild( i ).GetComponent<EventTrigger>().OnPointerClick( new PointerEventData( EventSystem.current ) );
			// Two frames let the dialogue machine move to its next node after the click.
			EngineHost.Frames( 2 );
		}

		// Action nodes made in a node's actions, entered as a layer enters the node.
		static T Node<T>( NodeActionsBehaviour actions, params object[] fields ) where T : StateMachineObject
		{
			// The sub-object is registered under the actions, so a later OnEnter runs it. The
			// arguments are name/value pairs, and an odd count makes fields[i + 1] throw.
			var node = (T)actions.CreateSubObject( typeof( T ) );
			for ( int i = 0; i < fields.Length; i += 2 )
				Set( node, (string)fields[i], fields[i + 1] );
			return node;
		}

		static T Var<T>( StateMachine machine, string field, object value ) where T : Variable
		{
			// Variable types store their value under different field names ("value", "boolValue",
			// "floatValue"), so the caller passes the field name.
			var v = machine.CreateStateMachineObject<T>();
			Set( v, field, value );
			return v;
		}

		internal static string Logged( System.Action run )
		{
			var log = new StringWriter();
			var console = Console.Out;
			Console.SetOut( log );
			// The finally restores the real console even when run throws; the text captured so far
			// is lost in that case.
			try {
				run();
			} finally {
				Console.SetOut( console );
			}
			return log.ToString();
		}

		/// <summary>
		/// Covers one whole talk: open, reply, close, then a second use that shows the follow-up
		/// dialogue.
		/// </summary>
		[Fact]
		public void TalkShowsTheLinesARepliesClickLeadsOnAndTheFinishGivesTheHudBack()
		{
			Game.NewGame();
			var npc = Trader();
			int started = 0, finished = 0;
			npc.OnStartInteraction.AddListener( () => started++ );
			npc.OnStopInteraction.AddListener( () => finished++ );

			npc.OnUse( Player.Instance );
			EngineHost.Frames( 2 );

			Assert.True( Window().IsVisible );
			// While talking, the HUD is hidden and input is frozen.
			Assert.False( UIManager.Instance.IsVisible );
			Assert.True( EventManager.Instance.IsInputFreezed );
			Assert.Equal( 1, started );
			Assert.Equal( new[] { "Trader: Hello, stalker. Looking to trade?" }, Lines( "Content" ) );
			Assert.Equal( new[] { "Any news?", "Bye." }, Lines( "Variants" ) );

			Choose( "Any news?" );
			// Content accumulates: the chosen reply's text is appended, followed by the trader's
			// answer.
			Assert.Equal( new[] { "Trader: Hello, stalker. Looking to trade?", "Any news?",
				"Trader: The camp pays well for bread. Come back later, I may have more for you." }, Lines( "Content" ) );
			Assert.Equal( new[] { "Bye." }, Lines( "Variants" ) );

			Choose( "Bye." );
			Assert.False( Window().IsVisible );
			Assert.Empty( Lines( "Content" ) );
			Assert.True( UIManager.Instance.IsVisible );
			Assert.False( EventManager.Instance.IsInputFreezed );
			Assert.Equal( 1, finished );
			// After the finish, the runtime machine is released and the NPC's dialogue has moved
			// on to "Dialogue 1". The player's DialogueInfoHolder counts one finished "Dialogue 0"
			// with "trader".
			Assert.Null( npc.RuntimeStateMachine );
			Assert.Equal( "Dialogue 1", npc.Dialogue.DialogueID );
			Assert.Equal( 1, Player.Instance.GetComponent<DialogueInfoHolder>().Info.GetDialoguesCount( "trader", "Dialogue 0" ) );

			npc.OnUse( Player.Instance );
			EngineHost.Frames( 2 );
			Assert.Equal( new[] { "Trader: Back again? For a regular I sell at cost." }, Lines( "Content" ) );
		}

		/// <summary>
		/// Checks that boot creates exactly one main window, then exercises each window and
		/// statement action against it.
		/// </summary>
		[Fact]
		public void TheManagerMadeTheWindowOnceAndWindowActionsShowAndHideIt()
		{
			Game.NewGame();
			Assert.Single( UnityEngine.Object.FindObjectsOfType<MainDialogueWindow>() );
			var window = Window();
			Assert.False( window.IsVisible );
			int shown = 0, hidden = 0;
			window.OnShow.AddListener( () => shown++ );
			window.OnHide.AddListener( () => hidden++ );

			var machine = ScriptableObject.CreateInstance<DialogueStateMachine>();
			var actions = machine.CreateStateMachineObject<NodeActionsBehaviour>();
			// With no window-type variable on the machine, ShowWindowAction logs an error and
			// leaves the window hidden.
			Assert.Contains( "[Error] No window type to show", Logged( () => { Node<ShowWindowAction>( actions ); actions.OnEnter( null ); } ) );
			Assert.False( window.IsVisible );

			// The type variable is only added to the machine, never set on an action, yet the show
			// and hide actions that follow find the window through it.
			var type = machine.CreateStateMachineObject<DialogueWindowTypeReferenceVariable>();
			Set( type.Reference, "typeName", typeof( MainDialogueWindow ).FullName );
			actions = machine.CreateStateMachineObject<NodeActionsBehaviour>();
			Node<ShowWindowAction>( actions );
			actions.OnEnter( null );
			Assert.True( window.IsVisible );
			actions = machine.CreateStateMachineObject<NodeActionsBehaviour>();
			Node<HideWindowAction>( actions );
			actions.OnEnter( null );
			Assert.False( window.IsVisible );
			Assert.Equal( new[] { 1, 1 }, new[] { shown, hidden } );

			var change = machine.CreateStateMachineObject<NodeActionsBehaviour>();
			var state = Node<ChangeWindowVisibilityState>( change, "setVisible", Var<BoolVariable>( machine, "boolValue", true ) );
			change.OnEnter( null );
			Assert.True( window.IsVisible );
			// Clearing setVisible to null hides the window rather than leaving it unchanged.
			Set( state, "setVisible", null );
			change.OnEnter( null );
			Assert.False( window.IsVisible );

			// ShowStatement writes into the machine's SelectedWindow.
			machine.SelectedWindow = window;
			var guide = machine.CreateStateMachineObject<DialogueTextStatement>();
			guide.SetLocalization( "Guide", SystemLanguage.English );
			var map = machine.CreateStateMachineObject<ImageAndTextDialogueStatement>();
			map.SetLocalization( "The camp is here.", SystemLanguage.English );
			var say = machine.CreateStateMachineObject<NodeActionsBehaviour>();
			// The author's text prefixes the statement ("Guide: The camp is here.") and the null
			// entry adds no line. The author-less node that follows prints its statement text
			// alone, giving two lines in all.
			Node<ShowStatement>( say, "author", guide, "statements", new List<DialogueStatement> { map, null } );
			Node<ShowStatement>( say, "author", null, "statements", new List<DialogueStatement> { guide } );
			say.OnEnter( null );
			Assert.Equal( new[] { "Guide: The camp is here.", "Guide" }, Lines( "Content" ) );
			// The image-and-text statement puts an Image under its line.
			Assert.NotNull( window.transform.Find( "Content" ).GetChild( 0 ).GetComponentInChildren<Image>() );

			// Pointing the type at MessageWindow with the descriptor cleared makes the visibility
			// action report that no such window exists.
			Set( type.Reference, "typeName", typeof( MessageWindow ).FullName );
			Set( type.Reference, "descriptor", null );
			Assert.Contains( "[Error] No window of type MessageWindow are presented in the scene", Logged( () => change.OnEnter( null ) ) );
		}

		/// <summary>
		/// First checks a real talk in Russian, then checks per-group language lists on a fresh
		/// machine.
		/// </summary>
		[Fact]
		public void LinesFollowTheCurrentLanguageThenTheDefaultAndGroupsKeepTheirStatementsLanguages()
		{
			Game.NewGame();
			var npc = Trader();
			LocalizationManager.CurrentLanguage = SystemLanguage.Russian;
			// The finally puts English back so the static language can't leak into other tests,
			// even if an assert fails.
			try {
				npc.OnUse( Player.Instance );
				EngineHost.Frames( 2 );
				Assert.Equal( new[] { "Trader: Привет, сталкер. Торговать будем?" }, Lines( "Content" ) );
				Assert.Equal( new[] { "Что нового?", "Пока." }, Lines( "Variants" ) );
				LocalizationManager.CurrentLanguage = SystemLanguage.German;
				Choose( "Пока." );
			} finally {
				LocalizationManager.CurrentLanguage = SystemLanguage.English;
			}

			var machine = ScriptableObject.CreateInstance<DialogueStateMachine>();
			// Initialize is non-public and is invoked by reflection; it assigns the DialogueID
			// asserted next.
			typeof( DialogueStateMachine ).GetMethod( "Initialize", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( machine, null );
			Assert.Equal( "Dialogue 2", machine.DialogueID );
			var group = machine.CreateStateMachineObject<DialogueStatementsGroup>();
			var line = (DialogueTextStatement)group.CreateSubObject( typeof( DialogueTextStatement ) );
			line.SetLocalization( "Hi", SystemLanguage.English );
			group.AddLanguage( SystemLanguage.Russian );
			line.SetLocalization( "Привет", SystemLanguage.Russian );
			LocalizationManager.CurrentLanguage = SystemLanguage.Russian;
			try {
				// With Russian current, the Russian text is used. After Russian is removed it
				// falls back to English, and once English is removed too, no text is left.
				Assert.Equal( "Привет", line.Localized );
				group.RemoveLanguage( SystemLanguage.Russian );
				Assert.Equal( "Hi", line.Localized );
				group.RemoveLanguage( SystemLanguage.English );
				Assert.Null( line.Localized );
			} finally {
				LocalizationManager.CurrentLanguage = SystemLanguage.English;
			}
		}

		/// <summary>
		/// Compares talk counts, talk time stamps and use counts before any talk, after one talk,
		/// and two game hours later after a second.
		/// </summary>
		[Fact]
		public void HistoryConditionsCompareTalkCountsTimesAndInteractions()
		{
			Game.NewGame();
			// The InteractionSaver under "trader talks" counts uses of the trader and is read back
			// by CheckInteraction.
			var npc = Trader( more: go => Set( go.AddComponent<InteractionSaver>(), "id", "trader talks" ) );
			var regular = Resources.Load<DialogueStateMachine>( "Dialogues/TraderRegular" );
			Func<CheckDialogueState.Type, int, DialogueStateMachine, string, bool> count = ( type, n, dialogue, who ) => {
				var c = ScriptableObject.CreateInstance<CheckDialogueState>();
				Set( c, "npc", who );
				Set( c, "compareType", type );
				Set( c, "count", n );
				Set( c, "dialogue", dialogue );
				return c.IsSatisfied;
			};
			Func<CheckDialogueTimeStamp.CompareType, CheckDialogueTimeStamp.DialogueCompareType, float, bool> time = ( type, which, hours ) => {
				var c = ScriptableObject.CreateInstance<CheckDialogueTimeStamp>();
				Set( c, "npc", "trader" );
				Set( c, "dialogue", regular );
				Set( c, "compareType", type );
				Set( c, "dialogueCompareType", which );
				Set( c, "hours", hours );
				return c.IsSatisfied;
			};
			Func<CheckInteraction.CompareType, int, bool> talks = ( type, n ) => {
				var c = ScriptableObject.CreateInstance<CheckInteraction>();
				Set( c, "interactionKey", "trader talks" );
				Set( c, "compareType", type );
				Set( c, "count", n );
				return c.IsSatisfied;
			};
			// Before any talk, "Never" holds and zero interactions are recorded.
			Assert.True( time( CheckDialogueTimeStamp.CompareType.Never, 0, 0f ) );
			Assert.True( talks( CheckInteraction.CompareType.Equal, 0 ) );

			npc.Dialogue = regular;
			npc.OnUse( Player.Instance );
			EngineHost.Frames( 2 );
			Choose( "Bye." );
			// One talk with the regular dialogue counts 1. An unknown NPC counts under 1, and the
			// trader's other dialogue still counts 0.
			Assert.True( count( CheckDialogueState.Type.Equal, 1, regular, "trader" ) );
			Assert.True( count( CheckDialogueState.Type.Less, 1, null, "stranger" ) );
			Assert.True( count( CheckDialogueState.Type.Equal, 0, Resources.Load<DialogueStateMachine>( "Dialogues/Trader" ), "trader" ) );
			Assert.True( time( CheckDialogueTimeStamp.CompareType.Never, 0, 0f ) == false );
			Assert.True( talks( CheckInteraction.CompareType.Greater, 0 ) );

			// Two hours are added in seconds, so the first talk's time stamp lies 2 hours back.
			TimeCounter.Instance.AddTimeAmount( 2 * TimeCounter.SecondsInHour );
			npc.OnUse( Player.Instance );
			EngineHost.Frames( 2 );
			Choose( "Bye." );
			Assert.True( count( CheckDialogueState.Type.More, 1, regular, "trader" ) );
			// These cases expect an empty npc to give 2 with the regular dialogue, and a null
			// dialogue to give 1 for the trader.
			Assert.True( count( CheckDialogueState.Type.Equal, 2, regular, "" ) );
			Assert.True( count( CheckDialogueState.Type.Equal, 1, null, "trader" ) );
			// First talk 2 h ago: more than 1 h is true and less than 1 h is false. Last talk is
			// just now: less than 1 h is true.
			Assert.True( time( CheckDialogueTimeStamp.CompareType.Greater, CheckDialogueTimeStamp.DialogueCompareType.First, 1f ) );
			Assert.True( time( CheckDialogueTimeStamp.CompareType.Less, CheckDialogueTimeStamp.DialogueCompareType.Last, 1f ) );
			Assert.False( time( CheckDialogueTimeStamp.CompareType.Less, CheckDialogueTimeStamp.DialogueCompareType.First, 1f ) );
			Assert.True( talks( CheckInteraction.CompareType.Equal, 2 ) );
		}

		[Fact]
		public void TalkHistoryIsSavedAsDialogueInfoAndReadBackAfterARestart()
		{
			Game.NewGame();
			var npc = Trader();
			npc.OnUse( Player.Instance );
			EngineHost.Frames( 2 );
			Choose( "Bye." );
			// The save writes the DialogueInfo as JSON under "Dialogue info". Ten frames let it
			// finish.
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 10 );
			var saved = JsonUtility.FromJson<DialogueInfoHolder.DialogueInfo>( PlayerSaveManager.LoadSave<string>( "Dialogue info" ) );
			Assert.Equal( 1, saved.GetDialoguesCount( "trader", "Dialogue 0" ) );

			EventManager.Instance.RestartGame();
			EngineHost.Frames( 60 );
			var info = Player.Instance.GetComponent<DialogueInfoHolder>().Info;
			Assert.Equal( 1, info.GetDialoguesCount( "trader", "Dialogue 0" ) );
			Assert.NotEmpty( info.GetDialoguesInfoForNPC( "trader" ).GetInfo( "Dialogue 0", false ).DialogueTimeStamps );
			// The reloaded level's manager takes over the window kept across the load, and the next talk shows in it.
			Assert.Single( UnityEngine.Object.FindObjectsOfType<MainDialogueWindow>() );
			// A freshly built trader starts from its asset, so it greets with the first line again
			// even though history says "Dialogue 0" was already done.
			Trader().OnUse( Player.Instance );
			EngineHost.Frames( 2 );
			Assert.True( Window().IsVisible );
			Assert.Equal( new[] { "Trader: Hello, stalker. Looking to trade?" }, Lines( "Content" ) );
		}

		/// <summary>
		/// Runs StartDialogue, then changes aimed at a character that isn't in the scene, which
		/// only reach storage on the next save.
		/// </summary>
		[Fact]
		public void NodesStartATalkAndChangesForAbsentCharactersWaitForTheNextSave()
		{
			Game.NewGame();
			var npc = Trader();
			var machine = ScriptableObject.CreateInstance<DialogueStateMachine>();
			var actions = machine.CreateStateMachineObject<NodeActionsBehaviour>();
			var start = Node<StartDialogue>( actions, "npcID", Var<StringVariable>( machine, "value", "nobody" ) );
			// An unknown NPC id logs an error and opens nothing.
			Assert.Contains( "[Error] No NPC with id found nobody", Logged( () => actions.OnEnter( null ) ) );
			Assert.False( Window().IsVisible );
			Set( start, "npcID", Var<StringVariable>( machine, "value", "trader" ) );
			actions.OnEnter( null );
			EngineHost.Frames( 2 );
			Assert.True( Window().IsVisible );
			Assert.NotNull( npc.RuntimeStateMachine );
			Choose( "Bye." );

			var later = machine.CreateStateMachineObject<NodeActionsBehaviour>();
			var smith = Var<StringVariable>( machine, "value", "smith" );
			// "smith" has no NPC in the scene, so his markup and dialogue changes are held back,
			// while the trader's markup applies immediately.
			Node<SetMarkup>( later, "charactedId", smith, "markup", Var<FloatVariable>( machine, "floatValue", 1.5f ) );
			Node<ChangeDialogue>( later, "charactedId", smith, "dialogue", Resources.Load<DialogueStateMachine>( "Dialogues/TraderRegular" ) );
			Node<ChangeLocationState>( later, "locationID", "camp", "state", true );
			var parent = new GameObject( "Stash" );
			new GameObject( "Crate" ).transform.SetParent( parent.transform );
			Node<SetChildsActiveState>( later, "isActive", Var<BoolVariable>( machine, "boolValue", false ),
				"parent", Var<GameObjectVariable>( machine, "value", parent ) );
			Node<SetMarkup>( later, "charactedId", Var<StringVariable>( machine, "value", "trader" ), "markup", Var<FloatVariable>( machine, "floatValue", 0.9f ) );
			later.OnEnter( null );

			Assert.False( parent.transform.GetChild( 0 ).gameObject.activeSelf );
			Assert.Equal( 0.9f, npc.Markup );
			// Nothing is written for smith until the save below.
			Assert.False( PlayerSaveManager.HasKey( "smith markup" ) );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 10 );
			Assert.Equal( 1.5f, PlayerSaveManager.LoadSave<float>( "smith markup" ) );
			Assert.Equal( "Dialogue 1", DialogueSaveData.Deserialize( PlayerSaveManager.LoadSave<string>( "smith" ) ).DialogueID );
			Assert.True( PlayerSaveManager.LoadSave<bool>( GlobalMapLocation.Key + "camp" ) );
		}

		/// <summary>
		/// Without charactedId, SetMarkup and ChangeDialogue target the NPC that owns the running
		/// talk.
		/// </summary>
		[Fact]
		public void ChangesOfATalkWhoseNpcIsAwayAreSavedUnderThatNpcsId()
		{
			Game.NewGame();
			var npc = Trader();
			npc.OnUse( Player.Instance );
			EngineHost.Frames( 2 );
			var talk = npc.RuntimeStateMachine;
			var actions = talk.CreateStateMachineObject<NodeActionsBehaviour>();
			Node<SetMarkup>( actions, "markup", Var<FloatVariable>( talk, "floatValue", 1.5f ) );
			Node<ChangeDialogue>( actions, "dialogue", Resources.Load<DialogueStateMachine>( "Dialogues/TraderRegular" ) );
			// The trader is deactivated so it is away when the actions run, and the changes must
			// go to its saved keys.
			npc.gameObject.SetActive( false );

			actions.OnEnter( null );
			ApplicationManager.Instance.SaveGame();
			EngineHost.Frames( 10 );

			Assert.Equal( 1.5f, PlayerSaveManager.LoadSave<float>( "trader markup" ) );
			Assert.Equal( "Dialogue 1", DialogueSaveData.Deserialize( PlayerSaveManager.LoadSave<string>( "trader" ) ).DialogueID );
		}
	}
}
