using System;
using System.IO;

namespace MinoLix.Net
{
    /// <summary>
    /// Turns a PEM RSA public key ("-----BEGIN PUBLIC KEY-----", an X.509 SubjectPublicKeyInfo)
    /// into the XML key form RSACryptoServiceProvider.FromXmlString reads.
    /// </summary>
    public static class opensslkey
    {
        /// <summary>
        /// Returns "&lt;RSAKeyValue&gt;&lt;Modulus&gt;…&lt;/Exponent&gt;&lt;/RSAKeyValue&gt;"; throws
        /// FormatException when the text is not an RSA public key.
        /// </summary>
        public static string startChange(string strPem)
        {
            string strBase64 = strPem.Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "")
                .Replace("\r", "").Replace("\n", "").Trim();
            BinaryReader reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(strBase64)));
            // SEQUENCE { SEQUENCE { OID, NULL }, BIT STRING { SEQUENCE { INTEGER n, INTEGER e } } }
            ReadTag(reader, 0x30);
            ReadLength(reader);
            ReadTag(reader, 0x30);
            reader.ReadBytes(ReadLength(reader));
            ReadTag(reader, 0x03);
            ReadLength(reader);
            reader.ReadByte();
            ReadTag(reader, 0x30);
            ReadLength(reader);
            byte[] arrModulus = ReadInteger(reader);
            byte[] arrExponent = ReadInteger(reader);
            return "<RSAKeyValue><Modulus>" + Convert.ToBase64String(arrModulus) + "</Modulus><Exponent>"
                + Convert.ToBase64String(arrExponent) + "</Exponent></RSAKeyValue>";
        }

        private static void ReadTag(BinaryReader reader, byte tag)
        {
            if (reader.ReadByte() != tag)
            {
                throw new FormatException("[opensslkey] not an RSA public key");
            }
        }

        private static int ReadLength(BinaryReader reader)
        {
            int nLength = reader.ReadByte();
            if ((nLength & 0x80) != 0)
            {
                int nBytes = nLength & 0x7f;
                nLength = 0;
                for (int i = 0; i < nBytes; i++)
                {
                    nLength = (nLength << 8) | reader.ReadByte();
                }
            }
            return nLength;
        }

        /// <summary>
        /// Reads an INTEGER without the leading zero byte DER adds to keep it positive.
        /// </summary>
        private static byte[] ReadInteger(BinaryReader reader)
        {
            ReadTag(reader, 0x02);
            byte[] arrValue = reader.ReadBytes(ReadLength(reader));
            int nSkip = 0;
            while (nSkip < arrValue.Length - 1 && arrValue[nSkip] == 0)
            {
                nSkip++;
            }
            byte[] arrResult = new byte[arrValue.Length - nSkip];
            Array.Copy(arrValue, nSkip, arrResult, 0, arrResult.Length);
            return arrResult;
        }
    }
}
