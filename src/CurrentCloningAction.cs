/*
 * Thirteen actions; None comes last with value twelve, so default(CurrentCloningAction) is
 * DriveToDriveClone.
 */
namespace WindowsInitiate
{
	public enum CurrentCloningAction
	{
		DriveToDriveClone,
		DriveToFile,
		PartitionToDrive,
		PartitionToPartition,
		PartitionToFile,
		FileToDrive,
		FilePartitionToDrive,
		FileToPartition,
		FloppyToFloppy,
		FloppyToFile,
		FloppyToPartition,
		FloppyToDrive,
		None
	}
}
