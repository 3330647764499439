using System;
using System.IO;
using System.Net;
using System.Xml;

namespace PelvaNia.Framework
{
    /// <summary>Why a patch download failed.</summary>
    public enum ErrorType
    {
        /// <summary>The server has no such patch, or the file cannot be made.</summary>
        CantCreateFile,
        /// <summary>The update folder is write protected.</summary>
        PermissionDenied,
        /// <summary>The download itself failed (connection broken).</summary>
        CommandFailed
    }

    /// <summary>
    /// The program's own updater. The manifest at the update URL reads
    /// &lt;Update&gt;&lt;Version&gt;a.b.c.d&lt;/Version&gt;&lt;PatchUrl&gt;url&lt;/PatchUrl&gt;&lt;/Update&gt;;
    /// a relative PatchUrl is taken from the manifest's address.
    /// </summary>
    public class UpdateManager
    {
        private string updateUrl;
        private string currentVersion;
        private Uri patchUri;
        private volatile bool cancelled;

        public event Action<DownloadProgressInfo> OnDownloadProgressChanged;
        public event Action<ErrorType> OnDownloadError;

        public string NewVersion { get; private set; }
        public string TempFolder { get; private set; }
        public string PatchLocation { get; private set; }

        public UpdateManager(string updateUrl, string currentVersion, string workDir)
        {
            this.updateUrl = updateUrl;
            this.currentVersion = currentVersion;
            TempFolder = workDir;
        }

        /// <summary>Reads the manifest; true when it names a newer version. Any failure means no update.</summary>
        public bool NeedUpdate()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                using (WebClient wc = new WebClient())
                {
                    doc.LoadXml(wc.DownloadString(updateUrl));
                }
                NewVersion = doc.SelectSingleNode("Update/Version").InnerText.Trim();
                patchUri = new Uri(new Uri(updateUrl), doc.SelectSingleNode("Update/PatchUrl").InnerText.Trim());
                PatchLocation = Path.Combine(TempFolder, Path.GetFileName(patchUri.LocalPath));
                return new Version(NewVersion) > new Version(currentVersion);
            }
            catch (Exception e)
            {
                global::Framework.UTrace.TraceOut.Error(e);
                return false;
            }
        }

        /// <summary>
        /// Fetches the patch into TempFolder, reporting 0-99 while it runs and 100 when the file is complete.
        /// Runs on the caller's (worker) thread; failures raise OnDownloadError.
        /// </summary>
        public void DownloadPatch()
        {
            cancelled = false;
            bool created = false;
            try
            {
                Directory.CreateDirectory(TempFolder);
                using (FileStream file = File.Create(PatchLocation))
                using (WebResponse response = WebRequest.Create(patchUri).GetResponse())
                using (Stream stream = response.GetResponseStream())
                {
                    created = true;
                    long total = response.ContentLength, done = 0;
                    byte[] buffer = new byte[8192];
                    int read, last = -1;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (cancelled)
                            break;
                        file.Write(buffer, 0, read);
                        done += read;
                        int percent = total > 0 ? (int)(done * 99 / total) : 0;
                        if (percent != last)
                            Progress(last = percent);
                    }
                }
                if (cancelled)
                    DeletePatch();
                else
                    Progress(100);
            }
            catch (UnauthorizedAccessException)
            {
                Fail(ErrorType.PermissionDenied);
            }
            catch (WebException e)
            {
                HttpWebResponse response = e.Response as HttpWebResponse;
                Fail(response != null && response.StatusCode == HttpStatusCode.NotFound ? ErrorType.CantCreateFile : ErrorType.CommandFailed);
            }
            catch (IOException)
            {
                Fail(created ? ErrorType.CommandFailed : ErrorType.CantCreateFile);
            }
        }

        /// <summary>Stops a running download and removes the partial patch.</summary>
        public void CancelUpdate()
        {
            cancelled = true;
            DeletePatch();
        }

        private void DeletePatch()
        {
            try
            {
                if (PatchLocation != null && File.Exists(PatchLocation))
                    File.Delete(PatchLocation);
            }
            catch (IOException)
            {
                // still open by the download; it deletes the file itself when it sees the cancel
            }
        }

        private void Progress(int percent)
        {
            Action<DownloadProgressInfo> handler = OnDownloadProgressChanged;
            if (handler != null)
                handler(new DownloadProgressInfo(percent));
        }

        private void Fail(ErrorType error)
        {
            global::Framework.UTrace.TraceOut.Error("Update download failed: {0}", error);
            DeletePatch();
            Action<ErrorType> handler = OnDownloadError;
            if (handler != null)
                handler(error);
        }
    }
}
