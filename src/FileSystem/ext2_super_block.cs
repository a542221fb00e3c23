/*
 * Decodes the first 208 bytes of an ext2 superblock into named fields, reading each one with
 * BitConverter at its fixed offset. The caller passes the superblock's bytes starting at index
 * zero. The three arrays are allocated here and filled by copying, so the struct keeps no
 * reference to the input buffer.
 */
using System;
namespace WindowsInitiate.FileSystem
{
	public struct ext2_super_block
	{
		public uint s_inodes_count;

		public uint s_blocks_count;

		public uint s_r_blocks_count;

		public uint s_free_blocks_count;

		public uint s_free_inodes_count;

		/// <summary>
		/// Under the ext2 layout this is 1 when blocks are 1024 bytes and 0 for larger blocks.
		/// </summary>
		public uint s_first_data_block;

		/// <summary>
		/// The block size is 1024 shifted left by this value, so 2 gives 4096 bytes.
		/// </summary>
		public uint s_log_block_size;

		/// <summary>
		/// This one is signed, unlike the block-size shift above.
		/// </summary>
		public int s_log_frag_size;

		public uint s_blocks_per_group;

		public uint s_frags_per_group;

		public uint s_inodes_per_group;

		public uint s_mtime;

		public uint s_wtime;

		public ushort s_mnt_count;

		public short s_max_mnt_count;

		/// <summary>
		/// ext2 volumes hold 0xEF53 here; the constructor stores whatever value it reads, and
		/// callers must compare it themselves.
		/// </summary>
		public ushort s_magic;

		public ushort s_state;

		public ushort s_errors;

		public ushort s_minor_rev_level;

		public uint s_lastcheck;

		public uint s_checkinterval;

		public uint s_creator_os;

		public uint s_rev_level;

		public ushort s_def_resuid;

		public ushort s_def_resgid;

		/// <summary>
		/// This field and s_inode_size are defined only from revision 1; revision 0 volumes use
		/// first inode 11 and 128-byte inodes.
		/// </summary>
		public uint s_first_ino;

		public ushort s_inode_size;

		public ushort s_block_group_nr;

		public uint s_feature_compat;

		public uint s_feature_incompat;

		public uint s_feature_ro_compat;

		public byte[] s_uuid;

		public char[] s_volume_name;

		public char[] s_last_mounted;

		public uint s_algorithm_usage_bitmap;

		public byte s_prealloc_blocks;

		public byte s_prealloc_dir_blocks;

		public ushort s_padding1;

		/// <summary>
		/// BitConverter reads in the host's byte order, which is little-endian on Windows and
		/// matches ext2's on-disk order. The block must reach index 207, or the reads throw.
		/// </summary>
		public ext2_super_block(byte[] block)
		{
			// default(ext2_super_block) leaves these arrays null; here they get lengths 16, 16 and
			// 64, which match the copies below.
			this.s_uuid = new byte[16];
			this.s_volume_name = new char[16];
			this.s_last_mounted = new char[64];
			this.s_inodes_count = BitConverter.ToUInt32(block, 0);
			this.s_blocks_count = BitConverter.ToUInt32(block, 4);
			this.s_r_blocks_count = BitConverter.ToUInt32(block, 8);
			this.s_free_blocks_count = BitConverter.ToUInt32(block, 12);
			this.s_free_inodes_count = BitConverter.ToUInt32(block, 16);
			this.s_first_data_block = BitConverter.ToUInt32(block, 20);
			this.s_log_block_size = BitConverter.ToUInt32(block, 24);
			this.s_log_frag_size = BitConverter.ToInt32(block, 28);
			this.s_blocks_per_group = BitConverter.ToUInt32(block, 32);
			this.s_frags_per_group = BitConverter.ToUInt32(block, 36);
			this.s_inodes_per_group = BitConverter.ToUInt32(block, 40);
			this.s_mtime = BitConverter.ToUInt32(block, 44);
			this.s_wtime = BitConverter.ToUInt32(block, 48);
			this.s_mnt_count = BitConverter.ToUInt16(block, 52);
			this.s_max_mnt_count = BitConverter.ToInt16(block, 54);
			this.s_magic = BitConverter.ToUInt16(block, 56);
			this.s_state = BitConverter.ToUInt16(block, 58);
			this.s_errors = BitConverter.ToUInt16(block, 60);
			this.s_minor_rev_level = BitConverter.ToUInt16(block, 62);
			this.s_lastcheck = BitConverter.ToUInt32(block, 64);
			this.s_checkinterval = BitConverter.ToUInt32(block, 68);
			this.s_creator_os = BitConverter.ToUInt32(block, 72);
			this.s_rev_level = BitConverter.ToUInt32(block, 76);
			this.s_def_resuid = BitConverter.ToUInt16(block, 80);
			this.s_def_resgid = BitConverter.ToUInt16(block, 82);
			this.s_first_ino = BitConverter.ToUInt32(block, 84);
			this.s_inode_size = BitConverter.ToUInt16(block, 88);
			this.s_block_group_nr = BitConverter.ToUInt16(block, 90);
			this.s_feature_compat = BitConverter.ToUInt32(block, 92);
			this.s_feature_incompat = BitConverter.ToUInt32(block, 96);
			this.s_feature_ro_compat = BitConverter.ToUInt32(block, 100);
			// BlockCopy keeps the UUID as its 16 raw bytes.
			Buffer.BlockCopy(block, 104, this.s_uuid, 0, 16);
			// Array.Copy widens each source byte to one char.
			Array.Copy(block, 120, this.s_volume_name, 0, 16);
			// Same widening as above; zero padding stays as '\0' chars and nothing is trimmed.
			Array.Copy(block, 136, this.s_last_mounted, 0, 64);
			this.s_algorithm_usage_bitmap = BitConverter.ToUInt32(block, 200);
			this.s_prealloc_blocks = block[204];
			this.s_prealloc_dir_blocks = block[205];
			this.s_padding1 = BitConverter.ToUInt16(block, 206);
		}
	}
}
