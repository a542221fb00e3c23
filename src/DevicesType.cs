/*
 * Five device kinds; None is last with value four, not zero.
 */
namespace WindowsInitiate
{
	public enum DevicesType
	{
		HardDrive,
		FloppyDrive,
		DigitalCamera,
		File,
		None
	}
}
