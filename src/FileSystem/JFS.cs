using System;
using System.Text;

namespace WindowsInitiate.FileSystem
{
    /// <summary>
    /// Reads the superblock 32 KiB into a partition and decides whether it holds JFS;
    /// FindFileSystem is true only when every check passes.
    /// </summary>
    public class JFS
    {
        public bool FindFileSystem;
        private const int JFS_SUPER_SECTOR = 32768 / 512;

        public JFS(SectorReader objSectorReader, int verbose, long offset, ref PartitionInfo pInfo, long PartitionSize)
        {
            FindFileSystem = check_JFS(objSectorReader, offset, ref pInfo, PartitionSize) == 0;
        }

        int check_JFS(SectorReader objSectorReader, long offset, ref PartitionInfo pInfo, long PartitionSize)
        {
            byte[] buff = objSectorReader.ReadSector(offset + JFS_SUPER_SECTOR, 1);
            if (buff == null) return 1;
            return test_JFS(buff, PartitionSize, ref pInfo);
        }

        /// <summary>
        /// Returns 0 when the superblock passes every check, otherwise the number of the first
        /// check that failed, 1 or 2.
        /// </summary>
        int test_JFS(byte[] sb, long pSize, ref PartitionInfo pInfo)
        {
            if (Encoding.ASCII.GetString(sb, 0, 4) != "JFS1")
                return 1;
            // s_size counts physical blocks of s_pbsize bytes.
            if ((decimal)BitConverter.ToUInt64(sb, 8) * BitConverter.ToUInt32(sb, 24) > pSize)
                return 2;
            pInfo.FileSystem = "JFS";
            return 0;
        }
    }
}
