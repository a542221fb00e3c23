/*
 * Three modes valued zero to two; the default is RunNormalCloning.
 */
namespace WindowsInitiate
{
	public enum CurrentCloningMode
	{
		RunNormalCloning,
		RunJumpCloning,
		RunBadSectorCloning
	}
}
