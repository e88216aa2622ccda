/*
 * Lists plural categories from Zero through the generic Plural form.
 */
namespace I2.Loc
{
	public enum ePluralType { Zero, One, Two, Few, Many, Plural }
}
