/*
 * Pairs a DiskGeometry with a 64-bit DiskSize and one trailing Data byte.
 */
namespace WindowsInitiate
{
	public struct DISK_GEOMETRY_EX
	{
		public DiskGeometry Geometry;

		public LARGE_INTEGER DiskSize;

		public byte Data;
	}
}
