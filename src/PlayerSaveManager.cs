// Keeps the game's saves: the game's values, read from a slot's file (slot = ApplicationManager.SaveName) when the game first asks or on Reload, changed in memory by AddSave and written by WriteSave to the current slot's file, one file per slot in the game's save folder (ItemDatabase.saveFolder), and slot-independent settings written at once to their own file. Each value is stored field by field with BinaryFormatter (Unity vectors through surrogates) as its own block, so a stored value is a snapshot.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class PlayerSaveManager
{
	private const string saveFolder = ItemDatabase.saveFolder;
	private const string saveExtension = ".sav";
	private const string settingsFileName = "settings.sav";

	/// <summary>
	/// What the last read slot file held, changed by AddSave. A change of the slot index alone reads
	/// nothing (ItemDatabase steps the index through every slot while the first level boots).
	/// </summary>
	private static Dictionary<string, byte[]> data = new Dictionary<string, byte[]>();

	private static string loadedPath;

	private static Dictionary<string, byte[]> settings;
	private static string settingsPath;

	private static readonly BinaryFormatter formatter;

	static PlayerSaveManager()
	{
		AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);

		SurrogateSelector selector = new SurrogateSelector();
		StreamingContext context = new StreamingContext(StreamingContextStates.All);
		selector.AddSurrogate(typeof(Vector3), context, new SurrogateVector3());
		selector.AddSurrogate(typeof(Vector2), context, new SurrogateVector2());
		selector.AddSurrogate(typeof(Quaternion), context, new SurrogateQuaternion());
		formatter = new BinaryFormatter();
		formatter.SurrogateSelector = selector;
	}

	#region Slot data

	public static void AddSave<T>(string key, T value)
	{
		EnsureSlot();
		byte[] bytes = Serialize(value);
		if (bytes == null)
			return;
		data[key] = bytes;
	}

	public static bool HasKey(string key)
	{
		EnsureSlot();
		return data.ContainsKey(key);
	}

	public static T LoadSave<T>(string key)
	{
		EnsureSlot();
		byte[] bytes;
		if (!data.TryGetValue(key, out bytes))
			return default(T);
		return Deserialize<T>(bytes, key);
	}

	public static void WriteSave()
	{
		EnsureSlot();
		WriteFile(GetSavePath(ApplicationManager.SaveName), data);
	}

	/// <summary>
	/// Drops the values in memory and reads the current slot's file.
	/// </summary>
	public static void Reload()
	{
		loadedPath = null;
		EnsureSlot();
	}

	public static bool HasSave(string slot)
	{
		return File.Exists(GetSavePath(slot));
	}

	public static DateTime GetSaveDateTime(string slot)
	{
		return File.GetLastWriteTime(GetSavePath(slot));
	}

	public static void ClearAutosave()
	{
		string path = GetSavePath(SaveInfo.DefaultName);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	/// <summary>
	/// Forgets the values in memory; the slot files stay as they are.
	/// </summary>
	public static void ClearData()
	{
		EnsureSlot();
		data.Clear();
	}

	#endregion

	#region Settings

	public static void UpdateSettings<T>(string key, T value)
	{
		EnsureSettings();
		byte[] bytes = Serialize(value);
		if (bytes == null)
			return;
		settings[key] = bytes;
		WriteFile(settingsPath, settings);
	}

	public static T GetSettings<T>(string key)
	{
		EnsureSettings();
		byte[] bytes;
		if (!settings.TryGetValue(key, out bytes))
			return default(T);
		return Deserialize<T>(bytes, key);
	}

	public static bool HasSettings(string key)
	{
		EnsureSettings();
		return settings.ContainsKey(key);
	}

	#endregion

	#region Files and serialization

	private static string SaveFolder
	{
		get { return Application.persistentDataPath + Path.AltDirectorySeparatorChar + saveFolder; }
	}

	private static string GetSavePath(string slot)
	{
		return SaveFolder + Path.AltDirectorySeparatorChar + slot + saveExtension;
	}

	/// <summary>
	/// On first use (and for a new data folder) reads the current slot's file.
	/// </summary>
	private static void EnsureSlot()
	{
		string path = Application.persistentDataPath;
		if (path != loadedPath)
		{
			loadedPath = path;
			data = ReadFile(GetSavePath(ApplicationManager.SaveName));
		}
	}

	private static void EnsureSettings()
	{
		string path = Application.persistentDataPath + Path.AltDirectorySeparatorChar + settingsFileName;
		if (settings == null || path != settingsPath)
		{
			settingsPath = path;
			settings = ReadFile(path);
		}
	}

	private static Dictionary<string, byte[]> ReadFile(string path)
	{
		Dictionary<string, byte[]> result = new Dictionary<string, byte[]>();
		if (!File.Exists(path))
			return result;
		try
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
			{
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string key = reader.ReadString();
					int length = reader.ReadInt32();
					result[key] = reader.ReadBytes(length);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Can't read save file " + path + ": " + e);
			result.Clear();
		}
		return result;
	}

	private static void WriteFile(string path, Dictionary<string, byte[]> values)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
		{
			writer.Write(values.Count);
			foreach (KeyValuePair<string, byte[]> pair in values)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value.Length);
				writer.Write(pair.Value);
			}
		}
	}

	private static byte[] Serialize(object value)
	{
		if (value == null)
			return new byte[0];
		try
		{
			using (MemoryStream stream = new MemoryStream())
			{
				formatter.Serialize(stream, value);
				return stream.ToArray();
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Can't save a value of type " + value.GetType() + ": " + e);
			return null;
		}
	}

	private static T Deserialize<T>(byte[] bytes, string key)
	{
		if (bytes.Length == 0)
			return default(T);
		try
		{
			object value;
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				value = formatter.Deserialize(stream);
			}
			if (value is T)
				return (T)value;
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
				return (T)Convert.ChangeType(value, typeof(T));
			Debug.LogError("Saved value \"" + key + "\" is a " + value.GetType() + ", not a " + typeof(T));
		}
		catch (Exception e)
		{
			Debug.LogError("Can't load saved value \"" + key + "\": " + e);
		}
		return default(T);
	}

	#endregion
}
