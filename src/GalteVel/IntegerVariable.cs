// An integer value of a state machine (a computed fraction is cut toward zero).
using System.Globalization;
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Variables/Integer")]
	public class IntegerVariable : NumericVariable
	{
		[SerializeField]
		private int integerValue;

		public int IntegerValue
		{
			get
			{
				return integerValue;
			}
			set
			{
				integerValue = value;
			}
		}

		public override double NumericValue
		{
			get
			{
				return integerValue;
			}
			set
			{
				integerValue = (int)value;
			}
		}

		public override string ToString()
		{
			return integerValue.ToString(CultureInfo.InvariantCulture);
		}
	}
}
