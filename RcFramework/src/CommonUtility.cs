using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace PelvaNia.Framework
{
    /// <summary>
    /// Small helpers shared by the program and its plug-ins: connectivity, version, browser and folders.
    /// </summary>
    public static class CommonUtility
    {
        /// <summary>True when the internet is reachable; shows no UI (the check lives in MediaManager.Utility).</summary>
        public static bool SilentCheckInternet()
        {
            return MediaManager.Utility.SilentCheckInternet();
        }

        /// <summary>The four-part version "a.b.c.d" of the running program.</summary>
        public static string GetAppVersion()
        {
            Assembly exe = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            return exe.GetName().Version.ToString(4);
        }

        /// <summary>Opens the address in the user's browser; the title is not used by the shell.</summary>
        public static void BrowserNavigateTo(Uri url, string title)
        {
            BrowserNavigateTo(url.AbsoluteUri, title);
        }

        public static void BrowserNavigateTo(string url, string title)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception e)
            {
                global::Framework.UTrace.TraceOut.Error(e);
            }
        }

        /// <summary>True when a file can be made in the folder (created if missing).</summary>
        public static bool CheckDirectoryWritable(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                string probe = Path.Combine(path, Guid.NewGuid().ToString());
                File.Create(probe).Close();
                File.Delete(probe);
                return true;
            }
            catch (Exception e)
            {
                global::Framework.UTrace.TraceOut.Error(e);
                return false;
            }
        }

        public static void CreateDirectory(string path)
        {
            MediaManager.Utility.CreateDirectory(path);
        }
    }
}
