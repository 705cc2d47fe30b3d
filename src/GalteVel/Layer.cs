// A named layer of the root layers group; events reach the layer that bears their name.
using UnityEngine;

namespace GalteVel
{
	public abstract class Layer : Group
	{
		[SerializeField]
		private string layerName = "Layer";

		public string LayerName
		{
			get
			{
				return layerName;
			}
			set
			{
				layerName = value;
			}
		}
	}
}
