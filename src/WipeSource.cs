/*
 * Holds the current wipe settings and the selected partition and drive in static fields that any
 * code can read and write. The static constructor sets the defaults and creates empty info
 * objects. Initiaize restores only the four enum settings and keeps the partition and drive
 * objects.
 */
namespace WindowsInitiate
{
    public class WipeSource
    {
        public static WipeMode CurrentWipeMode;
        public static WipeTask CurrentWipeTask;
        public static EditRange CurrentEditRange;
        public static PartitionInfo PartitionInfo;
        public static FullDriveInfo DriveInfo;
        public static WipeType CurrentWipeType;

        static WipeSource()
        {
           CurrentWipeMode = WipeMode.None;
           CurrentWipeTask = WipeTask.WipeFull;
           CurrentEditRange = EditRange.Default;
           CurrentWipeType = WipeType.Forward;
           PartitionInfo = new PartitionInfo();
           DriveInfo = new FullDriveInfo();
        }

        public static void Initiaize()
        {
            CurrentWipeMode = WipeMode.None;
            CurrentWipeTask = WipeTask.WipeFull;
            CurrentEditRange = EditRange.Default;
            CurrentWipeType = WipeType.Forward;
            
        }
    
    }
}
