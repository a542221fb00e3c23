using System.Text;

namespace WindowsInitiate.FileSystem
{
    /// <summary>
    /// Reads the superblock at a partition's first sector and decides whether it holds XFS, whose
    /// fields are big-endian; FindFileSystem is true only when every check passes.
    /// </summary>
    public class XFS
    {
        public bool FindFileSystem;

        public XFS(SectorReader objSectorReader, int verbose, long offset, ref PartitionInfo pInfo, long PartitionSize)
        {
            FindFileSystem = check_XFS(objSectorReader, offset, ref pInfo, PartitionSize) == 0;
        }

        int check_XFS(SectorReader objSectorReader, long offset, ref PartitionInfo pInfo, long PartitionSize)
        {
            byte[] buff = objSectorReader.ReadSector(offset, 1);
            if (buff == null) return 1;
            return test_XFS(buff, PartitionSize, ref pInfo);
        }

        static ulong BigEndian(byte[] block, int index, int length)
        {
            ulong value = 0;
            for (int i = 0; i < length; i++)
                value = (value << 8) | block[index + i];
            return value;
        }

        /// <summary>
        /// Returns 0 when the superblock passes every check, otherwise the number of the first
        /// check that failed, from 1 to 3.
        /// </summary>
        int test_XFS(byte[] sb, long pSize, ref PartitionInfo pInfo)
        {
            if (Encoding.ASCII.GetString(sb, 0, 4) != "XFSB")
                return 1;
            ulong blockSize = BigEndian(sb, 4, 4);
            if (blockSize == 0 || (blockSize & (blockSize - 1)) != 0)
                return 2;
            // sb_dblocks, the number of data blocks, sizes the volume.
            if ((decimal)BigEndian(sb, 8, 8) * blockSize > pSize)
                return 3;
            pInfo.FileSystem = "XFS";
            return 0;
        }
    }
}
