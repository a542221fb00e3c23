/*
 * A packed jump record holding source and destination sector ranges, a clone count, the CloneType
 * and a cycle. StructToBuffer stores lists of these in reports.
 */
using System.Runtime.InteropServices;
namespace WindowsInitiate
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct GetJumpInformation
	{
		[MarshalAs(UnmanagedType.I8)]
		public long SourceSatringSector;

		[MarshalAs(UnmanagedType.I8)]
		public long SourceEndingSector;

		[MarshalAs(UnmanagedType.I8)]
		public long DestinationSatringSector;

		[MarshalAs(UnmanagedType.I8)]
		public long DestinationEndingSector;

		[MarshalAs(UnmanagedType.I8)]
		public long TotalNumberOfSectorClone;

		public CloneType CurrentCloneType;

		/// <summary>
		/// A zeroed record carries cycle 0, which names no CloningCycle member.
		/// </summary>
		public CloningCycle CurrentCloneCycle;

		public bool IsComplete;

		public bool IsZeroFilled;
	}
}
