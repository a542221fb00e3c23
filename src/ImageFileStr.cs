/*
 * A packed image header: version text, a compression flag and a CMode. Size and location pairs
 * follow for the source struct, bad-sector array and lookup table, along with the source's
 * starting sector, total sectors and data location and a current file position.
 */
using System.Runtime.InteropServices;
namespace WindowsInitiate
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ImageFileStr
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string VersionNumber;

		/// <summary>
		/// UnmanagedType.Bool marshals this as four bytes, not one.
		/// </summary>
		[MarshalAs(UnmanagedType.Bool)]
		public bool isCompress;

		public CMode ImageCloneMode;

		[MarshalAs(UnmanagedType.I8)]
		public long SourceStructSize;

		[MarshalAs(UnmanagedType.I8)]
		public long SourceStructLocation;

		[MarshalAs(UnmanagedType.I8)]
		public long SourceStartingSector;

		[MarshalAs(UnmanagedType.I8)]
		public long SourceTotalSector;

		[MarshalAs(UnmanagedType.I8)]
		public long SourceDataLocation;

		[MarshalAs(UnmanagedType.I8)]
		public long BadSectorArraySize;

		[MarshalAs(UnmanagedType.I8)]
		public long BadSectorArrayLocation;

		[MarshalAs(UnmanagedType.I8)]
		public long LookupTableSize;

		[MarshalAs(UnmanagedType.I8)]
		public long LookupTableLocation;

		[MarshalAs(UnmanagedType.I8)]
		public long CurrentPossitinInFile;
	}
}
