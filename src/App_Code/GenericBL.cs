/*
 * Reads the ODIN_CONN_STRING app setting, which is null when that key is absent, and decrypts
 * Base64 TripleDES text with a key derived from a passphrase string.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace FT.GenericBL
{
    public static class GenericConfigManager
    {
        public static string ODIN_CONN_STRING
        {
            get { return ConfigurationManager.AppSettings["ODIN_CONN_STRING"]; }
        }
    }

    public static class CommonMethods
    {
        // Base64 text, TripleDES in ECB with PKCS7 padding, keyed by the MD5 of the UTF-8 key.
        public static string DecryptTDES(string encrypted, string key)
        {
            using (MD5 md5 = MD5.Create())
            using (TripleDES tdes = TripleDES.Create())
            {
                // MD5 yields 16 bytes, which TripleDES accepts as a two-key key, reusing the first
                // 8 bytes as its third part.
                tdes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;
                // Malformed Base64 throws FormatException here.
                byte[] b = Convert.FromBase64String(encrypted);
                return Encoding.UTF8.GetString(tdes.CreateDecryptor().TransformFinalBlock(b, 0, b.Length));
            }
        }
    }
}
