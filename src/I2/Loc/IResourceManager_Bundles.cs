/*
 * Declares a contract for loading a Unity object of a requested type from a bundle path.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

namespace I2.Loc
{
	public interface IResourceManager_Bundles
	{
		Object		LoadFromBundle( string path, Type assetType );
	}
}
