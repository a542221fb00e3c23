using System.Collections;

namespace WindowsInitiate
{
    /// <summary>
    /// Reads the partition tables of every drive in Initiate.AlHardDrives: the four entries of the
    /// boot record, and the chain of extended boot records behind an extended entry. plist holds
    /// one PartitionInfo for each partition found; unallocated space is not listed.
    /// </summary>
    public class GetPartitions
    {
        private const int TableOffset = 446;
        private const int EntrySize = 16;

        public ArrayList plist = new ArrayList();

        public GetPartitions()
        {
            foreach (FullDriveInfo drive in Initiate.AlHardDrives)
            {
                SectorReader reader = new SectorReader("PhysicalDrive" + drive.Index);
                int partitionNumber = 0;
                foreach (PartitionEntry entry in ReadTable(reader, 0))
                {
                    if (entry.Ptype == (byte)PartitionType.Extended || entry.Ptype == (byte)PartitionType.DOSX13X)
                    {
                        // Each extended boot record holds one logical partition, placed relative to
                        // that record, and a link to the next record, placed relative to the start
                        // of the extended partition.
                        long recordSector = entry.RelativeSector;
                        while (true)
                        {
                            PartitionEntry[] record = ReadTable(reader, recordSector);
                            if (record.Length == 0) break;
                            if (record[0].Ptype != 0)
                                Add(reader, drive, ++partitionNumber, record[0], recordSector + record[0].RelativeSector);
                            if (record[1].Ptype == 0) break;
                            recordSector = entry.RelativeSector + record[1].RelativeSector;
                        }
                    }
                    else if (entry.Ptype != 0)
                    {
                        Add(reader, drive, ++partitionNumber, entry, entry.RelativeSector);
                    }
                }
                reader.Dispose();
            }
        }

        /// <summary>
        /// The four entries of the boot record at the sector, or none when the sector cannot be read
        /// or does not end in 55 AA.
        /// </summary>
        private static PartitionEntry[] ReadTable(SectorReader reader, long sector)
        {
            byte[] buffer = reader.ReadSector(sector, 1);
            if (buffer == null || buffer[510] != 0x55 || buffer[511] != 0xAA)
                return new PartitionEntry[0];
            PartitionEntry[] entries = new PartitionEntry[4];
            for (int i = 0; i < entries.Length; i++)
            {
                byte[] entry = new byte[EntrySize];
                System.Buffer.BlockCopy(buffer, TableOffset + i * EntrySize, entry, 0, EntrySize);
                entries[i] = (PartitionEntry)StructToBuffer.ByteArrayToStructure(entry, new PartitionEntry());
            }
            return entries;
        }

        private void Add(SectorReader reader, FullDriveInfo drive, int partitionNumber, PartitionEntry entry, long startSector)
        {
            string fileSystem = "";
            SystemPartition.GetFileSystemValue(reader, ref fileSystem, (uint)startSector, entry.SectorCount);
            PartitionInfo partition = new PartitionInfo();
            partition.MBRValue = entry;
            partition.PartitionNumber = partitionNumber;
            partition.StartSector = startSector;
            partition.SectorInPartition = entry.SectorCount;
            partition.BytesPerSector = 512;
            partition.Type = entry.Ptype;
            partition.FileSystem = fileSystem;
            partition.CureentPartitionName = "Partition " + partitionNumber + "  " + fileSystem;
            partition.TotalByte = (long)entry.SectorCount * 512;
            partition.PartitionSize = Initiate.SetSizeOfPartation(partition.TotalByte);
            partition.ParentDrive = drive.Index;
            partition.ParentDriveName = drive.Model + "(" + drive.SerialNumber + ")";
            plist.Add(partition);
        }
    }
}
