namespace WindowsInitiate
{
	/// <summary>
	/// Tree levels as Initiate.TotalDepth counts the path segments: the root gives 1.
	/// </summary>
	public enum TotalTreeDepth
	{
		Root = 1,
		DriveDepth,
		Partition
	}
}
