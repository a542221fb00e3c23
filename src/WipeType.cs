namespace WindowsInitiate
{
	/// <summary>
	/// The direction a wipe runs over the sectors.
	/// </summary>
	public enum WipeType
	{
		Forward
	}
}
