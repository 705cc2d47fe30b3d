// A bool value of a state machine; also the result of comparisons.
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Variables/Bool")]
	public class BoolVariable : Variable
	{
		[SerializeField]
		private bool boolValue;

		public bool BoolValue
		{
			get
			{
				return boolValue;
			}
			set
			{
				boolValue = value;
			}
		}

		/// <summary>
		/// Writes its answer into result instead of returning it, so the comparison can feed
		/// another variable of the machine.
		/// </summary>
		[EqualMethod]
		public void Equal(BoolVariable other, BoolVariable result)
		{
			result.BoolValue = boolValue == other.boolValue;
		}

		[AssignValueMethod]
		public void AssignValue(BoolVariable from)
		{
			// Copies the value only; later changes to from do not follow.
			boolValue = from.boolValue;
		}

		public override string ToString()
		{
			return boolValue.ToString();
		}
	}
}
