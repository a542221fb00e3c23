/*
 * Two values; the zero member NewCloning is the default.
 */
namespace WindowsInitiate
{
	public enum CurrentCloningType
	{
		NewCloning,
		ResumeCloning
	}
}
