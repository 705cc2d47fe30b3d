/*
 * A serializable destination: a scene plus either a tag naming an EntryPoint or a stored position
 * and rotation. With a non-empty tag, Position and Rotation come from the first EntryPoint whose
 * Tag matches, looked up and cached on first read. They should therefore be read once the target
 * scene's objects exist. Without a tag, the stored values are returned.
 */
using System;
using UnityEngine;

[Serializable]
public class Transfer
{
    [SerializeField]
    SceneReference scene;

    [SerializeField]
    string tag;

    [SerializeField, HideInInspector]
    Vector3 position;

    [SerializeField, HideInInspector]
    Quaternion rotation;

    /// <summary>
    /// Not serialized, so the lookup cache and both flags start empty after deserialization.
    /// </summary>
    [NonSerialized]
    EntryPoint entryPoint;

    [NonSerialized]
    bool positionIsCatched;

    [NonSerialized]
    bool rotationIsCatched;

    public Transfer()
    {
    }

    public Transfer(SceneReference reference, string inTag)
    {
        scene = reference;
        tag = inTag;
    }

    public Transfer(SceneReference reference, Vector3 inPosition, Quaternion inRotation)
    {
        scene = reference;
        position = inPosition;
        rotation = inRotation;
    }

    public SceneReference Scene
    {
        get
        {
            return scene;
        }
    }

    public bool UseTag
    {
        get
        {
            return !string.IsNullOrEmpty(tag);
        }
    }

    public string Tag
    {
        get
        {
            return tag;
        }
    }

    EntryPoint GetEntryPoint()
    {
        var eps = GameObject.FindObjectsOfType<EntryPoint>();
        // Array.Find returns the first match in array order, or null when none matches.
        var result = Array.Find(eps, x => x.Tag == Tag);
        return result;
    }

    EntryPoint EntryPoint
    {
        get
        {
            if (entryPoint == null)
            {
                entryPoint = GetEntryPoint();
            }
            return entryPoint;
        }
    }

    public Vector3 Position
    {
        get
        {
            if (!positionIsCatched && UseTag)
            {
                // Cached once; later reads ignore movement of the entry point.
                position = EntryPoint.transform.position;
                positionIsCatched = true;
            }
            return position;
        }
    }

    public Quaternion Rotation
    {
        get
        {
            if (!rotationIsCatched && UseTag)
            {
                rotation = EntryPoint.transform.rotation;
                rotationIsCatched = true;
            }
            return rotation;
        }
    }
}
