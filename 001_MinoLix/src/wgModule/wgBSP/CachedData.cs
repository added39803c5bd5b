using System;
using System.Collections.Generic;

namespace wgModule.wgBSP
{
    /// <summary>
    /// A watched value: remembers the last value it saw, and Test tells whether it still holds.
    /// </summary>
    public abstract class CachedData
    {
        /// <summary>
        /// Compares the current value with the remembered one. On a change it remembers the new
        /// value, hands it to the setter and returns false; unchanged, it returns true.
        /// </summary>
        public abstract bool Test();

        /// <summary>Equality by the type's own Equals.</summary>
        public static Func<T, T, bool> DefaultEquals<T>()
        {
            return (left, right) => EqualityComparer<T>.Default.Equals(left, right);
        }
    }

    public class CachedData<T> : CachedData
    {
        private readonly Func<T> m_Getter;
        private readonly Action<T> m_Setter;
        private readonly Func<T, T, bool> m_Equals;
        private T m_Value;
        private bool m_bHasValue;

        /// <summary>
        /// The first Test counts as a change, so the setter gets the starting value once.
        /// </summary>
        public CachedData(Func<T> getter, Action<T> setter, Func<T, T, bool> equals)
        {
            m_Getter = getter;
            m_Setter = setter;
            m_Equals = equals;
        }

        public override bool Test()
        {
            T value = m_Getter();
            if (m_bHasValue && m_Equals(m_Value, value))
            {
                return true;
            }
            m_Value = value;
            m_bHasValue = true;
            m_Setter(value);
            return false;
        }
    }
}
