using System;
using System.Text;

namespace WindowsInitiate.FileSystem
{
    /// <summary>
    /// Reads the boot sector at a partition's first sector and decides whether it holds NTFS;
    /// FindFileSystem is true only when every check passes.
    /// </summary>
    public class NTFS
    {
        public bool FindFileSystem;

        public NTFS(SectorReader objSectorReader, int verbose, long offset, ref PartitionInfo pInfo, long PartitionSize)
        {
            FindFileSystem = check_NTFS(objSectorReader, offset, ref pInfo, PartitionSize) == 0;
        }

        int check_NTFS(SectorReader objSectorReader, long offset, ref PartitionInfo pInfo, long PartitionSize)
        {
            byte[] buff = objSectorReader.ReadSector(offset, 1);
            if (buff == null) return 1;
            return test_NTFS(buff, PartitionSize, ref pInfo);
        }

        /// <summary>
        /// Returns 0 when the boot sector passes every check, otherwise the number of the first
        /// check that failed, from 1 to 5.
        /// </summary>
        int test_NTFS(byte[] boot, long pSize, ref PartitionInfo pInfo)
        {
            if (Encoding.ASCII.GetString(boot, 3, 8) != "NTFS    ")
                return 1;
            if (boot[510] != 0x55 || boot[511] != 0xAA)
                return 2;
            int bytesPerSector = BitConverter.ToUInt16(boot, 11);
            if (bytesPerSector == 0 || (bytesPerSector & (bytesPerSector - 1)) != 0)
                return 3;
            int sectorsPerCluster = boot[13];
            if (sectorsPerCluster == 0 || (sectorsPerCluster & (sectorsPerCluster - 1)) != 0)
                return 4;
            // The total sector count at byte 40 sizes the volume.
            if ((decimal)BitConverter.ToUInt64(boot, 40) * bytesPerSector > pSize)
                return 5;
            pInfo.FileSystem = "NTFS";
            return 0;
        }
    }
}
