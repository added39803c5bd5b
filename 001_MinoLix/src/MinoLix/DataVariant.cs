using System;
using System.Globalization;
using System.Text;

namespace MinoLix
{
    /// <summary>
    /// One value of a request field, header or user-file entry: a string, a number or a byte block.
    /// Values go out on the wire through ToString (numbers in invariant culture) and come back
    /// through the explicit casts.
    /// </summary>
    public class DataVariant
    {
        private object m_objValue;

        public DataVariant(string strValue)
        {
            m_objValue = strValue;
        }

        public DataVariant(int nValue)
        {
            m_objValue = nValue;
        }

        public DataVariant(long lValue)
        {
            m_objValue = lValue;
        }

        public DataVariant(float fValue)
        {
            m_objValue = fValue;
        }

        public DataVariant(double dValue)
        {
            m_objValue = dValue;
        }

        public DataVariant(byte[] arrValue)
        {
            m_objValue = arrValue;
        }

        /// <summary>
        /// Text form of the value; a null string gives "", a byte block is decoded as UTF-8.
        /// </summary>
        public override string ToString()
        {
            if (m_objValue == null)
            {
                return "";
            }
            byte[] arrBytes = m_objValue as byte[];
            if (arrBytes != null)
            {
                return Encoding.UTF8.GetString(arrBytes);
            }
            return Convert.ToString(m_objValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Bytes of the value: a byte block as it is, anything else as its UTF-8 text.
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] arrBytes = m_objValue as byte[];
            return arrBytes ?? Encoding.UTF8.GetBytes(ToString());
        }

        public static explicit operator string(DataVariant variant)
        {
            return variant == null ? null : variant.ToString();
        }

        /// <summary>
        /// A stored text is parsed, so a value read back from a file as "1" still gives 1.
        /// </summary>
        public static explicit operator int(DataVariant variant)
        {
            if (variant.m_objValue is int)
            {
                return (int)variant.m_objValue;
            }
            return Convert.ToInt32(variant.ToString(), CultureInfo.InvariantCulture);
        }

        public static explicit operator byte[](DataVariant variant)
        {
            return variant == null ? null : variant.ToBytes();
        }
    }
}
