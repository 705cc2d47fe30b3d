// Stand-in for Unity's Resources: loads assets from EngineHost.AssetsPath + "/Resources/" (cached per file).
//
// What a file under Resources/ becomes (the path given to Load leaves out every extension below):
//   <path>.txt .json .bytes .csv .xml .html .htm .yaml .fnt  -> TextAsset (name = file name without extension)
//   <path>.asset.json                                        -> ScriptableObject
//   <path>.prefab.json                                       -> GameObject (an asset tree outside every scene)
//   <path>.wav                                               -> AudioClip (length, channels and frequency from the header)
//
// <path>.prefab.json is one object tree:
//   { "name": "Root", "tag": "Untagged", "layer": 0 (or a layer name), "active": true,
//     "position": [x, y, z], "rotation": [x, y, z] (Euler degrees), "scale": [x, y, z]  (all local),
//     "components": [ { "type": "Full.TypeName", "enabled": true, "fields": { "fieldName": value, ... } } ],
//     "children": [ { ...same shape... } ] }
//   Every key is optional; the root's name defaults to the file name. A component entry may be just its type name
//   string. Types are looked up by full name across the loaded assemblies (the game's are in assembly "Game"), or
//   by a short name if only one type has it. "fields" sets any instance field of that name (public or not), else a
//   settable property. A value is converted to the member's type:
//     numbers, strings, booleans; enums as an int or a name; arrays/lists as JSON arrays;
//     [Serializable] classes/structs as objects by JsonUtility's rules;
//     Vector2/Vector3/Color as [..] or {"x":..}/{"r":..}; Quaternion as {"x","y","z","w"}, [x,y,z,w] or [x,y,z] Euler;
//     LayerMask as an int, a layer name, a list of names or {"m_Bits": n}; AnimationCurve as
//     {"keys": [{"time": t, "value": v, "inTangent": a, "outTangent": b}, ...]};
//     an Object in the same prefab as {"ref": "child/grandchild"} (GameObject path from the root, "" or "." = root),
//     optionally with "#ComponentType" ({"ref": "Muzzle#UnityEngine.AudioSource"}); a field of a component type
//     given a bare path gets that type's component on the object;
//     an asset as {"asset": "path"} (a Resources path; a leading "Resources/" is dropped) or just "path";
//     a ScriptableObject made in place as {"$type": "Full.TypeName", "$id": "someId", ...its fields}, which
//     {"ref": "someId"} anywhere in the same file points to.
//
// <path>.asset.json is the ScriptableObject's fields by JsonUtility's rules plus the Object values above ("asset",
// inline "$type"/"$id" objects, "ref" to an "$id"); an optional "$type" names the concrete type (else the type asked
// for), an optional "$id" lets inner objects refer to the asset itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        enum Kind { None, Text, Asset, Prefab, Audio }

        static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        // full file path -> loaded asset (a destroyed asset is loaded again)
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        // full file path -> the ScriptableObjects made in place inside it (sub-assets, which LoadAll returns too)
        static readonly Dictionary<string, List<Object>> subAssets = new Dictionary<string, List<Object>>();

        static string Root
        {
            get { return Path.Combine(EngineHost.AssetsPath ?? "", "Resources"); }
        }

        static Kind KindOf(string file, out string stem)
        {
            string name = Path.GetFileName(file);
            if (name.EndsWith(".prefab.json", StringComparison.OrdinalIgnoreCase))
            {
                stem = name.Substring(0, name.Length - ".prefab.json".Length);
                return Kind.Prefab;
            }
            if (name.EndsWith(".asset.json", StringComparison.OrdinalIgnoreCase))
            {
                stem = name.Substring(0, name.Length - ".asset.json".Length);
                return Kind.Asset;
            }
            string ext = Path.GetExtension(name);
            if (string.Equals(ext, ".wav", StringComparison.OrdinalIgnoreCase))
            {
                stem = Path.GetFileNameWithoutExtension(name);
                return Kind.Audio;
            }
            foreach (string t in textExtensions)
            {
                if (string.Equals(ext, t, StringComparison.OrdinalIgnoreCase))
                {
                    stem = Path.GetFileNameWithoutExtension(name);
                    return Kind.Text;
                }
            }
            stem = null;
            return Kind.None;
        }

        // ---------- public API ----------

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            if (systemTypeInstance == null) systemTypeInstance = typeof(Object);
            path = path.Replace('\\', '/').Trim('/');
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            string wanted = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            var files = new List<string>(Directory.GetFiles(dir));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                string stem;
                Kind kind = KindOf(file, out stem);
                if (kind == Kind.None || !string.Equals(stem, wanted, StringComparison.OrdinalIgnoreCase)) continue;
                Object asset = LoadFile(file, kind, stem, systemTypeInstance);
                asset = SerializedData.Fit(asset, systemTypeInstance);
                if (asset != null) return asset;
            }
            return null;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            var result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        // Every asset of the folder and its subfolders that fits the type (or the single asset if path names a file).
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == null) systemTypeInstance = typeof(Object);
            path = (path ?? "").Replace('\\', '/').Trim('/');
            string dir = path.Length == 0 ? Root : Path.Combine(Root, path);
            var result = new List<Object>();
            if (!Directory.Exists(dir))
            {
                Object single = Load(path, systemTypeInstance);
                if (single != null) result.Add(single);
                return result.ToArray();
            }
            var files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                string stem;
                Kind kind = KindOf(file, out stem);
                if (kind == Kind.None) continue;
                Object asset = SerializedData.Fit(LoadFile(file, kind, stem, systemTypeInstance), systemTypeInstance);
                if (asset != null) result.Add(asset);
                List<Object> subs;
                if (subAssets.TryGetValue(file, out subs))
                    foreach (Object sub in subs)
                        if (sub != null && systemTypeInstance.IsInstanceOfType(sub) && !result.Contains(sub)) result.Add(sub);
            }
            return result.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return AsyncOperation.Completed();
        }

        // ---------- loading one file ----------

        static Object LoadFile(string file, Kind kind, string stem, Type wanted)
        {
            Object cached;
            if (cache.TryGetValue(file, out cached) && cached != null) return cached;
            Object asset = null;
            try
            {
                switch (kind)
                {
                    case Kind.Text:
                        if (!wanted.IsAssignableFrom(typeof(TextAsset))) return null;
                        asset = new TextAsset(stem, File.ReadAllBytes(file));
                        break;
                    case Kind.Prefab:
                        if (!wanted.IsAssignableFrom(typeof(GameObject)) && !typeof(Component).IsAssignableFrom(wanted)) return null;
                        asset = LoadPrefab(file, stem);
                        break;
                    case Kind.Asset:
                        asset = LoadScriptableObject(file, stem, wanted);
                        break;
                    case Kind.Audio:
                        if (!wanted.IsAssignableFrom(typeof(AudioClip))) return null;
                        asset = LoadWav(file, stem);
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Resources: cannot load " + file + ": " + e.Message);
                return null;
            }
            if (asset != null) cache[file] = asset;
            return asset;
        }

        // A RIFF/WAVE file: channels, sample rate and bits from the "fmt " chunk, the sample count from the "data" chunk.
        static AudioClip LoadWav(string file, string stem)
        {
            byte[] b = File.ReadAllBytes(file);
            int channels = 1, frequency = 44100, bits = 16, samples = 0;
            for (int i = 12; i + 8 <= b.Length; i += 8 + BitConverter.ToInt32(b, i + 4) + (BitConverter.ToInt32(b, i + 4) & 1))
            {
                string id = System.Text.Encoding.ASCII.GetString(b, i, 4);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(b, i + 10);
                    frequency = BitConverter.ToInt32(b, i + 12);
                    bits = BitConverter.ToInt16(b, i + 22);
                }
                else if (id == "data")
                    samples = BitConverter.ToInt32(b, i + 4) / Math.Max(1, channels * bits / 8);
            }
            return AudioClip.Create(stem, samples, channels, frequency, false);
        }

        static Object LoadScriptableObject(string file, string stem, Type wanted)
        {
            using (JsonDocument doc = SerializedData.Parse(File.ReadAllText(file)))
            {
                JsonElement root = doc.RootElement;
                JsonElement p;
                Type type;
                if (root.TryGetProperty("$type", out p))
                {
                    type = SerializedData.FindType(p.GetString());
                    if (type == null)
                    {
                        Debug.LogError("Resources: " + file + ": unknown type " + p.GetString());
                        return null;
                    }
                }
                else
                {
                    // no "$type": the asset is of the type asked for
                    if (!typeof(ScriptableObject).IsAssignableFrom(wanted) || wanted.IsAbstract) return null;
                    type = wanted;
                }
                if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
                {
                    Debug.LogError("Resources: " + file + ": " + type.FullName + " is not a concrete ScriptableObject");
                    return null;
                }
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = stem;
                var ctx = new AssetContext { File = file };
                if (root.TryGetProperty("$id", out p)) ctx.Ids[p.GetString()] = so;
                SerializedData.CollectIds(root, ctx);
                SerializedData.ReadFields(so, root, ctx, 0);
                SerializedData.FillNulls(so, 0);
                var receiver = so as ISerializationCallbackReceiver;
                if (receiver != null) receiver.OnAfterDeserialize();
                subAssets[file] = ctx.Created;
                return so;
            }
        }

        class PendingComponent
        {
            public Component Component;
            public JsonElement Entry;
        }

        static GameObject LoadPrefab(string file, string stem)
        {
            using (JsonDocument doc = SerializedData.Parse(File.ReadAllText(file)))
            {
                var ctx = new AssetContext { File = file };
                var pending = new List<PendingComponent>();
                var inactive = new List<GameObject>();
                GameObject root = BuildObject(doc.RootElement, null, stem, ctx, pending, inactive);
                ctx.PrefabRoot = root;
                SerializedData.CollectIds(doc.RootElement, ctx);
                foreach (PendingComponent pc in pending)
                {
                    JsonElement p;
                    if (pc.Entry.ValueKind != JsonValueKind.Object) continue;
                    if (pc.Entry.TryGetProperty("fields", out p) && p.ValueKind == JsonValueKind.Object)
                        foreach (JsonProperty field in p.EnumerateObject())
                            SerializedData.ReadMember(pc.Component, field.Name, field.Value, ctx);
                    if (pc.Entry.TryGetProperty("enabled", out p) && p.ValueKind == JsonValueKind.False)
                    {
                        var enabled = pc.Component.GetType().GetProperty("enabled");
                        if (enabled != null && enabled.CanWrite) enabled.SetValue(pc.Component, false);
                    }
                }
                foreach (GameObject go in inactive) go.SetActive(false);
                subAssets[file] = ctx.Created;
                return root;
            }
        }

        static GameObject BuildObject(JsonElement node, Transform parent, string defaultName, AssetContext ctx,
            List<PendingComponent> pending, List<GameObject> inactive)
        {
            JsonElement p;
            string name = node.TryGetProperty("name", out p) ? p.GetString() : defaultName;
            GameObject go = GameObject.CreateAsset(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (node.TryGetProperty("components", out p))
            {
                foreach (JsonElement entry in p.EnumerateArray())
                {
                    string typeName = entry.ValueKind == JsonValueKind.String ? entry.GetString()
                        : entry.TryGetProperty("type", out var tn) ? tn.GetString() : null;
                    Type type = SerializedData.FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("Resources: " + ctx.File + ": unknown component type " + typeName);
                        continue;
                    }
                    // the Transform, or a component that another one's [RequireComponent] already added, is reused
                    Component c = go.GetComponent(type);
                    if (c == null || pending.Exists(x => x.Component == c)) c = go.AddComponent(type);
                    pending.Add(new PendingComponent { Component = c, Entry = entry });
                }
            }
            if (node.TryGetProperty("tag", out p)) go.tag = p.GetString();
            if (node.TryGetProperty("layer", out p))
                go.layer = p.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(p.GetString()) : p.GetInt32();
            Transform tr = go.transform;
            if (node.TryGetProperty("position", out p))
                tr.localPosition = (Vector3)SerializedData.ReadValue(p, typeof(Vector3), null, ctx, 1);
            if (node.TryGetProperty("rotation", out p))
                tr.localRotation = (Quaternion)SerializedData.ReadValue(p, typeof(Quaternion), null, ctx, 1);
            if (node.TryGetProperty("scale", out p))
                tr.localScale = (Vector3)SerializedData.ReadValue(p, typeof(Vector3), null, ctx, 1);
            if (node.TryGetProperty("active", out p) && p.ValueKind == JsonValueKind.False) inactive.Add(go);
            if (node.TryGetProperty("children", out p))
            {
                foreach (JsonElement child in p.EnumerateArray())
                    BuildObject(child, tr, "GameObject", ctx, pending, inactive);
            }
            return go;
        }
    }
}
