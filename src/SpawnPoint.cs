/*
 * Serializable record of a scene name plus player position and rotation, with value equality and a
 * hash built from those three fields.
 */
using System;
using UnityEngine;

[Serializable]
public class SpawnPoint
{
    public string sceneName;
    public Vector3 playerPosition;
    public Quaternion playerRotation;

    /// <summary>
    /// Only the name is set; position and rotation keep their zeroed defaults.
    /// </summary>
    public SpawnPoint(string name)
    {
        sceneName = name;
    }

    public SpawnPoint(string name, Vector3 position, Quaternion rotation)
    {
        sceneName = name;
        playerPosition = position;
        playerRotation = rotation;
    }

    public override string ToString()
    {
        return $"Scene: {sceneName} Position: {playerPosition.ToString()}, Rotation {playerRotation.ToString()}";
    }

    public override bool Equals(object obj)
    {
        if (object.ReferenceEquals(null, obj))
        {
            return false;
        }

        if (object.ReferenceEquals(this, obj))
        {
            return true;
        }

        SpawnPoint point = obj as SpawnPoint;
        if (point != null)
        {
            // Unity's == for Vector3 and Quaternion compares within a small tolerance rather than
            // exactly, and sceneName must be non-null here.
            return sceneName.Equals(point.sceneName) &&
                playerPosition == point.playerPosition &&
                playerRotation == point.playerRotation;
        }

        return false;
    }

    public override int GetHashCode()
    {
        int hash = 23;
        // Combines to 7889 + 49*name + 7*position + rotation, wrapping on overflow.
        hash = (hash * 7) + sceneName.GetHashCode();
        hash = (hash * 7) + playerPosition.GetHashCode();
        hash = (hash * 7) + playerRotation.GetHashCode();
        return hash;
    }
}
