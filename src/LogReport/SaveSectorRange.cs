/*
 * A sector range with flags and a CMode, loaded into CloningInformation.LogInfo.
 */
using WindowsInitiate;
namespace LogReport
{
	public struct SaveSectorRange
	{
		public long StartingSector;

		public long EndingSector;

		public bool IsZeroFilled;

		public bool IsComplete;

		public CMode JumpMode;
	}
}
