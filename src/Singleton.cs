/*
 * Lazily resolves the one T component. It returns the cached reference first, otherwise searches
 * the scene and caches a single match. If it finds several, it logs an error, destroys them all
 * and creates a new GameObject named after T that carries a fresh T, which it also does when none
 * exist.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T _mInstance;
    protected static Singleton<T> mInstance
    {
        get
        {
            if (!_mInstance)
            {
                var objs = FindObjectsOfType(typeof(T)) as T[];
                if (objs.Length > 0)
                {
                    if (objs.Length == 1)
                    {
                        _mInstance = objs[0];
                        return _mInstance;
                    }
                    else
                    {
                        Debug.LogError("You have more than one " + typeof(T).Name + " in the scene. You only need 1, it's a singleton!");
                        foreach (var item in objs)
                        {
                            Destroy(item.gameObject);
                        }
                    }
                }
                _mInstance = new GameObject(typeof(T).Name, typeof(T)).GetComponent<T>();
            }
            return _mInstance;
        }
        set
        {
            // The value is cast with as, so anything that is not a T stores null and the next get
            // searches again.
            _mInstance = value as T;
        }

    }
}
