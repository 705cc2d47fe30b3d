/*
 * Builds state machines in code the way the editor does and checks how an owner runs its runtime
 * clone: actions run in node order, transitions follow their conditions, event layers run on named
 * events, and the blueprint's own objects stay untouched. Blueprint creates each machine object
 * through the machine, one of its groups or a node, and sets private fields by name through
 * Inspector. That way the clone sees the serialized state an edited asset would have. Each test
 * starts the game, builds the machine, attaches an owner and lets frames pass before reading the
 * clone through Blueprint.In.
 */
using System.Collections.Generic;
using System.Reflection;
using GalteVel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Inspector;

namespace Tests
{
	// A machine made as the editor makes one: objects created by the machine and its groups, fields set as the inspector sets them.
	static class Blueprint
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>
		/// Calls StateMachine's non-public, parameterless Initialize through reflection right after
		/// creation, before any other helper touches the machine.
		/// </summary>
		public static T Machine<T>() where T : StateMachine
		{
			var machine = ScriptableObject.CreateInstance<T>();
			typeof( StateMachine ).GetMethod( "Initialize", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( machine, null );
			return machine;
		}

		/// <summary>
		/// Creates the variable in the machine's variables group. With a field name, that one value
		/// is written by Inspector.Set; without one, the variable keeps its default, which is how
		/// sum and count start at 0 in the tests below.
		/// </summary>
		public static T Var<T>( StateMachine machine, string field = null, object value = null ) where T : Variable
		{
			var variable = (T)machine.VariablesGroup.CreateSubObject( typeof( T ) );
			if ( field != null )
				Set( variable, field, value );
			return variable;
		}

		public static T Layer<T>( StateMachine machine, string name ) where T : Layer
		{
			var layer = (T)machine.LayersGroup.CreateSubObject( typeof( T ) );
			layer.LayerName = name;
			return layer;
		}

		public static ActionNode Node( NodeLayer layer )
		{
			return layer.CreateNode<ActionNode>();
		}

		// An action of the node, with its fields as name/value pairs.
		public static T Act<T>( ActionNode node, params object[] fields ) where T : StateMachineObject
		{
			// The action is created inside the node's actions behaviour, so several Act calls on
			// one node add several actions. The math test relies on them running in the order
			// added.
			return With( (T)node.NodeActionsBehaviour.CreateSubObject( typeof( T ) ), fields );
		}

		/// <summary>
		/// Conditions are created on the machine itself rather than under a transition; Go only
		/// adds them to a transition's list.
		/// </summary>
		public static T Cond<T>( StateMachine machine, params object[] fields ) where T : Condition
		{
			return With( machine.CreateStateMachineObject<T>(), fields );
		}

		/// <summary>
		/// Each call creates a new multi-transition exit under the from node's exit behaviour,
		/// holding a single transition that targets the to node's enter point. With no conditions
		/// the list stays empty, which the tests below find satisfied at once.
		/// </summary>
		public static ConditionalTransition Go( ActionNode from, ActionNode to, params Condition[] conditions )
		{
			var exit = (MultiTransitionsNodeExit)from.NodeExitBehaviour.CreateSubObject( typeof( MultiTransitionsNodeExit ) );
			var transition = (ConditionalTransition)exit.CreateSubObject( typeof( ConditionalTransition ) );
			Set( transition, "target", to.NodeEnterBehaviour.Enter );
			( (List<Condition>)Get( transition, "conditions" ) ).AddRange( conditions );
			return transition;
		}

		/// <summary>
		/// Reads fields as name/value pairs, with names at even indexes and values at odd ones; an
		/// odd count throws IndexOutOfRangeException on the missing value.
		/// </summary>
		static T With<T>( T obj, object[] fields )
		{
			for ( int i = 0; i < fields.Length; i += 2 )
				Set( obj, (string)fields[i], fields[i + 1] );
			return obj;
		}

		// The runtime copy of a blueprint object in a clone.
		public static T In<T>( StateMachine clone, T original ) where T : StateMachineObject
		{
			// Matches by ID, the one link kept between a blueprint object and its copy in the
			// clone.
			return (T)clone.GetObjectByID( original.ID );
		}

		/// <summary>
		/// Only the private blueprint field is set; the tests read the owner's RuntimeStateMachine
		/// only after frames have run.
		/// </summary>
		public static StateMachineOwner Owner( StateMachine blueprint, string name = "Owner" )
		{
			var owner = new GameObject( name ).AddComponent<StateMachineOwner>();
			Set( owner, "stateMachineBlueprint", blueprint );
			return owner;
		}
	}

	public class StateMachineTests
	{
		/// <summary>
		/// 2 + 3 gives sum 5 in the clone, so Equal against five holds and the layer moves from
		/// start to lit, whose actions turn off the lamp found by tag and its Bulb child. The
		/// blueprint keeps sum at 0 and no current node, so the run touched only the clone.
		/// </summary>
		[Fact]
		public void OwnerRunsItsCloneFromTheDefaultNodeThroughSatisfiedTransitions()
		{
			Game.Start();
			// Respawn is one of Unity's built-in tags, so the lamp can be found by tag without any
			// project tag setup.
			var lamp = new GameObject( "Lamp" ) { tag = "Respawn" };
			new GameObject( "Bulb" ).transform.SetParent( lamp.transform, false );
			var m = Blueprint.Machine<StateMachine>();
			var a = Blueprint.Var<IntegerVariable>( m, "integerValue", 2 );
			var b = Blueprint.Var<IntegerVariable>( m, "integerValue", 3 );
			var sum = Blueprint.Var<IntegerVariable>( m );
			var five = Blueprint.Var<IntegerVariable>( m, "integerValue", 5 );
			// off is left at false, so both actions that read it deactivate their targets.
			var off = Blueprint.Var<BoolVariable>( m );
			var target = Blueprint.Var<GameObjectVariable>( m );
			var layer = Blueprint.Layer<ActionsLayer>( m, "Main" );
			// No DefaultNode is set on this layer; sum reaching 5 shows that start, the first node
			// created, ran its actions.
			var start = Blueprint.Node( layer );
			var lit = Blueprint.Node( layer );
			Blueprint.Act<AddAction>( start, "first", a, "second", b, "result", sum );
			Blueprint.Act<FindGameObjectByTag>( start, "tag", "Respawn", "target", target );
			Blueprint.Go( start, lit, Blueprint.Cond<Equal>( m, "variableA", sum, "variableB", five ) );
			Blueprint.Act<SetChildsActiveState>( lit, "isActive", off, "parent", target );
			Blueprint.Act<SetActive>( lit, "target", target, "state", off );
			var owner = Blueprint.Owner( m );

			EngineHost.Frames( 3 );

			var clone = owner.RuntimeStateMachine;
			Assert.Equal( lit.ID, ( (ActionsLayer)Blueprint.In( clone, layer ) ).CurrentNode.ID );
			Assert.Equal( 5, Blueprint.In( clone, sum ).IntegerValue );
			Assert.Equal( 0, sum.IntegerValue );
			Assert.Null( layer.CurrentNode );
			Assert.False( lamp.activeSelf );
			Assert.False( lamp.transform.GetChild( 0 ).gameObject.activeSelf );
		}

		// A node whose class holds a serialized field named like one of its base class.
		class LogAgain : LogAction
		{
			/// <summary>
			/// Sits beside LogAction's own serialized field of the same name, so the object carries
			/// two fields called valueToPrint.
			/// </summary>
			[SerializeField]
			private Variable valueToPrint = null;
		}

		/// <summary>
		/// Passing means the owner built a runtime clone whose layer reached the node despite the
		/// two fields named valueToPrint.
		/// </summary>
		[Fact]
		public void AnOwnerClonesANodeWhoseClassAndBaseHoldFieldsNamedAlike()
		{
			Game.Start();
			var m = Blueprint.Machine<StateMachine>();
			var layer = Blueprint.Layer<ActionsLayer>( m, "Main" );
			var node = Blueprint.Node( layer );
			Blueprint.Act<LogAgain>( node, "valueToPrint", Blueprint.Var<StringVariable>( m, "value", "again" ) );
			var owner = Blueprint.Owner( m );

			EngineHost.Frames( 2 );

			Assert.Equal( node.ID, ( (ActionsLayer)Blueprint.In( owner.RuntimeStateMachine, layer ) ).CurrentNode.ID );
		}

		/// <summary>
		/// first sets count to 10 and second adds ten, giving 20. Ending at 20 rather than 10 shows
		/// the chain stopped on second and did not run first again. The Closed layer shares the
		/// machine, but other stays 0, because only the layer named like the sent event runs.
		/// </summary>
		[Fact]
		public void EventSenderRunsTheChainOfTheEventLayerNamedLikeItsEventOnce()
		{
			Game.Start();
			var m = Blueprint.Machine<StateMachine>();
			var ten = Blueprint.Var<IntegerVariable>( m, "integerValue", 10 );
			var count = Blueprint.Var<IntegerVariable>( m );
			var other = Blueprint.Var<IntegerVariable>( m );
			var opened = Blueprint.Layer<EventLayer>( m, "Opened" );
			var first = Blueprint.Node( opened );
			var second = Blueprint.Node( opened );
			opened.DefaultNode = first;
			Blueprint.Act<AssignValue>( first, "from", ten, "to", count );
			Blueprint.Act<AddAction>( second, "first", count, "second", ten, "result", count );
			Blueprint.Go( first, second );
			Blueprint.Go( second, first );
			var closed = Blueprint.Layer<EventLayer>( m, "Closed" );
			closed.DefaultNode = Blueprint.Node( closed );
			Blueprint.Act<AssignValue>( closed.DefaultNode, "from", ten, "to", other );
			var owner = Blueprint.Owner( m );
			var button = new GameObject( "Open" ).AddComponent<Button>();
			var sender = button.gameObject.AddComponent<EventSender>();
			// The event name is matched against layer names, so "Opened" selects the Opened layer
			// and not Closed.
			Inspector.Set( sender, "eventName", "Opened" );
			button.onClick.AddListener( sender.SendEvent );
			// Two frames let the owner build its clone before the click. The asserts follow the
			// click with no further frames, so the event runs within the Invoke call.
			EngineHost.Frames( 2 );

			button.onClick.Invoke();

			var clone = owner.RuntimeStateMachine;
			Assert.Equal( 20, Blueprint.In( clone, count ).IntegerValue );
			Assert.Equal( 0, Blueprint.In( clone, other ).IntegerValue );
			Assert.Equal( 0, count.IntegerValue );
		}

		/// <summary>
		/// Actions run in the order added: 7 / 2 gives 3 in an integer, and 7 × 0.5 gives 3.5 and
		/// 0.5 − 7 gives −6.5 in floats. The later AssignValue then copies 3.5 into an integer as
		/// 3. Adding the strings joins them to "Hello, camp". Adding a bool to itself and assigning
		/// that bool into the string leave flag true and text unchanged, so the log prints the
		/// joined text.
		/// </summary>
		[Fact]
		public void MathActionsComputeAcrossNumericTypesJoinStringsAndLog()
		{
			Game.Start();
			var m = Blueprint.Machine<StateMachine>();
			var seven = Blueprint.Var<IntegerVariable>( m, "integerValue", 7 );
			var two = Blueprint.Var<IntegerVariable>( m, "integerValue", 2 );
			var half = Blueprint.Var<FloatVariable>( m, "floatValue", 0.5f );
			var quotient = Blueprint.Var<IntegerVariable>( m );
			var product = Blueprint.Var<FloatVariable>( m );
			var difference = Blueprint.Var<FloatVariable>( m );
			var truncated = Blueprint.Var<IntegerVariable>( m );
			var hello = Blueprint.Var<StringVariable>( m, "value", "Hello, " );
			var world = Blueprint.Var<StringVariable>( m, "value", "camp" );
			var text = Blueprint.Var<StringVariable>( m );
			var flag = Blueprint.Var<BoolVariable>( m, "boolValue", true );
			var layer = Blueprint.Layer<EventLayer>( m, "Go" );
			var node = layer.DefaultNode = Blueprint.Node( layer );
			Blueprint.Act<DivideAction>( node, "first", seven, "second", two, "result", quotient );
			Blueprint.Act<MultiplyAction>( node, "first", seven, "second", half, "result", product );
			Blueprint.Act<SubstractAction>( node, "first", half, "second", seven, "result", difference );
			Blueprint.Act<AssignValue>( node, "from", product, "to", truncated );
			Blueprint.Act<AddAction>( node, "first", hello, "second", world, "result", text );
			Blueprint.Act<AddAction>( node, "first", flag, "second", flag, "result", flag );
			Blueprint.Act<AssignValue>( node, "from", flag, "to", text );
			Blueprint.Act<LogAction>( node, "valueToPrint", text );
			var owner = Blueprint.Owner( m );
			EngineHost.Frames( 2 );
			// Console output is redirected to a StringWriter around the event so LogAction's line
			// can be checked, and finally restores it even if the event throws.
			var console = System.Console.Out;
			var log = new System.IO.StringWriter();
			System.Console.SetOut( log );

			try {
				// Sends the Go event globally with no target; the owner's clone runs its layer
				// named Go.
				StateMachine.InvokeEventGlobal( "Go", null );
			} finally {
				System.Console.SetOut( console );
			}

			var clone = owner.RuntimeStateMachine;
			Assert.Equal( 3, Blueprint.In( clone, quotient ).IntegerValue );
			Assert.Equal( 3.5f, Blueprint.In( clone, product ).FloatValue );
			Assert.Equal( -6.5f, Blueprint.In( clone, difference ).FloatValue );
			Assert.Equal( 3, Blueprint.In( clone, truncated ).IntegerValue );
			Assert.Equal( "Hello, camp", Blueprint.In( clone, text ).Value );
			Assert.True( Blueprint.In( clone, flag ).BoolValue );
			Assert.Contains( "[Log] Hello, camp", log.ToString() );
		}

		/// <summary>
		/// holds adds every new condition to the same transition, so the list keeps growing, and by
		/// the last check it carries false ones such as NotEqual of 3f and 3.
		/// GetSatisfiedTransition then returns null. Before any condition was added the empty list
		/// counted as satisfied, which is how the transition was fetched.
		/// </summary>
		[Fact]
		public void ComparingConditionsFollowTheValuesAndFailOnTypesThatDoNotCompare()
		{
			Game.Start();
			var m = Blueprint.Machine<StateMachine>();
			var three = Blueprint.Var<IntegerVariable>( m, "integerValue", 3 );
			var threeF = Blueprint.Var<FloatVariable>( m, "floatValue", 3f );
			var four = Blueprint.Var<FloatVariable>( m, "floatValue", 4f );
			var yes = Blueprint.Var<BoolVariable>( m, "boolValue", true );
			var a = Blueprint.Var<StringVariable>( m, "value", "a" );
			var b = Blueprint.Var<StringVariable>( m, "value", "b" );
			var layer = Blueprint.Layer<ActionsLayer>( m, "Main" );
			var node = Blueprint.Node( layer );
			Blueprint.Go( node, Blueprint.Node( layer ) );
			var transition = (ConditionalTransition)node.NodeExitBehaviour.GetSatisfiedTransition();
			System.Func<System.Type, Variable, Variable, bool> holds = ( type, x, y ) => {
				var condition = (Condition)m.CreateStateMachineObject( type );
				Inspector.Set( condition, "variableA", x );
				Inspector.Set( condition, "variableB", y );
				( (List<Condition>)Inspector.Get( transition, "conditions" ) ).Add( condition );
				return condition.IsSatisfied;
			};

			// Integer 3 and float 3 compare equal across numeric types.
			Assert.True( holds( typeof( Equal ), three, threeF ) );
			Assert.False( holds( typeof( NotEqual ), threeF, three ) );
			Assert.True( holds( typeof( GreaterOrEqual ), three, threeF ) );
			Assert.True( holds( typeof( LessOrEqual ), three, four ) );
			Assert.False( holds( typeof( Greater ), three, four ) );
			Assert.True( holds( typeof( Less ), three, four ) );
			Assert.False( holds( typeof( LessOrEqual ), four, three ) );
			Assert.True( holds( typeof( NotEqual ), a, b ) );
			// A bool does not compare with a float, so Equal fails instead of matching.
			Assert.False( holds( typeof( Equal ), yes, four ) );
			// Two null variables count as equal.
			Assert.True( holds( typeof( Equal ), null, null ) );
			Assert.Null( node.NodeExitBehaviour.GetSatisfiedTransition() );
		}

		/// <summary>
		/// With a one-second exit time, 20 frames leave the layer on wait and 40 frames in total
		/// move it to done, so the time runs out between the 20th and the 40th frame.
		/// </summary>
		[Fact]
		public void ExitTimeHoldsTheNodeUntilItsTimeHasPassed()
		{
			Game.Start();
			var m = Blueprint.Machine<StateMachine>();
			var second = Blueprint.Var<FloatVariable>( m, "floatValue", 1f );
			var layer = Blueprint.Layer<ActionsLayer>( m, "Main" );
			var wait = Blueprint.Node( layer );
			var done = Blueprint.Node( layer );
			Blueprint.Go( wait, done, Blueprint.Cond<ExitTime>( m, "exitTime", second ) );
			var owner = Blueprint.Owner( m );

			EngineHost.Frames( 20 );
			var clone = (ActionsLayer)Blueprint.In( owner.RuntimeStateMachine, layer );
			Assert.Equal( wait.ID, clone.CurrentNode.ID );

			EngineHost.Frames( 20 );
			Assert.Equal( done.ID, clone.CurrentNode.ID );
		}
	}
}
