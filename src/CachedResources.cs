/*
 * Caches Resources.Load results by path in a static dictionary, so each path loads once.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CachedResources {
	private static Dictionary<string,UnityEngine.Object> resourceCache = new Dictionary<string,UnityEngine.Object>();

	public static T Load<T>(string path) where T:UnityEngine.Object {
		if (!resourceCache.ContainsKey(path)) {
			resourceCache[path] = Resources.Load<T>(path);
		}
		// A path first loaded as another type makes this cast throw.
		return (T)resourceCache[path];
	}
}
