/*
 * Gives lazy access to a single T. The first read of Instance finds an existing T in the scene,
 * and if there is none it creates a GameObject named after the type and carrying T.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;
	public static T Instance
	{
		get
		{
			if (SceneSingleton<T>.instance == null)
			{
				T found = GameObject.FindObjectOfType<T>();
				if (found == null)
				{
					SceneSingleton<T>.instance = new GameObject(typeof(T).ToString(), typeof(T)).GetComponent<T>();
				}
				else
					SceneSingleton<T>.instance = found;
			}

			return SceneSingleton<T>.instance;
		}
		private set
		{
			// The setter keeps value only when nothing is cached and value carries T; otherwise
			// value is destroyed at once.
			if (SceneSingleton<T>.instance == null && value.GetComponent<T>() != null)
			{
				SceneSingleton<T>.instance = value;
			}
			else
			{
				DestroyImmediate(value);
			}
		}
	}
}
