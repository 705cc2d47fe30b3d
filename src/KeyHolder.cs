/*
 * Assigns each registered SaveKey a small integer that is unique within this holder, reusing the
 * lowest free number, and keeps the pairs in a serialized list on the component.
 */
using System.Collections.Generic;
using UnityEngine;

public class KeyHolder : MonoBehaviour
{

    [SerializeField]
    private List<KeyObjectPair> pairs = new List<KeyObjectPair>();

    public int GetKey(SaveKey key)
    {
        // A key that was never registered gets -1.
        var pair = pairs.Find(x => x.KeyObject == key);
        if (pair != null)
            return pair.Key;
        else
            return -1;
    }

    public void Register(SaveKey key)
    {
        var pair = pairs.Find(x => x.KeyObject == key);
        if (pair != null)
            return;

        int possibleId = 0;
        // Lowest free number wins: with 0, 1 and 3 taken, the new key gets 2.
        while(pairs.Find(x => x.Key == possibleId) != null)
        {
            possibleId++;
        }

        pairs.Add(new KeyObjectPair(possibleId, key));
        // Keeps the list ordered by number after each insertion.
        pairs.Sort((x, y) => x.Key - y.Key);
    }

    public void Unregister(SaveKey key)
    {
        // Also drops entries whose pair itself is null.
        pairs.RemoveAll(x => x == null || x.KeyObject == key);
    }

    [System.Serializable]
    public class KeyObjectPair
    {
        public KeyObjectPair(int inKey, SaveKey inKeyObject)
        {
            key = inKey;
            keyObject = inKeyObject;
        }

        [SerializeField]
        private int key;

        [SerializeField]
        private SaveKey keyObject;

        public int Key
        {
            get
            {
                return key;
            }
        }

        public SaveKey KeyObject
        {
            get
            {
                return keyObject;
            }
        }
    }
}
