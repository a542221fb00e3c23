using System.Collections;
namespace WindowsInitiate
{
	/// <summary>
	/// The writer's side of GetFullDriveInfoForFile: the source drive's record and its
	/// PartitionInfo entries, saved one after the other by StructToBuffer.
	/// </summary>
	public struct SaveFullDriveInfoForFile
	{
		public FullDriveInfo SaveDriveInfo;

		public ArrayList LogicalDrive;
	}
}
