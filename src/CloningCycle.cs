/*
 * Numbering starts at one, so a zeroed value matches no member.
 */
namespace WindowsInitiate
{
	public enum CloningCycle
	{
		FirstCycle = 1,
		SecondCycle,
		ThirdCycle
	}
}
