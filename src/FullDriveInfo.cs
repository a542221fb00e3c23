/*
 * A byte-packed drive summary that StructToBuffer marshals as the leading record of a saved drive
 * file. Every descriptive value, even numeric ones such as sector sizes, is kept as a fixed-length
 * string, so text longer than its SizeConst is cut when marshalled.
 */
using System;
using System.Runtime.InteropServices;
namespace WindowsInitiate
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct FullDriveInfo
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string MediaType;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string Model;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string SerialNumber;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string Size;

		[MarshalAs(UnmanagedType.I4)]
		public int Index;

		/// <summary>
		/// At six characters this is the shortest field, so longer cylinder counts get truncated.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
		public string TotalCylinders;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string BytesPerSector;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string SectorsPerTrack;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string TracksPerCylinder;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 50)]
		public string InterfaceType;

		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 250)]
		public string Signature;

		/// <summary>
		/// This stays a real 64-bit integer, unlike the string fields above.
		/// </summary>
		[MarshalAs(UnmanagedType.I8)]
		public long TotalNumberOfSector;
	}
}
