/*
 * Gives a MonoBehaviour subclass T one lazily found or created instance that survives scene loads.
 * Instance first searches the loaded scenes for a T. If none is found, it creates a new GameObject
 * with a T component, names it and marks it DontDestroyOnLoad. The result is cached in static
 * fields, and C# keeps a separate copy of those fields for each closed type T.
 */
using UnityEngine;

public class CrossSceneSingelton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static object _lock = new object();
    private static bool applicationIsQuitting = false;
    private static T _instance;

    public static T Instance
    {
        get
        {                
            if (applicationIsQuitting)
                return null;

            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                    // When several T objects exist, the first one found is cached and returned,
                    // and nothing is created.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                        return _instance;

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T).ToString();
                        DontDestroyOnLoad(singleton);
                    }
                }

                return _instance;
            }
        }
    }

    public void OnDestroy()
    {
        // Destroying any instance sets the flag, and from then on Instance returns null for the
        // rest of the run.
        applicationIsQuitting = true;
    }
}
