// Stand-in for the Unity engine: UnityEngine.ScriptableObject, TextAsset and AsyncOperation.
using System;
using System.Text;

namespace UnityEngine
{
    /// <summary>A data object that is not attached to a GameObject.</summary>
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.CallAssetMessage(so, "Awake");
            Engine.CallAssetMessage(so, "OnEnable");
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    /// <summary>A text or binary file of Resources.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        public TextAsset() : this(new byte[0]) { }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }

        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }

        /// <summary>The bytes as UTF-8 text (a byte-order mark dropped).</summary>
        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(m_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public override string ToString() { return text; }
    }

    /// <summary>Work that ends later; a coroutine that yields it waits until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_bDone;
        internal Func<bool> m_funcDone;
        internal Func<float> m_funcProgress;

        public bool isDone { get { return m_bDone || (m_funcDone != null && m_funcDone()); } }
        public float progress { get { return isDone ? 1f : (m_funcProgress != null ? m_funcProgress() : 0f); } }
    }
}
