/*
 * Shared static lists of bad-sector, jump and log records. StructToBuffer reads their counts when
 * saving a report and replaces them on load, so Reset must run before a save.
 */
using System.Collections;
namespace WindowsInitiate
{
	public class CloningInformation
	{
		public static ArrayList BadSectorInfo;

		public static ArrayList JumpInfo;

		public static ArrayList LogInfo;

		public static void Reset()
		{
			CloningInformation.BadSectorInfo = new ArrayList();
			CloningInformation.JumpInfo = new ArrayList();
			CloningInformation.LogInfo = new ArrayList();
		}
	}
}
