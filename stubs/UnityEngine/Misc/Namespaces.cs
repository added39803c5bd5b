// Stand-in for the Unity engine: small parts of UnityEngine.SceneManagement, Profiling,
// Serialization, Assertions, XR and AOT that the code names.
using System;

namespace UnityEngine.SceneManagement
{
    /// <summary>Scenes are not written: loading one ends at once and changes nothing.</summary>
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            op.m_bDone = true;
            return op;
        }
    }
}

namespace UnityEngine.Profiling
{
    /// <summary>Holds the namespace the code's using lines name; no marker of it is called.</summary>
    public static class Profiler
    {
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>Names a field's former serialized name.</summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }

        public string oldName { get; private set; }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>Assertions: a failure is logged as an error, as in a Unity player.</summary>
    public static class Assert
    {
        public static void IsNotNull(object value) { IsNotNull(value, null); }

        public static void IsNotNull(object value, string message)
        {
            Object o = value as Object;
            if (value == null || (o is Object && o == null)) Debug.LogError("Assertion failed. Value was Null" + (message != null ? "\n" + message : ""));
        }
    }
}

namespace UnityEngine.XR
{
    /// <summary>No VR device here.</summary>
    public static class XRSettings
    {
        public static bool enabled { get { return false; } set { } }
    }
}

namespace AOT
{
    /// <summary>Marks a static method handed to native code as a callback.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
