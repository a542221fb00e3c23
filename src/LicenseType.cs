/*
 * Five license levels; None is zero and therefore the default.
 */
namespace WindowsInitiate
{
	public enum LicenseType
	{
		None,
		Recovery,
		Home,
		Business,
		Technical
	}
}
