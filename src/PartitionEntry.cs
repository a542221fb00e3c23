/*
 * Sixteen bytes in the classic MBR entry order: eight single bytes, then two 32-bit sector values.
 */
namespace WindowsInitiate
{
	public struct PartitionEntry
	{
		public byte BootInditcator;

		public byte Head;

		public byte Sector;

		public byte Cylinder;

		public byte Ptype;

		public byte LastHead;

		public byte LastSector;

		public byte LastCylinder;

		public uint RelativeSector;

		public uint SectorCount;
	}
}
