/*
 * Declares a contract for objects that expose a settable LanguageSourceData.
 */
namespace I2.Loc
{
	public interface ILanguageSource
	{
		LanguageSourceData SourceData { get; set; }
	}
}
