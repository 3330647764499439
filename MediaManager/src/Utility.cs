using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace MediaManager
{
    public static class Utility
    {
        /// <summary>
        /// Failures are logged only; callers check Directory.Exists afterwards.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception ex)
            {
                Framework.UTrace.TraceOut.Error("create directory {0} failed: {1}", path, ex.Message);
            }
        }

        /// <summary>
        /// True when a network connection is up; shows nothing to the user.
        /// </summary>
        public static bool SilentCheckInternet()
        {
            try
            {
                return NetworkInterface.GetIsNetworkAvailable();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Size in bytes of the file on disk, 0 if it does not exist.
        /// </summary>
        public static long GetActualFileSize(string path)
        {
            return File.Exists(path) ? new FileInfo(path).Length : 0;
        }

        /// <summary>
        /// Decodes HTML entities such as &amp;amp; in text from the server.
        /// </summary>
        public static string TranslateHTMLContent(string text)
        {
            return WebUtility.HtmlDecode(text);
        }

        /// <summary>
        /// AES with the 16-character key and iv, as base64. Null text is stored as empty.
        /// </summary>
        public static string EncryptData(string key, string iv, string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            using (ICryptoTransform t = CreateAes(key, iv).CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(t.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// Reverse of EncryptData; text it cannot read gives null.
        /// </summary>
        public static string DecryptData(string key, string iv, string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            try
            {
                using (ICryptoTransform t = CreateAes(key, iv).CreateDecryptor())
                {
                    byte[] data = Convert.FromBase64String(text);
                    return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (Exception ex)
            {
                Framework.UTrace.TraceOut.Error("decrypt failed: {0}", ex.Message);
                return null;
            }
        }

        private static Aes CreateAes(string key, string iv)
        {
            Aes aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.IV = Encoding.UTF8.GetBytes(iv);
            return aes;
        }
    }
}
