using System.Runtime.InteropServices;
namespace WindowsInitiate
{
	/// <summary>
	/// The report values saved ahead of the sections; it holds only the header, so what is
	/// written is what GetReprotGUIValue reads back.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct ReprotGUIValue
	{
		public ReportSaveData RptData;
	}
}
