/*
 * Stores a serialized scene asset path and derives the bare scene name from it.
 */
using UnityEngine;

[System.Serializable]
public class SceneReference 
{
		[SerializeField]
		private string scenePath;

		public SceneReference(){}

		public SceneReference(string path)
		{
				scenePath = path;
		}

		public bool IsEmpty
		{
				get
				{
						return string.IsNullOrEmpty(scenePath);
				}
		}

		public string ScenePath
		{
				get
				{
						return scenePath;
				}
		}

		public string SceneName
		{
				get
				{
						// For "Assets/Scenes/Forest.unity", start is after the last '/' and end is
						// the last '.', giving "Forest"; a path without a '.' gives a negative
						// length and Substring throws.
						int start = scenePath.LastIndexOf('/') + 1;
						int end = scenePath.LastIndexOf('.');
						int length = end - start;
						return scenePath.Substring(start, length);
				}
		}
}
