/*
 * Deletes files in the application's thumbnail cache folder whose last write time is at least 90
 * whole days before now, creating the folder first if it is missing. A file that fails to delete
 * with an IO, security or access error is logged and the loop moves on to the next file. Any other
 * exception, such as one from listing the folder, is logged and ends the clean without reaching
 * the caller.
 */
using Framework;
using System;
using System.IO;
using SettingsAndPrefs;

namespace SolneLia
{
    public class ThumbnailCleaner
    {
        public void Clean()
        {
            try
            {
                string strThumbnailCacheDir = getLocalDir();

                if (!Directory.Exists(strThumbnailCacheDir))
                {
                    Directory.CreateDirectory(strThumbnailCacheDir);
                }

                DirectoryInfo localDirInfo = new DirectoryInfo(strThumbnailCacheDir);

                foreach (FileInfo fileInfo in localDirInfo.GetFiles())
                {
                    TimeSpan difTime = DateTime.Now - (fileInfo.LastWriteTime);

                    try
                    {
                        // TimeSpan.Days counts whole days only, so a file 89 days and 23 hours old
                        // is kept until a later run.
                        if (difTime.Days >= 90)
                        {
                            fileInfo.Delete();
                        }
                    }
                    catch (IOException e)
                    {
                        UTrace.TraceOut.Error(e);
                    }
                    catch (System.Security.SecurityException e)
                    {
                        UTrace.TraceOut.Error(e);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        UTrace.TraceOut.Error(e);
                    }
                }
            }
            catch (Exception e)
            {
                UTrace.TraceOut.Error(e);
            }
        }

        // Get local thumbnail folder path
        private string getLocalDir()
        {
            return SettingsAndPrefs.Settings.ApplicationDataPath + "\\Thumbnail\\";
        }
    }
}
