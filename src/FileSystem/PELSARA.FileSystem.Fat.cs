/*
 * Identifies a FAT12, FAT16 or FAT32 volume from its boot sector and reports its size and
 * geometry. A FAT object reads the sector at the given offset through the SectorReader, decodes it
 * into a fat_boot_sector and stores that in fat_header. test_FAT then checks the header rule by
 * rule and stops at the first failure. The FAT type is chosen from the computed count of data
 * clusters. Fields of the by-ref PartitionInfo, and of the FullDriveInfo in the richer overload,
 * that are written before a later check fails stay written. FindFileSystem ends up true only when
 * test_FAT returns FAT_CORRECT.
 */
using System;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace WindowsInitiate.FileSystem
{
    partial struct fat_boot_sector
    {
        /// <summary>
        /// The first three sector bytes; test_FAT accepts only E9 in byte 0, or EB in byte 0 with
        /// 90 in byte 2.
        /// </summary>
        public byte[] ignored;
        public byte[] system_id;
        /// <summary>
        /// Raw little-endian bytes of the bytes-per-sector value; fat_sector_size assembles them,
        /// and test_FAT accepts only 512.
        /// </summary>
        public byte[] sector_size;
        public byte sectors_per_cluster;
        public ushort reserved;
        public byte fats;
        /// <summary>
        /// Raw little-endian bytes of the root directory entry count; get_dir_entries assembles
        /// them.
        /// </summary>
        public byte[] dir_entries;
        /// <summary>
        /// Raw little-endian bytes of the 16-bit sector count; when they assemble to 0, test_FAT
        /// uses total_sect instead.
        /// </summary>
        public byte[] sectors;

        public byte media;
        /// <summary>
        /// Sectors per FAT in 16-bit form; test_FAT falls back to fat32_length when this is 0.
        /// </summary>
        public ushort fat_length;
        public ushort secs_track;
        public ushort heads;
        public uint hidden;
        public uint total_sect;

        public uint fat32_length;
        public ushort flags;
        public byte[] version;
        /// <summary>
        /// First cluster of the root directory; it is range-checked only on the FAT32 branch of
        /// test_FAT.
        /// </summary>
        public uint root_cluster;
        public ushort info_sector;
        public ushort backup_boot;
        public byte[] reserved2;

        public byte drive_number;
        public byte reserved3;
        public byte boot_sig;
        /// <summary>
        /// Four raw bytes that test_FAT turns into a hex string for the drive serial number.
        /// </summary>
        public byte[] BS_VolID;
        public byte[] BS_volume_label;
        public byte[] BS_fs_type;

        public byte[] boot_code;
        public ushort marker;

        /// <summary>
        /// Copies fields out of the raw sector at the offsetof_* positions, so sec must have at
        /// least 511 bytes or indexing throws. Multi-byte numbers are built little-endian, with the
        /// byte at offset+1 as the high byte.
        /// </summary>
        public fat_boot_sector(byte[] sec)
        {
            ignored = new byte[3];
            system_id = new byte[8];
            sector_size = new byte[2];
            // Every field gets a value before the copies below, because a struct constructor must
            // assign all fields before it returns.
            sectors_per_cluster = new byte();
            reserved = new ushort();
            fats = new byte();
            dir_entries = new byte[2];
            sectors = new byte[2];

            media = new byte();
            fat_length = new ushort();
            secs_track = new ushort();
            heads = new ushort();
            hidden = new uint();
            total_sect = new uint();

            fat32_length = new uint();
            flags = new ushort();
            version = new byte[2];
            root_cluster = new uint();
            info_sector = new ushort();
            backup_boot = new ushort();
            reserved2 = new byte[12];

            drive_number = new byte();
            reserved3 = new byte();
            boot_sig = 0;
            BS_VolID = new byte[4];
            BS_volume_label = new byte[11];
            BS_fs_type = new byte[8];
            boot_code = new byte[448];
            marker = new ushort();

            ignored[0] = sec[offsetof_ignored];
            ignored[1] = sec[offsetof_ignored + 1];
            ignored[2] = sec[offsetof_ignored + 2];

            system_id[0] = sec[offsetof_system_id];
            system_id[1] = sec[offsetof_system_id + 1];
            system_id[2] = sec[offsetof_system_id + 2];
            system_id[3] = sec[offsetof_system_id + 3];
            system_id[4] = sec[offsetof_system_id + 4];
            system_id[5] = sec[offsetof_system_id + 5];
            system_id[6] = sec[offsetof_system_id + 6];
            system_id[7] = sec[offsetof_system_id + 7];


            sector_size[0] = sec[offsetof_sector_size];
            sector_size[1] = sec[offsetof_sector_size + 1];

            sectors_per_cluster = sec[offsetof_sectors_per_cluster];
            // For example, bytes 0x20 0x00 give (0x00 << 8) + 0x20 = 32 reserved sectors.
            reserved = (ushort)((sec[offsetof_reserved + 1] << 8) + sec[offsetof_reserved]);
            fats = sec[offsetof_fats];
            dir_entries[0] = sec[offsetof_dir_entries];
            dir_entries[1] = sec[offsetof_dir_entries + 1];
            sectors[0] = sec[offsetof_sectors];
            sectors[1] = sec[offsetof_sectors + 1];

            media = sec[offsetof_media];
            fat_length = (ushort)((sec[offsetof_fat_length + 1] << 8) + sec[offsetof_fat_length]);
            secs_track = (ushort)((sec[offsetof_secs_track + 1] << 8) + sec[offsetof_secs_track]);
            heads = (ushort)((sec[offsetof_heads + 1] << 8) + sec[offsetof_heads]);
            // Four bytes are combined from high to low. For example, 0x00 0x08 0x00 0x00 gives
            // 0x800 = 2048.
            hidden = ((uint)sec[offsetof_hidden + 3] << 24) + ((uint)sec[offsetof_hidden + 2] << 16) + ((uint)sec[offsetof_hidden + 1] << 8) + (uint)sec[offsetof_hidden];
            total_sect = ((uint)sec[offsetof_total_sect + 3] << 24) + ((uint)sec[offsetof_total_sect + 2] << 16) + ((uint)sec[offsetof_total_sect + 1] << 8) + (uint)sec[offsetof_total_sect];

            fat32_length = ((uint)sec[offsetof_fat32_length + 3] << 24) + ((uint)sec[offsetof_fat32_length + 2] << 16) + ((uint)sec[offsetof_fat32_length + 1] << 8) + (uint)sec[offsetof_fat32_length];
            flags = (ushort)((sec[offsetof_flags + 1] << 8) + sec[offsetof_flags]);
            version[0] = sec[offsetof_version];
            version[1] = sec[offsetof_version + 1];
            root_cluster = ((uint)sec[offsetof_root_cluster + 3] << 24) + ((uint)sec[offsetof_root_cluster + 2] << 16) + ((uint)sec[offsetof_root_cluster + 1] << 8) + (uint)sec[offsetof_root_cluster];
            info_sector = (ushort)((sec[offsetof_info_sector + 1] << 8) + sec[offsetof_info_sector]);
            backup_boot = (ushort)((sec[offsetof_backup_boot + 1] << 8) + sec[offsetof_backup_boot]);

            drive_number = sec[offsetof_drive_number];
            reserved3 = sec[offsetof_reserved3];
            boot_sig = sec[offsetof_boot_sig];
            BS_VolID[0] = sec[offsetof_BS_VolID];
            BS_VolID[1] = sec[offsetof_BS_VolID + 1];
            BS_VolID[2] = sec[offsetof_BS_VolID + 2];
            BS_VolID[3] = sec[offsetof_BS_VolID + 3];

            BS_volume_label[0] = sec[offsetof_BS_volume_label];
            BS_volume_label[1] = sec[offsetof_BS_volume_label + 1];
            BS_volume_label[2] = sec[offsetof_BS_volume_label + 2];
            BS_volume_label[3] = sec[offsetof_BS_volume_label + 3];
            BS_volume_label[4] = sec[offsetof_BS_volume_label + 4];
            BS_volume_label[5] = sec[offsetof_BS_volume_label + 5];
            BS_volume_label[6] = sec[offsetof_BS_volume_label + 6];
            BS_volume_label[7] = sec[offsetof_BS_volume_label + 7];
            BS_volume_label[8] = sec[offsetof_BS_volume_label + 8];
            BS_volume_label[9] = sec[offsetof_BS_volume_label + 9];
            BS_volume_label[10] = sec[offsetof_BS_volume_label + 10];



            // These eight bytes are read from absolute positions 54 to 61 for every FAT type, not
            // through an offset constant.
            BS_fs_type[0] = sec[54];
            BS_fs_type[1] = sec[55];
            BS_fs_type[2] = sec[56];
            BS_fs_type[3] = sec[57];
            BS_fs_type[4] = sec[58];
            BS_fs_type[5] = sec[59];
            BS_fs_type[6] = sec[60];
            BS_fs_type[7] = sec[61];
            // The signature word is read at byte 510 of the boot sector, whatever the buffer's
            // length. Bytes 55 AA assemble to 0xAA55.
            marker = (ushort)((sec[510 + 1] << 8) + sec[510]);
        }
    }

    /// <summary>
    /// Holds one decoded boot sector in fat_header and tests it. The constructors run the whole
    /// check, so a FAT object is ready to read once it is built.
    /// </summary>
    class FAT
    {
        /// <summary>
        /// Set once by the constructor, and true only for a header that passed every test_FAT rule.
        /// </summary>
        public bool FindFileSystem;

        public FAT(SectorReader objSectorReader, int verbose, long offset, ref PartitionInfo pInfo, long PartitionSize)
        {
            FindFileSystem = check_FAT(objSectorReader, verbose, offset, ref pInfo, PartitionSize) == (int)fat_type.FAT_CORRECT;
        }

        /// <summary>
        /// Same as the other constructor, but also fills the caller's FullDriveInfo with geometry,
        /// size and serial number.
        /// </summary>
        public FAT(SectorReader objSectorReader, int verbose, long offset, ref PartitionInfo pInfo, long PartitionSize, ref FullDriveInfo objFullDriveInfo)
        {
            FindFileSystem = check_FAT(objSectorReader, verbose, offset, ref pInfo, PartitionSize, ref objFullDriveInfo) == (int)fat_type.FAT_CORRECT;
        }

        /// <summary>
        /// Returns FAT_ERROR when ReadSector gives null. Otherwise it decodes the buffer into
        /// fat_header and hands off to test_FAT. The level passed on is always
        /// FAT_INFORMATION_LEVEL, not the caller's verbose value.
        /// </summary>
        int check_FAT(SectorReader objSectorReader, int verbose, long offset, ref PartitionInfo pInfo, long PartitionSize, ref FullDriveInfo objFullDriveInfo)
        {
            var sec = objSectorReader.ReadSector(offset, 2);
            if (sec == null) return (int)fat_type.FAT_ERROR;
            fat_header = new fat_boot_sector(sec);

            if (test_FAT((int)fat_type.FAT_INFORMATION_LEVEL, 1, PartitionSize, ref pInfo, ref objFullDriveInfo) != (int)fat_type.FAT_CORRECT)
                return (int)fat_type.FAT_ERROR;
            return (int)fat_type.FAT_CORRECT;
        }

        int check_FAT(SectorReader objSectorReader, int verbose, long offset, ref PartitionInfo pInfo, long PartitionSize)
        {
            var sec = objSectorReader.ReadSector(offset, 2);
            if (sec == null) return (int)fat_type.FAT_ERROR;
            fat_header = new fat_boot_sector(sec);

            if (test_FAT((int)fat_type.FAT_INFORMATION_LEVEL, 1, PartitionSize, ref pInfo) != (int)fat_type.FAT_CORRECT)
                return (int)fat_type.FAT_ERROR;
            return (int)fat_type.FAT_CORRECT;
        }

        /// <summary>
        /// Shared state for the helpers and test_FAT. Until check_FAT assigns it, its array fields
        /// are null, so the helpers would throw.
        /// </summary>
        fat_boot_sector fat_header;

        /// <summary>
        /// For example, stored bytes 0x00 0x02 give 512 root entries.
        /// </summary>
        uint get_dir_entries()
        {
            return (uint)((uint)fat_header.dir_entries[1] << 8) + fat_header.dir_entries[0];
        }

        /// <summary>
        /// A result of 0 means the volume size lives in total_sect.
        /// </summary>
        uint sectors()
        {
            return (uint)((uint)fat_header.sectors[1] << 8) + fat_header.sectors[0];

        }

        uint fat_sector_size()
        {
            return ((uint)fat_header.sector_size[1] << 8) + fat_header.sector_size[0];
        }

        /// <summary>
        /// Returns FAT_CORRECT only after every rule holds. The verbose and dump_ind arguments do
        /// not affect the result.
        /// </summary>
        int test_FAT(int verbose, int dump_ind, long pSize, ref PartitionInfo pInfo, ref FullDriveInfo objFullDriveInfo)
        {
            UInt64 pRoot, pResv;
            ulong total_fat_clusters = 0;

            // This first gate needs the 0xAA55 signature, a first byte of EB or E9, and a FAT
            // count of 1 or 2.
            if (!((fat_header.marker == 0xAA55) && ((fat_header.ignored[0] == 0xEB) || (fat_header.ignored[0] == 0xE9)) &&
                (fat_header.fats == 1 || fat_header.fats == 2)))
                return (int)fat_type.FAT_ERROR;

            // This narrows the first gate. E9 passes with any following bytes, while EB also needs
            // 90 in byte 2. So EB 3C 90 passes and EB 3C 00 fails.
            if (((fat_header.ignored[0] != 0xeb) || (fat_header.ignored[2] != 0x90)) && (fat_header.ignored[0] != 0xe9))
            {
                return (int)fat_type.FAT_ERROR;
            }

            if (fat_sector_size() != 512)
            {
                return (int)fat_type.FAT_ERROR;
            }

            // Cluster sizes other than a power of two from 1 to 128 sectors are rejected.
            switch (fat_header.sectors_per_cluster)
            {
                case 1:
                case 2:
                case 4:
                case 8:
                case 16:
                case 32:
                case 64:
                case 128:
                    break;
                default:
                    return (int)fat_type.FAT_ERROR;
            }

            switch (fat_header.fats)
            {
                case 1:
                case 2:
                    break;    // those are ok 
                default:
                    return (int)fat_type.FAT_ERROR;
            }

            // Only media byte 0xF0 or 0xF8 to 0xFF is accepted. For example, 0xF8 passes and 0xF5
            // fails.
            if ((fat_header.media != 0xF0) && (fat_header.media < 0xF8))
            {
                return (int)fat_type.FAT_ERROR;
            }

            ulong fat_length = (fat_header.fat_length > 0) ? fat_header.fat_length : fat_header.fat32_length;
            ulong total_sectors = (sectors() > 0 ? sectors() : fat_header.total_sect);
            pResv = fat_header.reserved;
            // First data sector = reserved + FATs × FAT length + root directory sectors rounded
            // up. For example, 1 + 2 × 256 + (512 × 32 + 511) / 512 = 1 + 512 + 32 = 545.
            pRoot = pResv + (fat_header.fats) * fat_length + (get_dir_entries() * 32 + 512 - 1) / 512;
            // Both values are unsigned, so this guard keeps the subtraction below from going
            // negative.
            if (total_sectors < pRoot)
                return (int)fat_type.FAT_ERROR;
            // The cast truncates the quotient. For example, (1048576 − 545) / 16 = 65501.94 gives
            // 65501 clusters.
            total_fat_clusters = (ulong)(((decimal)total_sectors - (decimal)pRoot) / fat_header.sectors_per_cluster);

            // Geometry is written as strings. Byte counts are total sectors × 512, so 1048576
            // sectors give 536870912 bytes.
            objFullDriveInfo.SectorsPerTrack = fat_header.secs_track.ToString();
            objFullDriveInfo.BytesPerSector = fat_sector_size().ToString();
            objFullDriveInfo.TotalNumberOfSector = (long)total_sectors;
            pInfo.PartitionSize = objFullDriveInfo.Size = (total_sectors * fat_sector_size()).ToString();
            pInfo.BytesPerSector = fat_sector_size();
            pInfo.SectorInPartition = (long)total_sectors;
            // The serial is the four BS_VolID bytes as hex, in stored order. For example, 12 34 AB
            // CD gives "1234ABCD".
            objFullDriveInfo.SerialNumber = new SoapHexBinary(fat_header.BS_VolID).ToString();
            objFullDriveInfo.TracksPerCylinder = fat_header.heads.ToString();
            objFullDriveInfo.Signature = "55AA";
            pInfo.PartitionSize = (total_sectors * fat_sector_size()).ToString();
            pInfo.TotalByte = (long)(total_sectors * fat_sector_size());

            // The FAT type is chosen by cluster count: below 4085 is FAT12, below 65525 is FAT16,
            // and anything else is FAT32. For example, 65501 clusters take the FAT16 branch.
            if (total_fat_clusters < 4085)
            {
                //	FAT12
                if ((get_dir_entries() == 0) || (get_dir_entries() % 16 != 0))
                {
                    return (int)fat_type.FAT_ERROR;
                }
                if ((fat_header.fat_length > 256) || (fat_header.fat_length == 0))
                {
                    return (int)fat_type.FAT_ERROR;
                }

                pInfo.FileSystem = "FAT12";
            }
            else if (total_fat_clusters < 65525)
            {
                //FAT16
                if (fat_header.fat_length == 0)
                {
                    return (int)fat_type.FAT_ERROR;
                }
                if ((get_dir_entries() == 0) || (get_dir_entries() % 16 != 0))
                {
                    return (int)fat_type.FAT_ERROR;
                }
                pInfo.FileSystem = "FAT16";
            }
            else
            {
                //FAT32
                if (sectors() != 0)
                {
                    return (int)fat_type.FAT_ERROR;
                }
                if (get_dir_entries() != 0)
                {
                    return (int)fat_type.FAT_ERROR;
                }
                // Data clusters are numbered from 2. For example, with 1000 clusters the root
                // cluster must be from 2 to 1001.
                if ((fat_header.root_cluster < 2) || (fat_header.root_cluster >= 2 + total_fat_clusters))
                {
                    return (int)fat_type.FAT_ERROR;
                }
                pInfo.FileSystem = "FAT32";
            }



            return (int)fat_type.FAT_CORRECT;
        }


        /// <summary>
        /// Same checks as the overload above, but writes only the sector count and FileSystem to
        /// the partition info.
        /// </summary>
        int test_FAT(int verbose, int dump_ind, long pSize, ref PartitionInfo pInfo)
        {
            UInt64 pRoot, pResv;
            ulong total_fat_clusters = 0;

            if (!((fat_header.marker == 0xAA55) && ((fat_header.ignored[0] == 0xEB) || (fat_header.ignored[0] == 0xE9)) &&
                (fat_header.fats == 1 || fat_header.fats == 2)))
                return (int)fat_type.FAT_ERROR;

            if (((fat_header.ignored[0] != 0xeb) || (fat_header.ignored[2] != 0x90)) && (fat_header.ignored[0] != 0xe9))
            {
                return (int)fat_type.FAT_ERROR;
            }

            if (fat_sector_size() != 512)
            {
                return (int)fat_type.FAT_ERROR;
            }

            switch (fat_header.sectors_per_cluster)
            {
                case 1:
                case 2:
                case 4:
                case 8:
                case 16:
                case 32:
                case 64:
                case 128:
                    break;
                default:
                    return (int)fat_type.FAT_ERROR;
            }

            switch (fat_header.fats)
            {
                case 1:
                case 2:
                    break;    // those are ok 
                default:
                    return (int)fat_type.FAT_ERROR;
            }

            if ((fat_header.media != 0xF0) && (fat_header.media < 0xF8))
            {
                return (int)fat_type.FAT_ERROR;
            }

            ulong fat_length = (fat_header.fat_length > 0) ? fat_header.fat_length : fat_header.fat32_length;
            ulong total_sectors = (sectors() > 0 ? sectors() : fat_header.total_sect);
            pResv = fat_header.reserved;
            pRoot = pResv + (fat_header.fats) * fat_length + (get_dir_entries() * 32 + 512 - 1) / 512;
            if (total_sectors < pRoot)
                return (int)fat_type.FAT_ERROR;
            total_fat_clusters = (ulong)(((decimal)total_sectors - (decimal)pRoot) / fat_header.sectors_per_cluster);
            // Before the type checks, this overload writes only the sector count, so a later
            // rejection leaves that value set.
            pInfo.SectorInPartition = (long)total_sectors;

            if (total_fat_clusters < 4085)
            {
                //	FAT12
                if ((get_dir_entries() == 0) || (get_dir_entries() % 16 != 0))
                {
                    return (int)fat_type.FAT_ERROR;
                }
                if ((fat_header.fat_length > 256) || (fat_header.fat_length == 0))
                {
                    return (int)fat_type.FAT_ERROR;
                }

                pInfo.FileSystem = "FAT12";
            }
            else if (total_fat_clusters < 65525)
            {
                //FAT16
                if (fat_header.fat_length == 0)
                {
                    return (int)fat_type.FAT_ERROR;
                }
                if ((get_dir_entries() == 0) || (get_dir_entries() % 16 != 0))
                {
                    return (int)fat_type.FAT_ERROR;
                }
                pInfo.FileSystem = "FAT16";
            }
            else
            {
                //FAT32
                if (sectors() != 0)
                {
                    return (int)fat_type.FAT_ERROR;
                }
                if (get_dir_entries() != 0)
                {
                    return (int)fat_type.FAT_ERROR;
                }
                if ((fat_header.root_cluster < 2) || (fat_header.root_cluster >= 2 + total_fat_clusters))
                {
                    return (int)fat_type.FAT_ERROR;
                }
                pInfo.FileSystem = "FAT32";
            }
            return (int)fat_type.FAT_CORRECT;
        }
    }

}
