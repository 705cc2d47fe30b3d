// A scene object found or set while the machine runs (not saved with the machine).
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Variables/Game object")]
	public class GameObjectVariable : Variable
	{
		private GameObject value;

		public GameObject GameObject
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
		public void Equal(GameObjectVariable other, BoolVariable result)
		{
			result.BoolValue = value == other.value;
		}

		[AssignValueMethod]
		public void AssignValue(GameObjectVariable from)
		{
			value = from.value;
		}

		public override string ToString()
		{
			return value != null ? value.name : "null";
		}
	}
}
