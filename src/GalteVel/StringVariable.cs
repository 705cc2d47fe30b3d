// A string value of a state machine; adding strings joins them.
using UnityEngine;

namespace GalteVel
{
	/// <summary>
	/// Equal uses ordinal ==, so it is case-sensitive and two null values count as equal. Add joins
	/// with +, which treats null as empty, so "ab" plus null gives "ab".
	/// </summary>
	[MenuLocation("Variables/String")]
	public class StringVariable : Variable
	{
		[SerializeField]
		private string value;

		public string Value
		{
			get
			{
				return value;
			}
			set
			{
				this.value = value;
			}
		}

		[EqualMethod]
		public void Equal(StringVariable other, BoolVariable result)
		{
			result.BoolValue = value == other.value;
		}

		[AddMethod]
		public void Add(StringVariable second, StringVariable result)
		{
			result.value = value + second.value;
		}

		[AssignValueMethod]
		public void AssignValue(StringVariable from)
		{
			value = from.value;
		}

		/// <summary>
		/// Returns the stored text, which may be null.
		/// </summary>
		public override string ToString()
		{
			return value;
		}
	}
}
