/*
 * Round-trips the records the program saves through StructToBuffer: a drive record with its
 * partitions, a cloning report built from the static CloningInformation lists, and the wipe state
 * that WipeSource.Initiaize resets. The report tests fill the static lists, serialize them behind
 * a ReportSaveData header into a stream, empty the lists with Reset and then read the stream back.
 * The results therefore depend on that order and on no other code touching those statics in
 * between.
 */
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using LogReport;
using Xunit;

namespace WindowsInitiate.Tests
{
    /// <summary>
    /// The records that cloning and wiping save, through StructToBuffer as the program calls it.
    /// </summary>
    public class StructToBufferTests
    {
        /// <summary>
        /// Builds one 40960-sector partition (20 MB at 512 bytes per sector) whose table entry
        /// repeats the start sector as a uint, so both copies of the start must survive the round
        /// trip.
        /// </summary>
        private static PartitionInfo Partition(int number, long start)
        {
            return new PartitionInfo
            {
                MBRValue = new PartitionEntry { Ptype = 6, RelativeSector = (uint)start, SectorCount = 40960 },
                PartitionNumber = number, StartSector = start, SectorInPartition = 40960, BytesPerSector = 512,
                CureentPartitionName = "Partition " + number, VolumeLabel = "", FileSystem = "[FAT16]",
                PartitionSize = "20 MB", TotalByte = 40960 * 512, Type = 6, ParentDrive = 1, ParentDriveName = "Disk(1)"
            };
        }

        [Fact]
        public void SourceDriveRecordWithItsPartitionsReadsBackWhole()
        {
            // Sizes and geometry are strings, while TotalNumberOfSector is numeric: 52428800 / 512
            // = 102400 sectors.
            var drive = new FullDriveInfo
            {
                MediaType = "FixedMedia", Model = "PhysicalDrive1", SerialNumber = "0BADF00D", Size = "52428800", Index = 1,
                TotalCylinders = "3", BytesPerSector = "512", SectorsPerTrack = "63", TracksPerCylinder = "255",
                InterfaceType = "IDE", Signature = @"IDE\DISKPhysicalDrive1\0BADF00D", TotalNumberOfSector = 102400
            };
            var partitions = new ArrayList { Partition(1, 2048), Partition(2, 81920), Partition(3, 163840) };

            // The drive and its partition list are packed into one byte block and read back as a
            // different type that holds the partitions as an array.
            byte[] block = StructToBuffer.StructureToByteArray(new SaveFullDriveInfoForFile { SaveDriveInfo = drive, LogicalDrive = partitions });
            GetFullDriveInfoForFile back = StructToBuffer.GetFullDriveInfoForFile(block);

            Assert.Equal(drive, back.SaveDriveInfo);
            // The ArrayList is converted to a typed array so it compares element by element, in
            // order, with the array read back.
            Assert.Equal((PartitionInfo[])partitions.ToArray(typeof(PartitionInfo)), back.LogicalDrive);
        }

        [Fact]
        public void CloningReportReadsBackEverySection()
        {
            // Reset empties the shared static lists so entries left by another test cannot enter
            // the report.
            CloningInformation.Reset();
            CloningInformation.BadSectorInfo.AddRange(new object[]
            {
                new GetBadSectorInformation { SourceSectorNumber = 7, DestinationSectorNumber = 70, IsComplete = true },
                new GetBadSectorInformation { SourceSectorNumber = 9, DestinationSectorNumber = 90 }
            });
            CloningInformation.JumpInfo.AddRange(new object[]
            {
                new GetJumpInformation { SourceSatringSector = 100, SourceEndingSector = 200, TotalNumberOfSectorClone = 101, CurrentCloneCycle = CloningCycle.SecondCycle, IsComplete = true },
                new GetJumpInformation { SourceSatringSector = 300, CurrentCloneType = new CloneType { CurrentMode = CMode.Backward, CurrentType = CType.DamageHead }, IsZeroFilled = true }
            });
            CloningInformation.LogInfo.AddRange(new object[]
            {
                new SaveSectorRange { StartingSector = 1, EndingSector = 5, IsComplete = true },
                new SaveSectorRange { StartingSector = 6, EndingSector = 8, IsZeroFilled = true, JumpMode = CMode.Backward }
            });
            // The lists are copied to arrays before the write so the reference values survive the
            // Reset that follows.
            object[] bad = CloningInformation.BadSectorInfo.ToArray(), jumps = CloningInformation.JumpInfo.ToArray(), log = CloningInformation.LogInfo.ToArray();
            var stream = new MemoryStream();
            // A fresh ReprotGUIValue is passed, so whatever reaches the stream comes from the
            // static lists.
            StructToBuffer.StructureToByteArray(new ReprotGUIValue(), ref stream);
            // Emptying the lists before the read means anything found in them afterwards was
            // reloaded from the stream.
            CloningInformation.Reset();

            // Reading the header also refills the static lists as a side effect.
            ReportSaveData header = StructToBuffer.GetReprotGUIValue(stream.ToArray());

            Assert.True(header.isBadSectorInformation && header.isJumpInformation && header.isLogInformation);
            // Each size is an entry count, which is two per section here.
            Assert.Equal(new uint[] { 2, 2, 2 }, new[] { header.sizeBadSectorInformation, header.sizeJumpInformation, header.sizeLogInformation });
            Assert.Equal(bad, CloningInformation.BadSectorInfo.ToArray());
            Assert.Equal(jumps, CloningInformation.JumpInfo.ToArray());
            Assert.Equal(log, CloningInformation.LogInfo.ToArray());
        }

        [Fact]
        public void EmptySectionsAreNotWrittenAndTheirListsAreLeftAsTheyWere()
        {
            CloningInformation.Reset();
            CloningInformation.JumpInfo.Add(new GetJumpInformation { SourceSatringSector = 5 });
            var stream = new MemoryStream();
            StructToBuffer.StructureToByteArray(new ReprotGUIValue(), ref stream);
            // Only the header and one jump entry are written, so the empty bad-sector and log
            // sections add no bytes.
            Assert.Equal(Marshal.SizeOf(typeof(ReportSaveData)) + Marshal.SizeOf(typeof(GetJumpInformation)), stream.Length);

            // The list is replaced by a new one holding a single entry. Because the bad-sector
            // section is absent, the read must leave this very reference in place.
            ArrayList kept = CloningInformation.BadSectorInfo = new ArrayList { new GetBadSectorInformation { SourceSectorNumber = 3 } };
            ReportSaveData header = StructToBuffer.GetReprotGUIValue(stream.ToArray());

            Assert.False(header.isBadSectorInformation || header.isLogInformation);
            Assert.True(header.isJumpInformation);
            Assert.Same(kept, CloningInformation.BadSectorInfo);
        }

        [Fact]
        public void WipeInitiaizeRestoresTheModesAndKeepsTheSource()
        {
            WipeSource.PartitionInfo = Partition(2, 81920);
            WipeSource.DriveInfo = new FullDriveInfo { Model = "PhysicalDrive1", Index = 1 };
            // The casts set non-default modes, so the reset is checked from values it actually has
            // to change.
            WipeSource.CurrentWipeMode = (WipeMode)3;
            WipeSource.CurrentWipeTask = (WipeTask)2;
            WipeSource.CurrentEditRange = EditRange.Edit;
            WipeSource.CurrentWipeType = (WipeType)1;

            // Initiaize returns the four mode fields to their defaults but leaves the chosen
            // partition and drive untouched.
            WipeSource.Initiaize();

            Assert.Equal(WipeMode.None, WipeSource.CurrentWipeMode);
            Assert.Equal(WipeTask.WipeFull, WipeSource.CurrentWipeTask);
            Assert.Equal(EditRange.Default, WipeSource.CurrentEditRange);
            Assert.Equal(WipeType.Forward, WipeSource.CurrentWipeType);
            Assert.Equal(Partition(2, 81920), WipeSource.PartitionInfo);
            Assert.Equal("PhysicalDrive1", WipeSource.DriveInfo.Model);
        }
    }
}
