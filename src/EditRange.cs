/*
 * Two values; Default is zero, so default(EditRange) is Default.
 */
namespace WindowsInitiate
{
	public enum EditRange
	{
		Default,
		Edit
	}
}
