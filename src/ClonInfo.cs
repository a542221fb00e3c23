/*
 * A plain value record holding five 64-bit counters.
 */
namespace WindowsInitiate
{
	public struct ClonInfo
	{
		public long Current;

		public long Starting;

		public long Ending;

		public long ZeroFill;

		public long SectorClone;
	}
}
