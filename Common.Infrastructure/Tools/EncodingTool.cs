/*
 * Text helpers: XML deserialisation into a ref variable, AES string encryption with Base64 output,
 * random tokens, Base64 of UTF-8 text and lowercase hex of bytes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Common.Infrastructure.Tools
{
    public static class EncodingTool
    {
        // The settings and licence files are stored with this cipher: AES, a random IV before the
        // cipher text, all in Base64.
        private static readonly byte[] Key = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes("Common.Infrastructure.Settings"));

        /// <summary>
        /// Replaces result outright with the deserialised object; the value passed in is never
        /// read.
        /// </summary>
        public static void FromXmlString<T>(ref T result, string xml)
        {
            using (var reader = new StringReader(xml))
            {
                result = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static string Encrypt(this string text)
        {
            // Aes.Create yields a fresh random IV on each call, so the same text encrypts to
            // different output every time.
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(Key, aes.IV))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                // Five bytes of text pad to one 16-byte block, and with the 16-byte IV in front
                // the result is 32 bytes before Base64.
                byte[] result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public static string Decrypt(this string text)
        {
            byte[] data = Convert.FromBase64String(text);
            using (var aes = Aes.Create())
            {
                // AES has a 128-bit block size, so the first 16 bytes are read back as the IV that
                // Encrypt stored.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                using (var decryptor = aes.CreateDecryptor(Key, iv))
                {
                    // Bad Base64, input shorter than the IV or wrong padding all throw here, and
                    // nothing in this method catches them.
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length));
                }
            }
        }

        /// <summary>
        /// A fresh random token for one request to the licence and statistics hosts.
        /// </summary>
        public static string GetToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        public static string Utf8ToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string ByteArrayToString(byte[] bytes)
        {
            // BitConverter gives "0A-FF"; removing the dashes and lowering the case yields "0aff".
            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }
    }
}
