/*
 * A length, a result code and two arrays that stay null until assigned.
 */
namespace WindowsInitiate
{
	public struct MEDIA_SERAL_NUMBER_DATA
	{
		public uint SerialNumberLength;

		public uint Result;

		public uint[] Reserved;

		public char[] SerialNumberData;
	}
}
