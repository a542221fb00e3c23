/*
 * Two values; the zero member DefaultSectorRange is the default.
 */
namespace WindowsInitiate
{
	public enum CurrentSectorRange
	{
		DefaultSectorRange,
		EditSectorRange
	}
}
