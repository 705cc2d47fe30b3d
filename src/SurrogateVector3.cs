// Serialization surrogate that lets BinaryFormatter write and read a UnityEngine.Vector3.
using System.Runtime.Serialization;
using UnityEngine;

public class SurrogateVector3 : ISerializationSurrogate
{
	/// <summary>
	/// Writes x, y and z as floats under fixed names that stored data also holds, so they can't be
	/// renamed alone.
	/// </summary>
	public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
	{
		Vector3 vector = (Vector3)obj;
		info.AddValue("x", vector.x);
		info.AddValue("y", vector.y);
		info.AddValue("z", vector.z);
	}

	public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
	{
		// GetSingle throws on a missing name; PlayerSaveManager.Deserialize catches that and
		// returns the default value.
		return new Vector3(info.GetSingle("x"), info.GetSingle("y"), info.GetSingle("z"));
	}
}
