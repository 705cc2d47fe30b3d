/*
 * Asset-based ID registry: every lookup reloads the IDInfo, IDMapper and IDKeyPair assets from
 * Resources/Mapping, so results reflect whatever assets exist there at call time. New pairs are
 * numbered one past IDInfo.MaxKey, which is then raised to that number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(menuName = "Mapping/Key mapping")]
public class IDMapper : ScriptableObject
{
    private static IDInfo IDInfo
    {
        get
        {
            // Takes the first IDInfo found in Resources/Mapping, so the folder must contain at
            // least one.
            return Resources.LoadAll<IDInfo>("Mapping")[0];
        }
    }

    [SerializeField]
    private SceneReference scene;

    public SceneReference SceneReference
    {
        get
        {
            return scene;
        }
    }

    public static IDMapper[] CurrentSceneMappers
    {
        get
        {
            var mappers = Resources.LoadAll<IDMapper>("Mapping");
            // A mapper with an empty scene reference matches every scene.
            return System.Array.FindAll<IDMapper>(mappers, x => x.scene.ScenePath == SceneManager.GetActiveScene().path || x.scene.IsEmpty);
        }
    }

    public static List<IDKeyPair> AllPairs
    {
        get
        {
            return new List<IDKeyPair>(Resources.LoadAll<IDKeyPair>("Mapping"));
        }
    }

    public static bool IsUniqueKey(string key)
    {
        return AllPairs.Find(x => x.Key == key) == null;
    }

    public static bool IsUniqueID(int id)
    {
        return AllPairs.Find(x => x.Id == id) == null;
    } 

    public static void GetUniqueKeyIdPair(out string key, out int id)
    {
        // With MaxKey 41 this yields id 42 and key "Key 42"; MaxKey is not changed here, so two
        // calls in a row give the same pair.
        id = IDInfo.MaxKey + 1;
        key = "Key " + id;
    } 

    public IDKeyPair GenerateNewPair()
    {
        IDKeyPair value = ScriptableObject.CreateInstance<IDKeyPair>();
        string key = null;
        int id = 0;
        GetUniqueKeyIdPair(out key, out id);
        if(id >= IDInfo.MaxKey)
        {
            IDInfo.MaxKey = id;
        }
        value.Key = key;
        value.Id = id;
        return value;
    }
}
