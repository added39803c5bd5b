using System;

/// <summary>
/// Lazily created process-wide singleton. Declared in the global namespace so callers in any
/// namespace (and in the global one) reach it. A class may derive from Sington of itself, which
/// also makes <c>X.Instance()</c> callable; any class with a parameterless constructor (public or
/// not) may be used as T.
/// </summary>
public class Sington<T> where T : class
{
    private static T s_Instance = null;
    private static readonly object s_objLock = new object();

    /// <summary>
    /// Returns the single instance, creating it on first use. Thread safe: a worker thread and the
    /// main thread asking at once get the same instance.
    /// </summary>
    public static T Instance()
    {
        if (null == s_Instance)
        {
            lock (s_objLock)
            {
                if (null == s_Instance)
                {
                    s_Instance = (T)Activator.CreateInstance(typeof(T), true);
                }
            }
        }
        return s_Instance;
    }

    /// <summary>
    /// Releases what the instance holds when the program ends; the base holds nothing.
    /// </summary>
    public virtual void Finish()
    {
    }
}

namespace MinoLix.Game
{
}
