/*
 * Saves objects to files with the .NET BinaryFormatter and reads them back. Some overloads route
 * Unity's Vector3, Vector2 and Quaternion, or one caller-given type, through serialization
 * surrogates. Each method builds its own formatter and selector, so calls share no state. Each
 * save overload pairs with the load overload that registers the same surrogates. The file-based
 * loads return default(T) when the path has no file, and only the Unity-data pair catch
 * exceptions.
 */
using UnityEngine;
using System;

using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

using System.IO;

public static class DataPrefs 
{
	public static void Save(string path, object data)
	{
		BinaryFormatter bf = new BinaryFormatter();

		// FileMode.Create truncates an existing file, so each save replaces the whole previous
		// content.
		using (FileStream file = new FileStream(path, FileMode.Create))
		{
			bf.Serialize(file, data);
		}
	}

	public static T Load<T>(string path)
	{
		// A missing file yields default(T): null for reference types and zero-filled for value
		// types. A caller therefore sees the same result for "no save" and for a saved default
		// value.
		if (File.Exists(path))
		{
			
			BinaryFormatter bf = new BinaryFormatter();

			using (FileStream file = new FileStream(path, FileMode.Open))
			{
				// The cast throws if the file holds another type; this overload catches neither
				// that nor deserialization errors.
				return (T)bf.Deserialize(file);
			}
		}
		else
		{
			return default(T);
		}
	}

	public static void SaveWithUnityData(string path, object data)
	{
		BinaryFormatter bf = new BinaryFormatter();

		SurrogateSelector selector = new SurrogateSelector();
		// StreamingContextStates.All makes the surrogate apply in whatever context the formatter
		// serializes under.
		selector.AddSurrogate(typeof(Vector3),
					new StreamingContext (StreamingContextStates.All),
					new SurrogateVector3 ());
		selector.AddSurrogate(typeof(Vector2),
					new StreamingContext (StreamingContextStates.All),
					new SurrogateVector2 ());
		selector.AddSurrogate(typeof(Quaternion),
					new StreamingContext (StreamingContextStates.All),
					new SurrogateQuaternion ());
		bf.SurrogateSelector = selector;

		try
		{
			using(FileStream file = new FileStream(path, FileMode.Create))
			{
				bf.Serialize(file, data);
			}
		}
		catch(Exception e)
		{
			// The exception is logged and not rethrown, so the method returns normally after a
			// failed write.
			Debug.LogError("Error: " + e.ToString());
		}
	}

	public static T LoadWithUnityData<T>(string path)
	{

		BinaryFormatter bf = new BinaryFormatter();

		SurrogateSelector selector = new SurrogateSelector();
		selector.AddSurrogate(typeof(Vector3),
					new StreamingContext (StreamingContextStates.All),
					new SurrogateVector3 ());
		selector.AddSurrogate(typeof(Vector2),
					new StreamingContext (StreamingContextStates.All),
					new SurrogateVector2 ());
		selector.AddSurrogate(typeof(Quaternion),
					new StreamingContext (StreamingContextStates.All),
					new SurrogateQuaternion ());
		bf.SurrogateSelector = selector;

		if (File.Exists(path))
		{
			try
			{
				using(FileStream file = new FileStream(path, FileMode.Open))
				{
					return (T)bf.Deserialize(file);
				}
			}
			catch(Exception e)
			{
				// Any exception here, including a cast mismatch, is logged and becomes default(T),
				// the same result as a missing file.
				Debug.LogError("Error: " + e.ToString());
				return default(T);
			}

		}
		else
		{
			return default(T);
		}
	}

	/// <summary>
	/// T is the type the surrogate handles, not the type of data; data may be any graph containing
	/// T values.
	/// </summary>
	public static void Save<T, S>(string path, object data, S surrogate)
		where S : ISerializationSurrogate
	{
		
		BinaryFormatter bf = new BinaryFormatter();

		SurrogateSelector selector = new SurrogateSelector();
		selector.AddSurrogate(typeof(T),
					new StreamingContext (StreamingContextStates.All),
					surrogate);
		bf.SurrogateSelector = selector;

		using(FileStream file = new FileStream(path, FileMode.Create))
		{
			bf.Serialize(file, data);
		}

	}

	/// <summary>
	/// Here T is both the surrogate's target type and the cast of the root object.
	/// </summary>
	public static T Load<T, S>(string path, S surrogate) where S : ISerializationSurrogate
	{
		BinaryFormatter bf = new BinaryFormatter();

		SurrogateSelector selector = new SurrogateSelector();
		selector.AddSurrogate(typeof(T),
					new StreamingContext (StreamingContextStates.All),
					surrogate);
		bf.SurrogateSelector = selector;

		if (File.Exists(path))
		{

			using(FileStream file = new FileStream(path, FileMode.Open))
			{
				return (T)bf.Deserialize(file);
			}

		}
		else
		{
			return default(T);
		}
	}

    /// <summary>
    /// Deserializes from the asset's byte array in memory, with no surrogates registered.
    /// </summary>
    public static T Load<T, A>(A asset) where A: TextAsset
    {
        BinaryFormatter bf = new BinaryFormatter();
        using (MemoryStream file = new MemoryStream(asset.bytes))
        {
            return (T)bf.Deserialize(file);
        }
    }
}
