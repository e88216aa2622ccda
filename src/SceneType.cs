/// <summary>
/// Enumerates scene categories: menu, loadings and game, with Menu as the default zero value.
/// </summary>
public enum SceneType
{
	Menu,
	Loadings,
	Game
}
