/*
 * Stand-in for the Brarozo.IfxLite disk drive helper: finds a fixed drive with enough free space
 * and writes a dump of every drive the machine shows.
 */
using System.IO;
using System.Linq;
using System.Text;

namespace Brarozo.IfxLite.DiskDriveInfo
{
    public static class DiskDriveHelperFactory
    {
        public static DiskDriveHelper_Impl Helper { get; } = new DiskDriveHelper_Impl();
    }

    public class DiskDriveHelper_Impl
    {
        public DiskDriveInfoReader Info { get; } = new DiskDriveInfoReader();

        public static StringBuilder ExtendedDriveDump(StringBuilder sb)
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                sb.AppendFormat("Drive [{0}] type [{1}]", drive.Name, drive.DriveType);
                if (drive.IsReady)
                {
                    sb.AppendFormat(" format [{0}] free [{1:N0}] of [{2:N0}] bytes", drive.DriveFormat, drive.AvailableFreeSpace, drive.TotalSize);
                }
                sb.AppendLine();
            }
            return sb;
        }
    }

    public class DiskDriveInfoReader
    {
        /// <summary>
        /// The root of the first ready fixed drive with at least minFreeBytes free, or an empty
        /// string when none has.
        /// </summary>
        public string GetDefaultFixedDriveLetter(long minFreeBytes)
        {
            var drive = DriveInfo.GetDrives().FirstOrDefault(d => d.DriveType == DriveType.Fixed && d.IsReady && d.AvailableFreeSpace >= minFreeBytes);
            return drive == null ? string.Empty : drive.Name;
        }
    }
}
