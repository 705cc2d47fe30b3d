/*
 * Component that registers its GameObject under a string tag in a static registry shared by all
 * instances, so actions can find the first object with a tag or count such objects. Registration
 * happens in Start, and removal happens in OnDestroy or Delete. A tag's list is dropped once its
 * last object leaves.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuestSystem
{
    public class Tag : MonoBehaviour
    {
        /// <summary>
        /// Keyed by objectTag. Each list is in Start order, so GetObjectByTag returns the earliest
        /// object still registered.
        /// </summary>
        static Dictionary<string, List<Tag>> tags = new Dictionary<string, List<Tag>>();

        [SerializeField]
        private string objectTag;
        public string ObjectTag { get { return objectTag; } }

        void Start()
        {
            List<Tag> taggedObjects = null;

            if (!tags.TryGetValue(objectTag, out taggedObjects))
            {
                taggedObjects = new List<Tag>();
                tags.Add(objectTag, taggedObjects);
            }

            taggedObjects.Add(this);
        }

        void OnDestroy()
        {
            RemoveFromTagsList();
        }

        void RemoveFromTagsList()
        {
            List<Tag> taggedObjects = null;

            if (!tags.TryGetValue(objectTag, out taggedObjects))
            {
                return;
            }
            else
            {
                if(taggedObjects != null)
                {
                    taggedObjects.Remove(this);

                    if (taggedObjects.Count == 0)
                    {
                        tags.Remove(objectTag);
                    }
                }
            }
        }

        public static GameObject GetObjectByTag(string tag)
        {
            List<Tag> taggedObjects = null;

            if (!tags.TryGetValue(tag, out taggedObjects))
            {
                return null;
            }
            else
            {
                if(taggedObjects.Count == 0)
                {
                    return null;
                }

                return taggedObjects[0].gameObject;
            }
        }

        public static int GetObjectsWithTagCount(string tag)
        {
            List<Tag> taggedObjects = null;

            if (!tags.TryGetValue(tag, out taggedObjects))
            {
                return 0;
            }

            return taggedObjects.Count;
        }

        public void Delete()
        {
            // Destroy is deferred to the end of the frame, so the entry is removed right away
            // here; the later OnDestroy call then finds nothing left to remove.
            Destroy(this);
            RemoveFromTagsList();
        }
    }
}
