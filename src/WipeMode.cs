namespace WindowsInitiate
{
	/// <summary>
	/// How a wipe overwrites; None until a wipe is chosen.
	/// </summary>
	public enum WipeMode
	{
		None
	}
}
