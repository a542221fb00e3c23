/*
 * An unmarshalled partition description that mixes CHS fields, a 32-bit RelativeSector and 64-bit
 * StartSector and SectorCount, with no marshalling attributes.
 */
using System;
namespace WindowsInitiate
{
	public struct LogicalDrive
	{
		public long BytesPerSector;

		public string CureentPartitionName;

		public ushort Cylinder;

		public string DriveLetter;

		public string FileSystem;

		public string FileSyte;

		public ushort Head;

		public int ParentDrive;

		public int PartitionNumer;

		public uint RelativeSector;

		public ushort Sector;

		public long SectorCount;

		public long StartSector;

		public ushort Type;

		public string VolumeLabel;
	}
}
