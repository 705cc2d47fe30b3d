/*
 * On entering, sets the target game object active or inactive from the bool variable, logging an
 * error when the target, its object or the state is missing.
 */
using UnityEngine;
namespace GalteVel
{
	[MenuLocation("Unity/Objects/State/SetActive")]
	public class SetActive : Action, IOnEnterHandler
	{
		[SerializeField]
		[Reference]
		private GameObjectVariable target;
		[SerializeField]
		private BoolVariable state;
		
		public void OnEnter (Transition transition)
		{
			if (target == null || target.GameObject == null || state == null)
			{
				Debug.LogError("Not set state or game object to acrivate/deactivate");
				return;
			}
			
			target.GameObject.SetActive(state.BoolValue);
		}
	}

}
