/*
 * An asset that maps input binding paths to sprites. TryGetIcon looks up a path, while Add and
 * Sort maintain the serialized list.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Input/InputIconSpriteData", fileName = "InputIconSpriteData")]
public class InputIconSpriteData : ScriptableObject {
	[SerializeField] private List<GamepadIcon> icons = new List<GamepadIcon>();

	public IDictionary<string, Sprite> Sprites { get { return icons.ToDictionary(x => x.path, y=>y.icon); } }

	public bool TryGetIcon(string path, out Sprite icon) {

		foreach (var img in icons) {
			if (img.path == path && img.icon != null) {
			 	icon = img.icon;
				return true;
			}
		}

		if(!path.Contains("<Keyboard>")) {
			Log.w($"InputIconSpriteData\tNo icon for '{path}' found!\n\t\t{this.name}");
		}

		// With no exact match, it retries the parent path and logs a warning per miss, except for
		// keyboard paths. For example, '<Gamepad>/leftStick/up' falls back to
		// '<Gamepad>/leftStick', which has fewer than three segments, so the search ends there if
		// that path is also missing.
		var segments	= path.Split('/');
		if(segments.Length < 3) {
			icon		= default;
			return false;
		}

		var parentPath	= path.Substring(0, path.Length - (1 + segments[segments.Length - 1].Length));
		return TryGetIcon(parentPath, out icon);
	}

	public void Add(string path) {
		foreach (var icon in icons) {
			if(icon.path == path) { return;}			
		}

		icons.Add(new GamepadIcon() { path = path });
	}

	public void Sort() {
		// Null and blank paths are removed first, since CompareTo on a null path would throw.
		RemoveEmptyEntries();

		icons.Sort((x, y) => x.path.CompareTo(y.path));
	}

	private void RemoveEmptyEntries() {
		// Entries are collected first, because removing from the list inside its own foreach would
		// throw.
		var unusedEntries = new List<GamepadIcon>();
		foreach (var entry in icons) {
			if(string.IsNullOrWhiteSpace(entry.path)) {
				unusedEntries.Add(entry);
				continue;
			}
		}

		foreach (var tossToTheTrashBin in unusedEntries) {
			icons.Remove(tossToTheTrashBin);
		}
	}

	[System.Serializable]
	private struct GamepadIcon {
		public string	path;
		public Sprite	icon;
	}
}
