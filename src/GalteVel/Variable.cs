// A named value of a state machine; typed variables carry the attributed methods that comparing, math and assigning nodes find by reflection.
using UnityEngine;

namespace GalteVel
{
	public class Variable : StateMachineObject
	{
		[SerializeField]
		private string variableName = "Variable";

		public string VariableName
		{
			get
			{
				return variableName;
			}
			set
			{
				variableName = value;
			}
		}

		public override string ToString()
		{
			return variableName;
		}
	}
}
