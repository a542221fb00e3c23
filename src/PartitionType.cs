/*
 * Explicit values declared out of order; an unlisted value matches no member.
 */
namespace WindowsInitiate
{
	public enum PartitionType
	{
		DOS2FAT = 1,
		DOS32 = 11,
		DOS32x = 12,
		DOS3FAT = 4,
		DOS4FAT = 6,
		DOSX13 = 14,
		DOSX13X = 15,
		Extended = 5,
		NTFS = 7,
		Unknown = 0
	}
}
