/*
 * Makes a sparse image named partition in a temporary devices folder with a real formatting tool,
 * then asks GetFileSystemValue for its label from sector 0 over a given sector count. One set of
 * cases expects each supported file system by name. Another reads the ext2 superblock fields
 * directly. A third corrupts a single byte a detector checks and expects Unknown, and a fourth
 * claims a partition half the image's size, so the volume's recorded size no longer fits.
 */
using System;
using System.IO;
using Xunit;

namespace WindowsInitiate.Tests
{
    /// <summary>
    /// File-system detection through GetFileSystemValue, as the partition list calls it, on
    /// partitions made by the real tools in sparse image files.
    /// </summary>
    public class FileSystemTests
    {
        /// <summary>
        /// Start sector 0, since the image holds the partition alone; the sector count is the size
        /// the detectors compare the volume against.
        /// </summary>
        private static string Detect(long sectors)
        {
            string fileSystem = "";
            var reader = new SectorReader("partition");
            SystemPartition.GetFileSystemValue(reader, ref fileSystem, 0, sectors);
            reader.Dispose();
            return fileSystem;
        }

        private static long Make(Devices devices, int megabytes, string mkfs)
        {
            devices.Run("truncate -s " + megabytes + "M partition" + (mkfs == "" ? "" : " && " + mkfs + " partition"));
            // Sectors of 512 bytes: 64 MiB gives 64 × 2048 = 131072.
            return megabytes * 2048L;
        }

        /// <summary>
        /// The ext4 case made without extent, 64bit and flex_bg must still read as EXT4, and NTFS
        /// is also tried at 5120 MiB, or 10485760 sectors.
        /// </summary>
        [Theory]
        [InlineData(64, "mkfs.fat -F 12", "[FAT12]")]
        [InlineData(64, "mkfs.fat -F 16", "[FAT16]")]
        [InlineData(64, "mkfs.fat -F 32", "[FAT32]")]
        [InlineData(64, "mke2fs -q -F -t ext2", "[EXT2]")]
        [InlineData(64, "mke2fs -q -F -t ext3", "[EXT3]")]
        [InlineData(64, "mke2fs -q -F -t ext4", "[EXT4]")]
        [InlineData(64, "mke2fs -q -F -t ext4 -O ^extent,^64bit,^flex_bg", "[EXT4]")]
        [InlineData(64, "mkntfs -F -Q -q", "[NTFS]")]
        [InlineData(5120, "mkntfs -F -Q -q", "[NTFS]")]
        [InlineData(64, "mkfs.jfs -q", "[JFS]")]
        [InlineData(300, "mkfs.xfs -q", "[XFS]")]
        [InlineData(64, "mkreiserfs -q -f", "[ReiserFS]")]
        [InlineData(64, "", "[Unknown]")]
        public void EachFileSystemIsFoundByName(int megabytes, string mkfs, string expected)
        {
            using (var devices = new Devices())
            {
                long sectors = Make(devices, megabytes, mkfs);
                Assert.Equal(expected, Detect(sectors));
            }
        }

        [Fact]
        public void TheExt2SuperblockIsReadAtItsOwnOffsets()
        {
            using (var devices = new Devices())
            {
                Make(devices, 64, "mke2fs -q -F -t ext4 -L Volume -M /mnt/point -U 0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0");
                devices.Run("TZ=UTC tune2fs -i 1d -T 20200102 partition");
                // The superblock starts 1024 bytes into the volume and is 1024 bytes long.
                var superblock = new FileSystem.ext2_super_block(devices.Read("partition", 1024, 1024));
                Assert.Equal("Volume", new string(superblock.s_volume_name).TrimEnd('\0'));
                Assert.Equal("/mnt/point", new string(superblock.s_last_mounted).TrimEnd('\0'));
                Assert.Equal("0F-1E-2D-3C-4B-5A-69-78-87-96-A5-B4-C3-D2-E1-F0", BitConverter.ToString(superblock.s_uuid));
                // -i 1d gives 86400 seconds, and the -T time, taken in UTC, gives 1577923200.
                Assert.Equal(new uint[] { 1577923200, 86400, 0, 1, 11 }, new[] { superblock.s_lastcheck,
                    superblock.s_checkinterval, superblock.s_creator_os, superblock.s_rev_level, superblock.s_first_ino });
            }
        }

        /// <summary>
        /// Each byte breaks one check: FAT's jump byte or field sizes, NTFS's OEM name, or the last
        /// letter of JFS1 and XFSB. For ReiserFS it is byte 5 of the magic at 52, which spoils all
        /// three accepted strings.
        /// </summary>
        [Theory]
        [InlineData(64, "mkfs.fat -F 16", 0, 0x00)]          // jump byte
        [InlineData(64, "mkfs.fat -F 16", 12, 0x04)]         // 1024-byte sectors
        [InlineData(64, "mkfs.fat -F 16", 13, 0x03)]         // 3 sectors per cluster
        [InlineData(64, "mkntfs -F -Q -q", 3, 'M')]
        [InlineData(64, "mkfs.jfs -q", 32768 + 3, '2')]
        [InlineData(300, "mkfs.xfs -q", 3, 'A')]
        [InlineData(64, "mkreiserfs -q -f", 65536 + 52 + 5, '9')]
        public void AChangedByteIsRefused(int megabytes, string mkfs, int offset, int value)
        {
            using (var devices = new Devices())
            {
                long sectors = Make(devices, megabytes, mkfs);
                // OpenWrite does not truncate, so only the one byte changes.
                using (FileStream image = File.OpenWrite(Path.Combine(devices.Folder, "partition")))
                {
                    image.Seek(offset, SeekOrigin.Begin);
                    image.WriteByte((byte)value);
                }
                Assert.Equal("[Unknown]", Detect(sectors));
            }
        }

        [Theory]
        [InlineData(64, "mkntfs -F -Q -q")]
        [InlineData(64, "mkfs.jfs -q")]
        [InlineData(300, "mkfs.xfs -q")]
        public void AVolumeLargerThanItsPartitionIsRefused(int megabytes, string mkfs)
        {
            using (var devices = new Devices())
            {
                long sectors = Make(devices, megabytes, mkfs);
                // With half the sectors, a 64 MiB volume is told 65536 sectors while it records
                // twice that size, so the size check fails.
                Assert.Equal("[Unknown]", Detect(sectors / 2));
            }
        }
    }
}
