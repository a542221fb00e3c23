/*
 * Seven options; CloseApplication is zero and DoNothing is six.
 */
namespace WindowsInitiate
{
	public enum PowerOption
	{
		CloseApplication,
		Restart,
		Shutdown,
		LockComputer,
		LogOff,
		Hibernate,
		DoNothing
	}
}
