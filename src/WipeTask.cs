namespace WindowsInitiate
{
	/// <summary>
	/// What a wipe covers; the default is the whole source.
	/// </summary>
	public enum WipeTask
	{
		WipeFull
	}
}
