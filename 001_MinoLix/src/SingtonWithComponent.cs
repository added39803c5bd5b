using UnityEngine;

/// <summary>
/// Singleton of a MonoBehaviour: the instance is the first live component of type T in the scene
/// (the start object the player creates, for SystemManager), or, when there is none, a new
/// GameObject named after T carrying a new T. Subclasses may be reached as <c>X.Instance()</c>.
/// After the instance is destroyed the next call finds or makes another.
/// </summary>
public class SingtonWithComponent<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_Instance = null;

    public static T Instance()
    {
        if (null == s_Instance)
        {
            T[] found = FindObjectsOfType<T>();
            if (found.Length > 0)
            {
                s_Instance = found[0];
            }
            else
            {
                GameObject obj = new GameObject(typeof(T).Name);
                s_Instance = obj.AddComponent<T>();
            }
        }
        return s_Instance;
    }

    /// <summary>
    /// The first component awakened becomes the instance; overrides call the base.
    /// </summary>
    protected virtual void Awake()
    {
        if (null == s_Instance)
        {
            s_Instance = this as T;
        }
    }
}
