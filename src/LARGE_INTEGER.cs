/*
 * QuadPart overlays LowPart and HighPart; on little-endian hosts LowPart is its low 32 bits.
 */
using System.Runtime.InteropServices;
namespace WindowsInitiate
{
	[StructLayout(LayoutKind.Explicit, Size = 8)]
	public struct LARGE_INTEGER
	{
		[FieldOffset(0)]
		public long QuadPart;

		[FieldOffset(0)]
		public uint LowPart;

		[FieldOffset(4)]
		public int HighPart;
	}
}
