// Stand-in for the TexturePacker runtime loader (TPackManager): the registry of loaded atlases that TPClear empties.
using System.Collections.Generic;

public class TPAtlas {
	public bool loaded = true;

	public void unload() {
		loaded = false;
	}
}

public static class TPackManager {
	public static List<string> loadedAtlases = new List<string>();
	static readonly Dictionary<string, TPAtlas> atlases = new Dictionary<string, TPAtlas>();

	public static TPAtlas getAtlas(string name) {
		TPAtlas atlas;
		if (!atlases.TryGetValue(name, out atlas)) {
			atlas = new TPAtlas();
			atlases[name] = atlas;
		}
		return atlas;
	}

	public static void clear() {
		loadedAtlases.Clear();
		atlases.Clear();
	}
}
