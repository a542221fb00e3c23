using System.Text;

namespace WindowsInitiate.FileSystem
{
    /// <summary>
    /// Reads the superblock 64 KiB into a partition and decides whether it holds ReiserFS;
    /// FindFileSystem is true only when the check passes.
    /// </summary>
    public class ReiserFs
    {
        public bool FindFileSystem;
        private const int REISERFS_SUPER_SECTOR = 65536 / 512;

        public ReiserFs(SectorReader objSectorReader, int verbose, long offset, ref PartitionInfo pInfo, long PartitionSize)
        {
            FindFileSystem = check_ReiserFs(objSectorReader, offset, ref pInfo) == 0;
        }

        int check_ReiserFs(SectorReader objSectorReader, long offset, ref PartitionInfo pInfo)
        {
            byte[] buff = objSectorReader.ReadSector(offset + REISERFS_SUPER_SECTOR, 1);
            if (buff == null) return 1;
            return test_ReiserFs(buff, ref pInfo);
        }

        /// <summary>
        /// Returns 0 when byte 52 of the superblock holds one of the three magic strings, and 1
        /// otherwise.
        /// </summary>
        int test_ReiserFs(byte[] sb, ref PartitionInfo pInfo)
        {
            string magic = Encoding.ASCII.GetString(sb, 52, 9);
            if (!magic.StartsWith("ReIsErFs") && magic != "ReIsEr2Fs" && magic != "ReIsEr3Fs")
                return 1;
            pInfo.FileSystem = "ReiserFS";
            return 0;
        }
    }
}
