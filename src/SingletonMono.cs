/*
 * Caches one scene component of type T behind two getters. Instance only searches the scene and
 * can return null, while instance creates a new GameObject hosting T when the search finds
 * nothing; that object is not kept across scene loads.
 */
using UnityEngine;

public class SingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T singleton;

    public static bool IsInstanceValid()
    {
        return singleton != null;
    }

    /// <summary>
    /// Unity calls Reset in the editor when the component is added, so the host object takes T's
    /// name.
    /// </summary>
    private void Reset()
    {
        gameObject.name = typeof(T).Name;
    }

    public static T Instance
    {
        get
        {
            if (singleton == null)
            {
                singleton = (T)FindObjectOfType(typeof(T));
                if (singleton == null)
                {
                    return null;
                }
            }

            return singleton;
        }
    }

    public static T instance
    {
        get
        {
            if (singleton == null)
            {
                singleton = (T)FindObjectOfType(typeof(T));
                if (singleton == null)
                {
                    GameObject obj = new GameObject();
                    obj.name = "[@" + typeof(T).Name + "]";
                    singleton = obj.AddComponent<T>();
                }
            }

            return singleton;
        }
    }
}
