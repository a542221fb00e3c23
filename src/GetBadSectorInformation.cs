/*
 * A packed pair of source and destination sectors with a flag. StructToBuffer stores lists of
 * these as fixed-size records.
 */
using System.Runtime.InteropServices;
namespace WindowsInitiate
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct GetBadSectorInformation
	{
		[MarshalAs(UnmanagedType.I8)]
		public long SourceSectorNumber;

		[MarshalAs(UnmanagedType.I8)]
		public long DestinationSectorNumber;

		public bool IsComplete;
	}
}
