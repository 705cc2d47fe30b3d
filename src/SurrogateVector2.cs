// Serialization surrogate that lets BinaryFormatter write and read a UnityEngine.Vector2.
using System.Runtime.Serialization;
using UnityEngine;

public class SurrogateVector2 : ISerializationSurrogate
{
	/// <summary>
	/// Stores x and y under those names; SetObjectData reads them back by name, so the two must
	/// change together.
	/// </summary>
	public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
	{
		Vector2 vector = (Vector2)obj;
		info.AddValue("x", vector.x);
		info.AddValue("y", vector.y);
	}

	public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
	{
		// The returned new Vector2 is what the formatter uses; obj is ignored.
		return new Vector2(info.GetSingle("x"), info.GetSingle("y"));
	}
}
