using System.Runtime.InteropServices;
namespace WindowsInitiate
{
	/// <summary>
	/// Header of a saved cloning report: for each section, whether it was written and how many
	/// records it holds. The bools marshal as 4-byte BOOLs, so the header is 24 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReportSaveData
	{
		public bool isBadSectorInformation;

		public uint sizeBadSectorInformation;

		public bool isJumpInformation;

		public uint sizeJumpInformation;

		public bool isLogInformation;

		public uint sizeLogInformation;
	}
}
