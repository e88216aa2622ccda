/*
 * Supplies the save directory path and builds the normal and corrupted file paths for a given save
 * name.
 */
namespace Saves
{
	public interface ISavePaths
	{
		string DirectoryPath();
		string SavePath(string savename);
		string GetCorruptedPath(string savename);
	}
}
