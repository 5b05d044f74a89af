// Stand-in for the maker's CyleBex library, which can't be had: the credentials record the page
// fills and the decryption of the SMTP user name and password that the Configurator stored.
using System;
using System.Security.Cryptography;
using System.Text;

namespace CyleBex
{
    public class AppCredentials
    {
        public string PSKey { get; set; }
        public string Server { get; set; }
        public string SMTPUsername { get; set; }
        public string SMTPPassword { get; set; }
        public string DisplayName { get; set; }
        public string FromAddress { get; set; }
    }

    public class Utils
    {
        public string pskey { get; set; }
        public string Payload { get; set; }
        public string Output { get; set; }

        /// <summary>
        /// Payload is base64 of a 16-byte IV followed by AES-256-CBC (PKCS7) ciphertext; the key is
        /// the SHA-256 of pskey's UTF-8 bytes.
        /// </summary>
        public void Decrypt()
        {
            byte[] data = Convert.FromBase64String(Payload);
            using (var sha = SHA256.Create())
            using (var aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(pskey));
                byte[] iv = new byte[16];
                Array.Copy(data, iv, 16);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    Output = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
                }
            }
        }
    }
}
