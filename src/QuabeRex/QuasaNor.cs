/*
 * Computes MD5 digests as hex text. Md5Sum hashes a string's UTF-8 bytes and returns lowercase
 * hex, while Md5File streams a file through a 128 KB buffer and returns uppercase hex, so the two
 * outputs differ in case for the same bytes.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace QuabeRex
{
	public class QuasaNor
	{
        static UTF8Encoding _ue = null;

        public static string Md5Sum(string strToEncrypt)
        {
            if (_ue == null)
                _ue = new UTF8Encoding();

            string hashString = string.Empty;
            using (var md5 = new MD5CryptoServiceProvider())
            {
                Byte[] textToHash = _ue.GetBytes(strToEncrypt);
                Byte[] result = md5.ComputeHash(textToHash);

                for (int i = 0; i < result.Length; i++)
                    hashString += System.Convert.ToString(result[i], 16).PadLeft(2, '0');
            }

            return hashString.PadLeft(32, '0');
        }

        public static string Md5File(string path)
        {
            using (var md5 = new MD5CryptoServiceProvider())
            using (var stream = new BufferedStream(File.OpenRead(path), 128 * 1024))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
    }
}
