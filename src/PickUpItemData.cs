// One saved world item: its PickUpData row id, pose in the scene and the item it holds.
using UnityEngine;

public class PickUpItemData
{
	public PickUpItemData(int id, float px, float py, float pz, float rx, float ry, float rz, float rw, BaseItem item)
	{
		Id = id;
		Position = new Vector3(px, py, pz);
		Rotation = new Quaternion(rx, ry, rz, rw);
		Item = item;
	}

	public int Id { get; private set; }

	public Vector3 Position { get; private set; }

	public Quaternion Rotation { get; private set; }

	public BaseItem Item { get; private set; }
}
