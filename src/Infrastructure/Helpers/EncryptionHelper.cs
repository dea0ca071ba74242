/*
 * Extension methods that AES-CBC encrypt JSON-serialized objects into text tokens and turn tokens
 * back into objects. Encrypt serializes to JSON, encrypts with a new byte[16] IV, and then Base64-
 * and URL-encodes the result. The string Decrypt reverses this and can URL-decode first. The
 * EncryptedData overload instead takes a hex IV carried with a Base64 token. In every method the
 * key is the UTF-8 bytes of the secret string, so it must come to 16, 24 or 32 bytes or setting
 * Key throws.
 */
using Com.Brimedor.Domains.Models.Request;
using Newtonsoft.Json;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Com.Brimedor.Infrastructure.Helpers
{
    public static class EncryptionHelper
    {
        public static T Decrypt<T>(this EncryptedData encryptedData, string secretKey)
        {
            byte[] key = Encoding.UTF8.GetBytes(secretKey);
            // Iv is hex text with two characters per byte, so the 16-byte AES IV needs 32 hex
            // characters.
            byte[] iv = StringToByteArray(encryptedData.Iv);

            using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // The reader pulls the Base64-decoded ciphertext through the decryptor; a wrong
                // key typically fails the PKCS7 padding check and throws CryptographicException.
                using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(encryptedData.Token)))
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                {
                    string decryptedJson = srDecrypt.ReadToEnd();

                    return JsonConvert.DeserializeObject<T>(decryptedJson);
                }
            }
        }

        public static T Decrypt<T>(this string token, string secretKey, bool decode = false)
        {
            // Set decode when the token still carries Encrypt's URL encoding, such as %2B for '+'.
            // Decoding a token that is already decoded turns '+' into a space and breaks the
            // Base64.
            if (decode)
            {
                token = WebUtility.UrlDecode(token);
            }

            byte[] key = Encoding.UTF8.GetBytes(secretKey);

            // This is the same IV that Encrypt uses, so only tokens made by Encrypt with the same
            // secret decrypt here.
            byte[] iv = new byte[16];

            using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(token)))
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                {
                    string decryptedJson = srDecrypt.ReadToEnd();

                    return JsonConvert.DeserializeObject<T>(decryptedJson);
                }
            }
        }

        public static string Encrypt<T>(this T obj, string secretKey)
        {
            var jsonData = JsonConvert.SerializeObject(obj);
            using (var aesAlg = Aes.Create())
            {
                aesAlg.Key = Encoding.UTF8.GetBytes(secretKey);
                aesAlg.IV = new byte[16];

                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (var msEncrypt = new MemoryStream())
                {
                    // This inner using must close before ToArray: disposing the StreamWriter and
                    // CryptoStream flushes the final padded block into msEncrypt.
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    using (var swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(jsonData);
                    }

                    return WebUtility.UrlEncode(Convert.ToBase64String(msEncrypt.ToArray()));
                }
            }
        }

        /// <summary>
        /// Convertit une chaîne hexadécimale en tableau de bytes;
        /// la taille retournée est length/2
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        private static byte[] StringToByteArray(string hex)
        {
            int nbChars = hex.Length;
            byte[] bytes = new byte[nbChars / 2];
            // Reads the string two characters at a time, so "0aff" gives {0x0A, 0xFF}. An odd
            // length makes the last Substring run past the end and throw.
            for (int i = 0; i < nbChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }
    }
}
