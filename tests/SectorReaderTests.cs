/*
 * Drives SectorReader against plain files named like physical drives, which each test shapes with
 * shell commands through Devices.Run and checks independently with Devices.Read. The tests cover
 * reads and writes at sector offsets with an optional sector shift, clearing the boot record,
 * failure on a missing or disposed device, and writing signed bytes to a plain file. They also
 * check that the static drive queries leave no file descriptor open.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace WindowsInitiate.Tests
{
    /// <summary>
    /// Raw sector access through SectorReader, on disk images of the stand-in machine.
    /// </summary>
    public class SectorReaderTests
    {
        /// <summary>
        /// Builds count sectors of 512 bytes following the pattern i * 7 + seed, wrapped modulo
        /// 256. Different seeds give different buffers, so data read from the wrong place is
        /// unlikely to match.
        /// </summary>
        private static byte[] Sectors(int count, byte seed)
        {
            return Enumerable.Range(0, count * 512).Select(i => (byte)(i * 7 + seed)).ToArray();
        }

        [Fact]
        public void SectorsWrittenReadBackAndTheDriveReportsItsSize()
        {
            using (var devices = new Devices())
            {
                // truncate creates a 1 MiB file, which is 2048 sectors of 512 bytes.
                devices.Run("truncate -s 1M PhysicalDrive0");
                var reader = new SectorReader("PhysicalDrive0");
                // The second argument shifts every sector number by 4, so shifted sector 1 is
                // absolute sector 5 and shifted sector 10 is absolute sector 14.
                var shifted = new SectorReader("PhysicalDrive0", 4);
                byte[] first = Sectors(2, 1), second = Sectors(3, 2);

                // WriteSector returns the number of bytes written: 2 × 512 = 1024 here and 3 × 512
                // = 1536 below.
                Assert.Equal(1024, reader.WriteSector(5, first));
                Assert.Equal(1536, shifted.WriteSector(10, second));

                Assert.Equal(first, reader.ReadSector(5, 2));
                // Cross-reads through the other reader confirm the shift in both directions.
                Assert.Equal(first, shifted.ReadSector(1, 2));
                Assert.Equal(second, reader.ReadSector(14, 3));
                // Reading the file directly at 5 × 512 = 2560 shows the data landed at the
                // absolute offset.
                Assert.Equal(first, devices.Read("PhysicalDrive0", 5 * 512, 1024));
                reader.Dispose();
                shifted.Dispose();

                var drive = new FullDriveInfo();
                // The size comes back as text in bytes, and 1048576 / 512 gives the 2048 sectors.
                SectorReader.GetDriveInfo(0, ref drive);
                Assert.Equal("1048576", drive.Size);
                Assert.Equal(2048, drive.TotalNumberOfSector);
                Assert.Equal("512", drive.BytesPerSector);
            }
        }

        [Fact]
        public void CleaningTheDestinationZeroesOnlyItsBootRecord()
        {
            using (var devices = new Devices())
            {
                // sfdisk writes a partition table into sector 0 with one partition starting at
                // sector 2048, so the boot record is nonzero before the clean.
                devices.Run("truncate -s 10M PhysicalDrive0 && echo 'start=2048, type=83' | sfdisk -q PhysicalDrive0");
                var reader = new SectorReader("PhysicalDrive0");
                // Sector 1 gets a known pattern to show that the clean stops at sector 0.
                reader.WriteSector(1, Sectors(1, 9));

                reader.RemoveDestinationDrivePartition();

                // new byte[512] is an all-zero sector.
                Assert.Equal(new byte[512], reader.ReadSector(0, 1));
                Assert.Equal(Sectors(1, 9), reader.ReadSector(1, 1));
                reader.Dispose();
            }
        }

        [Fact]
        public void AMissingOrDisposedDeviceFailsEveryReadAndWrite()
        {
            using (var devices = new Devices())
            {
                devices.Run("truncate -s 1M PhysicalDrive3");
                // No PhysicalDrive7 file exists, yet construction succeeds. The failure only shows
                // on use, as a null read and a -1 write.
                var missing = new SectorReader("PhysicalDrive7");
                Assert.Null(missing.ReadSector(0, 1));
                Assert.Equal(-1, missing.WriteSector(0, new byte[512]));

                var disposed = new SectorReader("PhysicalDrive3");
                // This read succeeds first, which shows that the later null comes from Dispose
                // rather than from the device.
                Assert.NotNull(disposed.ReadSector(0, 1));
                disposed.Dispose();
                Assert.Null(disposed.ReadSector(0, 1));
                Assert.Equal(-1, disposed.WriteSector(0, new byte[512]));
            }
        }

        [Fact]
        public void AFileReaderWritesSignedSectors()
        {
            using (var devices = new Devices())
            {
                string path = Path.Combine(devices.Folder, "image");
                // The true argument makes the reader treat its first argument as a file path.
                var writer = new SectorReader(path, true);
                // Casting each byte to sbyte keeps its bit pattern, so the file must end up
                // holding the unsigned sector bytes.
                sbyte[] sector = Sectors(1, 3).Select(b => (sbyte)b).ToArray();

                Assert.Equal(512, writer.WriteSector(0, sector));
                writer.Dispose();
                Assert.Equal(Sectors(1, 3), devices.Read("image", 0, 512));
            }
        }

        [Fact]
        public void TheDriveQueriesCloseTheDrivesTheyOpen()
        {
            using (var devices = new Devices())
            {
                devices.Run("truncate -s 1M PhysicalDrive3");
                var drive = new FullDriveInfo();
                int partitionNumber = -1, driveNumber = -1;
                // Each static query is given only a drive number or name and opens the drive
                // itself.
                SectorReader.GetDriveInfo(3, ref drive);
                SectorReader.GetDriveSize(3);
                SectorReader.GetSerialNumneber(3);
                SectorReader.GetPartitionNumber("PhysicalDrive3", ref partitionNumber, ref driveNumber);

                // The leading ! inverts grep's result, so the command fails if any descriptor of
                // this process under /proc still points at PhysicalDrive3.
                devices.Run("! ls -l /proc/" + Process.GetCurrentProcess().Id + "/fd | grep PhysicalDrive3");
            }
        }

        [Fact]
        public void TheDeviceNumberQueryGivesTheDiskAndItsPartition()
        {
            using (var devices = new Devices())
            {
                devices.Run("truncate -s 1M PhysicalDrive3");
                int partitionNumber = -1, driveNumber = -1;
                // For a whole-drive file the query reports partition 0 and drive 3.
                Assert.True(SectorReader.GetPartitionNumber("PhysicalDrive3", ref partitionNumber, ref driveNumber));
                Assert.Equal(new[] { 0, 3 }, new[] { partitionNumber, driveNumber });
            }
        }
    }
}
