// Serialization surrogate that lets BinaryFormatter write and read a UnityEngine.Quaternion.
using System.Runtime.Serialization;
using UnityEngine;

public class SurrogateQuaternion : ISerializationSurrogate
{
	/// <summary>
	/// Writes the four components under the names x, y, z and w; SetObjectData reads the same
	/// names, so renaming one breaks stored quaternions.
	/// </summary>
	public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
	{
		Quaternion quaternion = (Quaternion)obj;
		info.AddValue("x", quaternion.x);
		info.AddValue("y", quaternion.y);
		info.AddValue("z", quaternion.z);
		info.AddValue("w", quaternion.w);
	}

	public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
	{
		// Ignores obj and returns a new Quaternion built from the stored floats, without
		// normalizing it.
		return new Quaternion(info.GetSingle("x"), info.GetSingle("y"), info.GetSingle("z"), info.GetSingle("w"));
	}
}
