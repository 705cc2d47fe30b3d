/*
 * On entering, stores the game object found with the configured tag into the target variable,
 * skipping the lookup when the variable or tag is unset.
 */
using UnityEngine;

namespace GalteVel
{
	[MenuLocation("Unity/Objects/Find/Find game object by tag")]
	public class FindGameObjectByTag : Action, IOnEnterHandler
	{
		[SerializeField]
		private string tag;
		[SerializeField]
		private GameObjectVariable target;
		
		public void OnEnter (Transition transition)
		{
			if (target == null)
				return;
			if (string.IsNullOrEmpty(tag))
				return;
			
			target.GameObject = GameObject.FindGameObjectWithTag(tag);
		}
	}
}
