using System.Collections;
using System.Linq;
using Xunit;

namespace WindowsInitiate.Tests
{
    /// <summary>
    /// The rules by which FindUnallocatedArea lists free space between and after partitions; the
    /// reserve kept on each side is 63 sectors here.
    /// </summary>
    public class PartitionListTests
    {
        /// <summary>
        /// Lists the free areas found on a drive of the given sectors holding the given partitions,
        /// each as "start+count".
        /// </summary>
        private static string[] FreeAreas(long totalSectors, params long[] startsAndCounts)
        {
            Initiate.AlHardDrives = new ArrayList { new FullDriveInfo { Index = 0, Model = "Disk", SerialNumber = "1", Size = (totalSectors * 512).ToString() } };
            Initiate.PartitionList = new ArrayList();
            for (int i = 0; i < startsAndCounts.Length; i += 2)
                Initiate.PartitionList.Add(new PartitionInfo { StartSector = startsAndCounts[i], SectorInPartition = startsAndCounts[i + 1], FileSystem = "[FAT16]" });

            new SystemPartition().FindUnallocatedArea(0, totalSectors);

            return Initiate.PartitionList.Cast<PartitionInfo>().Where(partition => partition.CureentPartitionName == "Unallocated")
                .Select(partition => partition.StartSector + "+" + (partition.SectorInPartition + 1)).ToArray();
        }

        [Fact]
        public void AGapIsListedOnlyWhenOver16384SectorsBesideTheReserve()
        {
            // Gaps of 16384 + 127 + 1 and 16384 + 127 sectors, then a trailing gap of 16384 + 127.
            Assert.Equal(new[] { "3112+16385", "38135+16384" },
                         FreeAreas(38071 + 16511, 2048, 1000, 19560, 1000, 37071, 1000));
        }

        [Fact]
        public void ADriveWithNoPartitionsIsOneFreeAreaFromSectorZero()
        {
            Assert.Equal(new[] { "0+50000" }, FreeAreas(50000));
        }
    }
}
