/*
 * Defines spreadsheet update modes and language data flags, where each flag uses a distinct bit so
 * values can be OR-combined.
 */
namespace I2.Loc
{
	public enum eSpreadsheetUpdateMode 	{ None, Replace, Merge, AddNewTerms }

	public enum eLanguageDataFlags
	{
		DISABLED			= (1 << 0),
		KEEP_LOADED			= (1 << 1),
		NOT_LOADED			= (1 << 2),
	}
}
