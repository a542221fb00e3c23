/*
 * Cylinder, track, sector and byte counts plus a MEDIA_TYPE in one record.
 */
namespace WindowsInitiate
{
	public struct DiskGeometry
	{
		public ulong Cylinders;

		public MEDIA_TYPE MediaType;

		public uint TracksPerCylinder;

		public uint SectorsPerTrack;

		public uint BytesPerSector;
	}
}
