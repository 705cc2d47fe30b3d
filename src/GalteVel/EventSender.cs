/*
 * Component whose SendEvent broadcasts its configured event name through
 * StateMachine.InvokeEventGlobal with no data.
 */
using UnityEngine;

namespace GalteVel
{
	public class EventSender : MonoBehaviour {
		[SerializeField]
		private string eventName;
		
		public void SendEvent()
		{
			StateMachine.InvokeEventGlobal (eventName, null);
		}
	}
}
