/*
 * Lists the ready fixed drives as FixedDrive records with their used and free space in gigabytes.
 * It also checks whether a burn has room: the configured burn location is used, or the system
 * drive when none is set. DriveList builds a fresh list from the system on every read, so
 * GetDriveInfo and CheckDiskSpace each query the drives anew. CheckDiskSpace raises the caller's
 * figure by one disc's worth and then to at least the configured allocation before comparing it
 * with the chosen drive's free space.
 */
using Framework;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Ink;
using SettingsAndPrefs;

namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// A snapshot of one drive; the setters raise no change notification, so the values do not
    /// follow the disk after creation.
    /// </summary>
    public class FixedDrive
    {
        private string driveName;
        private string rootDirectory;
        private float  totalUsedSpaceGB;
        private float  totalFreeSpaceGB;

        public String DriveName
        {
            get { return this.driveName; }
            set { this.driveName = value; }
        }

        public String RootDirectory
        {
            get { return this.rootDirectory; }
            set { this.rootDirectory = value; }
        }

        public float TotalUsedSpaceGB
        {
            get { return this.totalUsedSpaceGB; }
            set { this.totalUsedSpaceGB = value; }
        }

        public float TotalFreeSpaceGB
        {
            get { return this.totalFreeSpaceGB; }
            set { this.totalFreeSpaceGB = value; }
        }
    }

    /// <summary>
    /// Observable so that WPF lists can bind to it; it adds nothing to ObservableCollection.
    /// </summary>
    public class FixedDriveList : ObservableCollection<FixedDrive>
    {
    }
     
    public class ValsavanDriveInfoManager
    {
        public ValsavanDriveInfoManager()
        {
        }

        /// <summary>
        /// The list is rebuilt on each access; an IOException returns null for the whole list
        /// rather than a partial list.
        /// </summary>
        public static FixedDriveList DriveList
        {
            get 
            {
                FixedDriveList driveList = null;

                try
                {
                    driveList = new FixedDriveList();
                    DriveInfo[] drives = System.IO.DriveInfo.GetDrives();

                    FixedDrive tempFixedDrive;

                    foreach(DriveInfo drive in drives)
                    {
                        // Skipping drives that are not ready keeps VolumeLabel and the size
                        // properties from being read on drives that have no usable volume.
                        if (DriveType.Fixed == drive.DriveType && drive.IsReady)
                        {                            
                            tempFixedDrive = new FixedDrive();
                            // A volume labelled Data on drive C gives "Data(C:\)".
                            tempFixedDrive.DriveName      = drive.VolumeLabel + "(" +drive.Name + ")";
                            tempFixedDrive.RootDirectory  = drive.RootDirectory.Name;
                            // Dividing by 1024^3 converts bytes to gigabytes: 53687091200 free
                            // bytes give 50.0.
                            tempFixedDrive.TotalFreeSpaceGB = drive.AvailableFreeSpace / (float)(1024 * 1024 * 1024);
                            tempFixedDrive.TotalUsedSpaceGB = (drive.TotalSize - drive.AvailableFreeSpace) / (float)(1024 * 1024 * 1024);
                            driveList.Add(tempFixedDrive);
                        }
                    }

                }
                catch (IOException ex)
                {
                    UTrace.TraceOut.Error(ex);
                    driveList = null;
                }
                return driveList;
            }
        }

        /// <summary>
        /// A null or empty name returns the first listed drive, so indexing throws when no fixed
        /// drive is ready or when DriveList is null.
        /// </summary>
        public static FixedDrive GetDriveInfo(string driveName)
        {
            if (driveName == null || driveName == "")
                return ValsavanDriveInfoManager.DriveList[0];

            foreach (FixedDrive tmpDriveInfo in ValsavanDriveInfoManager.DriveList)
            {
                // Matches the root directory name such as "C:\", not DriveName, in any letter case.
                if (tmpDriveInfo.RootDirectory.Equals(driveName, StringComparison.OrdinalIgnoreCase))
                    return tmpDriveInfo;
            }
            // When no root matches, null is returned, which CheckDiskSpace reports as no room.
            return null;
        }

        /// <summary>
        /// spaceRequired is both input and output: the caller's figure goes in, and the final
        /// requirement used in the comparison comes out, even when false is returned for a missing
        /// drive.
        /// </summary>
        public static bool CheckDiskSpace(ref float spaceRequired)
        {
            bool result = false;
            string burnLocation = Settings.Registry.BurnRightHDlocation;
            FixedDrive driveInfo = null;

            if (String.IsNullOrEmpty(burnLocation))
            {
                foreach (FixedDrive tmpDriveInfo in ValsavanDriveInfoManager.DriveList)
                {
                    // Directory.GetDirectoryRoot gives a root such as "C:\" for the system folder;
                    // this match is case sensitive, unlike the one in GetDriveInfo.
                    if (tmpDriveInfo.RootDirectory.Equals(Directory.GetDirectoryRoot(Environment.SystemDirectory)))
                    {
                        driveInfo = tmpDriveInfo;
                        break;
                    }
                }
            }
            else
            {
                driveInfo = ValsavanDriveInfoManager.GetDriveInfo(burnLocation);
            }
            string allocatedString = Settings.Registry.HardDriveSpaceAllocated;
            // The allocation setting is read from the text before its first space as a whole
            // number, so "20 GB" gives 20; a non-numeric first token makes Convert.ToInt32 throw
            // FormatException.
            float fmin = (String.IsNullOrEmpty(allocatedString) ? Settings.RequiredSpaceFor1Disc : Convert.ToInt32(allocatedString.Split(' ')[0]));
            spaceRequired += Settings.RequiredSpaceFor1Disc;
            // Suppose the caller passes 3, one disc needs 5 and the allocation is 20: the sum 3 +
            // 5 = 8 is raised to 20.
            spaceRequired = (spaceRequired > fmin ? spaceRequired : fmin);

            // A burn location with no matching drive has no room.
            if (driveInfo == null)
                return false;
            // Strictly greater: free space equal to the requirement fails.
            result = driveInfo.TotalFreeSpaceGB > spaceRequired;

            UTrace.TraceOut.Info("ValsavanDriveInfoManager::CheckDiskSpace(), available space: {0:F2}, required space {1:F2}", driveInfo.TotalFreeSpaceGB, spaceRequired);
            return result;
       }
    }
}
