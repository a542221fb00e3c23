/*
 * Recognises an ext2, ext3 or ext4 volume from its superblock and records which variant it is in
 * the partition's information. The constructor reads the superblock. test_EXT2 runs a fixed series
 * of sanity checks on it and picks the variant from its feature flags. set_EXT2_info then marks
 * ext4-flagged volumes in the volume label. The parsed superblock lives in sb, which every feature
 * helper reads, so it must be set before any of them runs, and FindFileSystem ends true only when
 * every check passed.
 */
namespace WindowsInitiate.FileSystem
{
    public class Ext2
    {
        public bool FindFileSystem;
        /// <summary>
        /// Parsed superblock shared by the feature helpers and both test methods; check_EXT2
        /// assigns it before anything reads it.
        /// </summary>
        private ext2_super_block sb;
        private int EXT2_SUPERBLOCK_SIZE = 1024;
        private int EXT2_SUPER_MAGIC = 0xEF53;
        private int EXT2_MIN_BLOCK;
        private int EXT2_MIN_BLOCK_SIZE = 1024;
        private int EXT2_MAX_BLOCK_SIZE = 8192;
        private int EXT2_MIN_BLOCK_LOG_SIZE = 10;

        private int EXT2_VALID_FS = 1;
        private int EXT2_ERROR_FS = 2;

        private int EXT2_ERRORS_CONTINUE = 1;
        private int EXT2_ERRORS_RO = 2;
        private int EXT2_ERRORS_PANIC = 3;
        private int EXT2_ERRORS_DEFAULT;

        const int EXT2_FEATURE_COMPAT_DIR_PREALLOC = 0x0001;
        const int EXT2_FEATURE_COMPAT_IMAGIC_INODES = 0x0002;
        const byte EXT3_FEATURE_COMPAT_HAS_JOURNAL = 0x0004;
        const int EXT2_FEATURE_COMPAT_EXT_ATTR = 0x0008;
        const int EXT2_FEATURE_COMPAT_RESIZE_INO = 0x0010;
        const int EXT2_FEATURE_COMPAT_DIR_INDEX = 0x0020;
        const int EXT2_FEATURE_COMPAT_LAZY_BG = 0x0040;
        const uint EXT2_FEATURE_COMPAT_ANY = 0xffffffff;

        const int EXT2_FEATURE_RO_COMPAT_SPARSE_SUPER = 0x0001;
        const int EXT2_FEATURE_RO_COMPAT_LARGE_FILE = 0x0002;
        const byte EXT4_FEATURE_RO_COMPAT_HUGE_FILE = 0x0008;
        const byte EXT4_FEATURE_RO_COMPAT_GDT_CSUM = 0x0010;
        const byte EXT4_FEATURE_RO_COMPAT_DIR_NLINK = 0x0020;
        const byte EXT4_FEATURE_RO_COMPAT_EXTRA_ISIZE = 0x0040;
        const uint EXT2_FEATURE_RO_COMPAT_ANY = 0xffffffff;

        const int EXT2_FEATURE_INCOMPAT_COMPRESSION = 0x0001;
        const int EXT2_FEATURE_INCOMPAT_FILETYPE = 0x0002;
        const int EXT3_FEATURE_INCOMPAT_RECOVER = 0x0004;
        const int EXT3_FEATURE_INCOMPAT_JOURNAL_DEV = 0x0008;
        const int EXT2_FEATURE_INCOMPAT_META_BG = 0x0010;
        const int EXT3_FEATURE_INCOMPAT_EXTENTS = 0x0040;
        const byte EXT4_FEATURE_INCOMPAT_64BIT = 0x0080;
        const int EXT4_FEATURE_INCOMPAT_MMP = 0x0100;
        const uint EXT2_FEATURE_INCOMPAT_ANY = 0xffffffff;

        /// <summary>
        /// Returns the compat flags ANDed with the mask, so any nonzero result means at least one
        /// masked feature is present.
        /// </summary>
        private int EXT2_HAS_COMPAT_FEATURE(byte mask)
        {
            return ((int)sb.s_feature_compat & mask);
        }

        private int EXT2_HAS_RO_COMPAT_FEATURE(byte mask)
        {
            return ((int)sb.s_feature_ro_compat & mask);
        }

        /// <summary>
        /// Takes an int mask rather than a byte because EXT4_FEATURE_INCOMPAT_MMP is 0x0100, which
        /// would not fit in a byte.
        /// </summary>
        private int EXT2_HAS_INCOMPAT_FEATURE(int mask)
        {
            return ((int)sb.s_feature_incompat & mask);
        }

        public Ext2(SectorReader objSectorReader, int verbose, long offset, ref PartitionInfo pInfo, long PartitionSize)
        {
            // Any nonzero status from check_EXT2 leaves FindFileSystem false.
            FindFileSystem = check_EXT2(objSectorReader, verbose, offset, ref pInfo, PartitionSize) == 0;
        }

        int check_EXT2(SectorReader objSectorReader, int verbose, long offset, ref PartitionInfo pInfo, long PartitionSize)
        {
            // Reads two sectors starting two sectors into the partition; with 512-byte sectors
            // this is the 1024 bytes at byte 1024, where ext2 keeps its superblock.
            byte[] buff = objSectorReader.ReadSector(offset + 2, 2);
            // A failed read is reported as no file system rather than as an error.
            if (buff == null) return 1;
            sb = new ext2_super_block(buff);
            // The detailed status from test_EXT2 is collapsed to 1 here, so callers learn only
            // pass or fail.
            if (test_EXT2(PartitionSize, ref pInfo) != 0)
            {
                return 1;
            }
            set_EXT2_info(pInfo, verbose);
            return 0;
        }

        int set_EXT2_info(PartitionInfo partition, int verbose)
        {
            // Uses the same ext4 feature test as test_EXT2, so the label is set exactly when
            // FileSystem became EXT4.
            if (EXT2_HAS_RO_COMPAT_FEATURE(EXT4_FEATURE_RO_COMPAT_HUGE_FILE) != 0 ||
                EXT2_HAS_RO_COMPAT_FEATURE(EXT4_FEATURE_RO_COMPAT_GDT_CSUM) != 0 ||
                EXT2_HAS_RO_COMPAT_FEATURE(EXT4_FEATURE_RO_COMPAT_DIR_NLINK) != 0 ||
                EXT2_HAS_RO_COMPAT_FEATURE(EXT4_FEATURE_RO_COMPAT_EXTRA_ISIZE) != 0 ||
                EXT2_HAS_INCOMPAT_FEATURE(EXT4_FEATURE_INCOMPAT_64BIT) != 0 ||
                EXT2_HAS_INCOMPAT_FEATURE(EXT4_FEATURE_INCOMPAT_MMP) != 0)
                partition.VolumeLabel = "Ext4";
            return 0;
        }

        int test_EXT2(long pSize, ref PartitionInfo pInfo)
        {
            // Set first so that any early return leaves the partition reported as unknown.
            pInfo.FileSystem = "unknown";
            if (!(sb.s_magic == EXT2_SUPER_MAGIC))
            {
                return 1;
            }

            // Free counts must be strictly below the totals; for example, 100 free of 100 blocks
            // returns 2.
            if (!(sb.s_free_blocks_count < sb.s_blocks_count))
            {
                return 2;
            }

            if (!(sb.s_free_inodes_count < sb.s_inodes_count))
            {
                return 3;
            }

            // s_errors must be zero or one of the three known error behaviours.
            if (!(sb.s_errors == 0 || sb.s_errors == EXT2_ERRORS_CONTINUE ||
                      sb.s_errors == EXT2_ERRORS_RO ||
                      sb.s_errors == EXT2_ERRORS_PANIC))
            {
                return 4;
            }

            // Only the valid and error bits may be set: a state of 3 passes, while 4 carries an
            // unknown bit and returns 5.
            if ((sb.s_state & ~(EXT2_VALID_FS | EXT2_ERROR_FS)) != 0)
            {
                return 5;
            }

            if (!(sb.s_blocks_count != 0))
            {
                return 6;
            }

            // Block size is 1024 shifted left by this value, so 3 gives 8192, the largest size
            // accepted here.
            if (sb.s_log_block_size > 3)
            {
                return 7;
            }

            // Ext4 flags are tested first, so an ext4 volume that also has a journal is still
            // reported as EXT4; the journal flag alone means EXT3.
            if (EXT2_HAS_RO_COMPAT_FEATURE(EXT4_FEATURE_RO_COMPAT_HUGE_FILE) != 0 ||
                EXT2_HAS_RO_COMPAT_FEATURE(EXT4_FEATURE_RO_COMPAT_GDT_CSUM) != 0 ||
                EXT2_HAS_RO_COMPAT_FEATURE(EXT4_FEATURE_RO_COMPAT_DIR_NLINK) != 0 ||
                EXT2_HAS_RO_COMPAT_FEATURE(EXT4_FEATURE_RO_COMPAT_EXTRA_ISIZE) != 0 ||
                EXT2_HAS_INCOMPAT_FEATURE(EXT4_FEATURE_INCOMPAT_64BIT) != 0 ||
                EXT2_HAS_INCOMPAT_FEATURE(EXT4_FEATURE_INCOMPAT_MMP) != 0)
            {
                pInfo.FileSystem = "EXT4";
            }
            else if (EXT2_HAS_COMPAT_FEATURE(EXT3_FEATURE_COMPAT_HAS_JOURNAL) != 0)
            {
                pInfo.FileSystem = "EXT3";
            }
            else
            {
                pInfo.FileSystem = "EXT2";
            }
            return 0;
        }
    }
}
