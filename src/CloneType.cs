/*
 * Pairs a CMode with a CType; each GetJumpInformation embeds one.
 */
namespace WindowsInitiate
{
	public struct CloneType
	{
		public CMode CurrentMode;

		public CType CurrentType;
	}
}
