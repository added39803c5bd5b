using System;
using System.Text;
using System.Security.Cryptography;

namespace MinoLix
{
    public class MD5Tool
    {
        //use md5  to get a hashcode(32) for input;
        //input like  path/ab.as
        public static string getMd5Hash( string input )
        {
            // Create a new instance of the MD5CryptoServiceProvider object.
            MD5 md5Hash = MD5.Create();
            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash( Encoding.Default.GetBytes( input ) );
            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for ( int i = 0 ; i < data.Length ; i++ ) {
                // "x2" pads to two digits, so byte 0x0A becomes "0a" rather than "a", which keeps
                // the length fixed at 32.
                sBuilder.Append( data[i].ToString( "x2" ) );
            }
            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        //  Verify a hash against a string.
        public static bool verifyMd5Hash( string input, string hash )
        {
            // Hash the input.
            string hashOfInput = getMd5Hash( input );
            // Create a StringComparer an comare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;
            if ( 0 == comparer.Compare( hashOfInput, hash ) ) {
                return true;
            } else {
                return false;
            }
        }
    }
}
