/*
 * Defines byte-sized translation markers, with Normal at one and AutoTranslated at two.
 */
namespace I2.Loc
{
	public enum TranslationFlag : byte
	{
		Normal			= 1,
		AutoTranslated	= 2,
	}
}
