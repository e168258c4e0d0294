using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace com.obrivia
{
    /// <summary>
    /// Encrypts a text with a shared password, so that it can travel in a form field or a SOAP
    /// call (admin channel, remote database): AES with a key drawn from the password, a random
    /// IV in front, the whole in Base64.
    /// </summary>
    public class SimpleCrypter
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("com.obrivia.SimpleCrypter");

        private static Aes MakeAes(string Password)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(Password ?? "", Salt, 1000))
                aes.Key = kdf.GetBytes(32);
            return aes;
        }

        public string Encrypt(string Password, string Text)
        {
            if (Text == null) return null;
            using (Aes aes = MakeAes(Password))
            {
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(Text);
                byte[] enc = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                byte[] res = new byte[aes.IV.Length + enc.Length];
                aes.IV.CopyTo(res, 0);
                enc.CopyTo(res, aes.IV.Length);
                return Convert.ToBase64String(res);
            }
        }

        /// <summary>
        /// Returns null when the text was not encrypted with this password
        /// </summary>
        public string Decrypt(string Password, string Text)
        {
            if (Text == null) return null;
            try
            {
                byte[] data = Convert.FromBase64String(Text);
                using (Aes aes = MakeAes(Password))
                {
                    byte[] iv = new byte[aes.BlockSize / 8];
                    Array.Copy(data, iv, iv.Length);
                    aes.IV = iv;
                    byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
