/*
 * Turns a string into base64 text and then into uppercase hex, and reverses that through the
 * Encode and Decode extension methods. Encode runs Base64Encode and then EncodeHexString. Decode
 * must undo them in the reverse order, hex first and then base64, or the recovered bytes will not
 * match.
 */
using System.Text;
using UnityEngine;

namespace CyveTix.Extensions
{
    /**
     * Easitly encode / decode strings
     */
    public static class  StringExtension
    {
        /** Encode utf8 string to hex */
        public static string EncodeHexString(string str)
        {
            StringBuilder sb = new StringBuilder();
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            foreach (byte ch in bytes)
            {
                // X2 writes two uppercase hex digits per byte, so the output is twice the UTF-8
                // byte count long; byte 10 becomes 0A.
                sb.Append(ch.ToString("X2"));
            }
            return sb.ToString();
        }

        /** Decode hex string back into a utf8 string */
        public static string DecodeHexString(string hexString)
        {
            // An odd-length input loses its last character, because Length / 2 rounds down.
            byte[] data = new byte[hexString.Length / 2];
            for (int i = 0; i < data.Length; ++i)
            {
                data[i] = System.Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            }
            return Encoding.UTF8.GetString(data);
        }

        /** base64 encode string */
        static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        /** Decode base64 encoded string */
        static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }

        /** encode name */
        public static string Encode(this string name)
        {
            return EncodeHexString(Base64Encode(name));
        }

        /** decode name */
        public static string Decode(this string name)
        {
            return Base64Decode(DecodeHexString(name));
        }
    }
}
