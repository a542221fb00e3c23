namespace WindowsInitiate.FileSystem
{
	/// <summary>
	/// Results of the FAT checks, and the information level they are run at.
	/// </summary>
	enum fat_type
	{
		FAT_CORRECT,
		FAT_ERROR,
		FAT_INFORMATION_LEVEL
	}
}
