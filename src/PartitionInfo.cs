/*
 * A packed partition record that StructToBuffer writes after a FullDriveInfo and reads back in
 * fixed-size slices. Its marshalled size is the stride used to count partitions, so changing any
 * field or SizeConst changes how stored bytes split into records.
 */
using System;
using System.Runtime.InteropServices;
namespace WindowsInitiate
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PartitionInfo
	{
		public PartitionEntry MBRValue;

		public int PartitionNumber;

		public long StartSector;

		public long SectorInPartition;

		public long BytesPerSector;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
		public string CureentPartitionName;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 35)]
		public string VolumeLabel;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 35)]
		public string FileSystem;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 15)]
		public string PartitionSize;

		public long UsedByte;

		public long FreeByte;

		public long TotalByte;

		public byte Type;

		public int ParentDrive;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
		public string ParentDriveName;
	}
}
