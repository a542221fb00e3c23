/*
 * Eight private one-byte register fields in declared order, with no members that expose them.
 */
namespace WindowsInitiate
{
	internal struct IDEREGS
	{
		private byte bFeaturesReg;

		private byte bSectorCountReg;

		private byte bSectorNumberReg;

		private byte bCylLowReg;

		private byte bCylHighReg;

		private byte bDriveHeadReg;

		private byte bCommandReg;

		private byte bReserved;
	}
}
