/*
 * A two-value mode held by CloneType, ImageFileStr and SaveSectorRange.
 */
namespace WindowsInitiate
{
	public enum CMode
	{
		Forward,
		Backward
	}
}
