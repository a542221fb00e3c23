/*
 * Four region kinds; PartitionTable is zero and therefore the default.
 */
namespace WindowsInitiate
{
	public enum LogicalDriveType
	{
		PartitionTable,
		BootRecord,
		ExtendedPartition,
		Unallocated
	}
}
