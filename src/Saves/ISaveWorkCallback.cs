/*
 * Receives save and load completion notices with the file path, a success flag and the game save
 * data.
 */
namespace Saves
{
	public interface ISaveWorkCallback
	{
		void OnSaveComplete(string path, bool success, GameSave data);
		void OnLoadComplete(string path, bool success, GameSave data);
	}
}
