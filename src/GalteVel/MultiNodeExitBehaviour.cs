// A node's exit behaviour with several exits, read by index.
namespace GalteVel
{
	public class MultiNodeExitBehaviour : NodeExitBehaviour
	{
		public int NodeExitsCount
		{
			get
			{
				return objects.Count;
			}
		}

		public MultiTransitionsNodeExit GetNodeExit(int index)
		{
			if (index < 0 || index >= objects.Count)
			{
				return null;
			}
			return objects[index] as MultiTransitionsNodeExit;
		}
	}
}
