namespace WindowsInitiate
{
	/// <summary>
	/// Image indexes of the drive nodes. Index 1 is the partition image, so none of these is 1.
	/// </summary>
	public enum Icons
	{
		HardDrive = 0,
		FloppyDrive = 2,
		Camcorder = 3
	}
}
