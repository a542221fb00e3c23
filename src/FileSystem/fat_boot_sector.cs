namespace WindowsInitiate.FileSystem
{
    /// <summary>
    /// Byte offset of each field in a FAT boot sector. The fields after backup_boot stand at their
    /// FAT12/16 places, as the type label read at byte 54 and the FAT12 floppy that reads the volume
    /// ID need.
    /// </summary>
    partial struct fat_boot_sector
    {
        const int offsetof_ignored = 0x00;
        const int offsetof_system_id = 0x03;
        const int offsetof_sector_size = 0x0B;
        const int offsetof_sectors_per_cluster = 0x0D;
        const int offsetof_reserved = 0x0E;
        const int offsetof_fats = 0x10;
        const int offsetof_dir_entries = 0x11;
        const int offsetof_sectors = 0x13;
        const int offsetof_media = 0x15;
        const int offsetof_fat_length = 0x16;
        const int offsetof_secs_track = 0x18;
        const int offsetof_heads = 0x1A;
        const int offsetof_hidden = 0x1C;
        const int offsetof_total_sect = 0x20;
        const int offsetof_fat32_length = 0x24;
        const int offsetof_flags = 0x28;
        const int offsetof_version = 0x2A;
        const int offsetof_root_cluster = 0x2C;
        const int offsetof_info_sector = 0x30;
        const int offsetof_backup_boot = 0x32;
        const int offsetof_drive_number = 0x24;
        const int offsetof_reserved3 = 0x25;
        const int offsetof_boot_sig = 0x26;
        const int offsetof_BS_VolID = 0x27;
        const int offsetof_BS_volume_label = 0x2B;
    }
}
