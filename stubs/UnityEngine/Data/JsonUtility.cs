// Stand-in for Unity's JsonUtility: public and [SerializeField] fields of [Serializable] types, no properties or dictionaries.
using System;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return SerializedData.ToJson(obj, prettyPrint);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException("type");
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = SerializedData.CreateDefault(type);
            using (JsonDocument doc = SerializedData.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                SerializedData.ReadFields(target, doc.RootElement, null, 0);
            }
            SerializedData.FillNulls(target, 0);
            var receiver = target as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnAfterDeserialize();
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            using (JsonDocument doc = SerializedData.Parse(json))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                SerializedData.ReadFields(objectToOverwrite, doc.RootElement, null, 0);
            }
            var receiver = objectToOverwrite as ISerializationCallbackReceiver;
            if (receiver != null) receiver.OnAfterDeserialize();
        }
    }
}
