// Event raised with the state-machine object that changed.
using System;
using UnityEngine.Events;

namespace GalteVel
{
	[Serializable]
	public class StateMachineObjectEvent : UnityEvent<StateMachineObject>
	{
	}
}
