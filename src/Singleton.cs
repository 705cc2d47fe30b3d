/*
 * Gives static access to a scene component of type T: the first Instance read searches the scene
 * and caches the result, which is null if none exists.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	protected static T instance;
	private static bool applicationExit = false;

	public static T Instance {
		get {
			if (instance == null) {
				Object someObject = FindObjectOfType(typeof(T));
				instance = someObject as T;
			}
			return instance;
		}
	}

	void OnDestroy() {
		applicationExit = true;
	}
}
