/*
 * ScriptableObject asset, creatable from Unity's Create menu, that holds a list of from/to
 * SpawnPoint pairs the Inspector does not show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu]
public class SpawnPointData : ScriptableObject
{
    [Serializable]
    public class SpawnPointBranch
    {
        public SpawnPoint from;
        public SpawnPoint to;

        /// <summary>
        /// Both ends start with only a name, and the argument strings are stored as each end's
        /// sceneName.
        /// </summary>
        public SpawnPointBranch(string from_scenePath, string to_scenePath)
        {
            from = new SpawnPoint(from_scenePath);
            to = new SpawnPoint(to_scenePath);
        }

        public override string ToString()
        {
            return $"{from.sceneName} <--> {to.sceneName}";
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

            SpawnPointBranch branch = obj as SpawnPointBranch;
            if (branch != null)
            {
                // from.Equals already compares position and rotation within tolerance; the added
                // checks use Equals, which compares components exactly.
                return from.Equals(branch.from) &&
                    to.Equals(branch.to) &&
                    from.playerPosition.Equals(branch.from.playerPosition) &&
                    from.playerRotation.Equals(branch.from.playerRotation);
            }

            return false;
        }

        public override int GetHashCode()
        {
            int hash = 23;
            // Each end's hash is turned into its decimal string and run through LyHash before
            // mixing.
            hash = (hash * 7) + LyHash(from.GetHashCode().ToString());
            hash = (hash * 7) + LyHash(to.GetHashCode().ToString());
            return hash;
        }

        private static int LyHash(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return 0;
            }

            var hash = 0;

            foreach (var c in s)
            {
                // Wraps on overflow; for "5" (char 53) starting from 0, this gives 53 + 1013904223
                // = 1013904276.
                hash = hash * 1664525 + c + 1013904223;
            }

            return hash;
        }
    }

    /// <summary>
    /// Serialized with the asset but not drawn by the default Inspector.
    /// </summary>
    [HideInInspector]
    public List<SpawnPointBranch> spawnPointList = new List<SpawnPointBranch>();
}
