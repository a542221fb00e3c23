/*
 * Returned by StructToBuffer.GetFullDriveInfoForFile: the drive record plus its decoded
 * partitions.
 */
using System.Runtime.InteropServices;
namespace WindowsInitiate
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct GetFullDriveInfoForFile
	{
		public FullDriveInfo SaveDriveInfo;

		public PartitionInfo[] LogicalDrive;
	}
}
