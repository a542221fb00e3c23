/*
 * A four-value type that each CloneType pairs with a CMode.
 */
namespace WindowsInitiate
{
	public enum CType
	{
		Default,
		Simple,
		Advance,
		DamageHead
	}
}
