/*
 * Creates and checks short-lived tokens that contain the current UTC time, encrypted with AES
 * under a fixed key and IV and encoded as Base64. ValidateToken decrypts a token through
 * DecryptToken and accepts it only if the contained time parses and lies within three minutes of
 * now. The class holds no state beyond the static key and IV, so all instances behave the same.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ObbeVia.Server.Services
{
    public class TokenService
    {
        public TokenService()
        {
        }

        // Diese Schlüssel/IVs sind fest im Server kodiert
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("REPLACE_16B_IV!!"); // Muss 16 Bytes sein

        // Zeitstempel verschlüsseln
        public string CreateEncryptedToken()
        {
            // Uses second precision in a fixed format; ValidateToken parses this text back into a
            // time.
            string timeStamp = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");

            using Aes aes = Aes.Create();
            aes.Key = Key;
            aes.IV = IV;

            using ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);
            using MemoryStream ms = new MemoryStream();
            // The writer and crypto stream are disposed before ms.ToArray is called, which flushes
            // the final padded block into the buffer; reading the buffer earlier would drop that
            // block.
            using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
            using (StreamWriter writer = new StreamWriter(cs, Encoding.UTF8))
            {
                writer.Write(timeStamp);
            }

            return Convert.ToBase64String(ms.ToArray());
        }

        // Token entschlüsseln
        public string DecryptToken(string encryptedToken)
        {
            try
            {
                // Null input, bad Base64, a wrong key or broken padding all throw here, and the
                // catch below turns them into an empty string.
                byte[] cipherBytes = Convert.FromBase64String(encryptedToken);

                using Aes aes = Aes.Create();
                aes.Key = Key;
                aes.IV = IV;

                using ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);
                using MemoryStream ms = new MemoryStream(cipherBytes);
                using CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
                using StreamReader reader = new StreamReader(cs, Encoding.UTF8);

                return reader.ReadToEnd();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        // Methode zur Validierung des Tokens
        public bool ValidateToken(string encryptedToken)
        {
            // DateTime.TryParse reads the text using the current culture, and the result is
            // compared with UtcNow. Math.Abs makes the window symmetric: a token from 12:00:00
            // checked at 12:02:30 passes at 2.5 minutes, fails at 12:03:01, and a token up to
            // three minutes ahead of the server clock also passes.
            try
            {
                string decryptedTime = DecryptToken(encryptedToken);

                // An empty result stands for any decryption failure.
                if (string.IsNullOrEmpty(decryptedTime))
                {
                    return false;
                }

                // Versuche das Datum zu parsen
                if (DateTime.TryParse(decryptedTime, out DateTime tokenTime))
                {
                    // Aktuelle UTC-Zeit
                    TimeSpan timeDifference = DateTime.UtcNow - tokenTime;

                    // Token gültig, wenn innerhalb von 3 Minuten
                    return Math.Abs(timeDifference.TotalMinutes) <= 3;
                }

                // Text that decrypts but is not a parseable date is rejected.
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
