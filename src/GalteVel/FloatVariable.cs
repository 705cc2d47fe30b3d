// A float value of a state machine.
using System.Globalization;
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Variables/Float")]
	public class FloatVariable : NumericVariable
	{
		[SerializeField]
		private float floatValue;

		public float FloatValue
		{
			get
			{
				return floatValue;
			}
			set
			{
				floatValue = value;
			}
		}

		public override double NumericValue
		{
			get
			{
				return floatValue;
			}
			set
			{
				// Narrowing double to float loses precision. Values beyond float range become
				// infinity.
				floatValue = (float)value;
			}
		}

		public override string ToString()
		{
			// Invariant culture keeps 1.5 as "1.5" whatever the system locale.
			return floatValue.ToString(CultureInfo.InvariantCulture);
		}
	}
}
