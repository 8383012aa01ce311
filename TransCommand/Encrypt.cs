using System.Security.Cryptography;
using System.Text;

namespace Qianji_Update
{
    /// <summary>
    /// Turns a typed password into the form that is sent and stored. The server checks stored
    /// accounts with the same function.
    /// </summary>
    public class Encrypt
    {
        /// <summary>
        /// The MD5 of the UTF-8 text, as 32 lower-case hex digits.
        /// </summary>
        public string GetEncryptPassword(string password)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(password));
                StringBuilder result = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    result.Append(b.ToString("x2"));
                }
                return result.ToString();
            }
        }
    }
}
