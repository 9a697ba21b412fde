// Stand-in for Unity's assets and scene components (UnityEngine.dll): textures, sprites, cameras, meshes, the
// canvas group, the scripts' attributes and Resources. Nothing is drawn: they hold the values that the scripts set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

	public class Texture2D : Object {
		public int width, height;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
			this.width = width;
			this.height = height;
		}
	}

	public enum TextureFormat {
		ARGB32
	}

	public class Sprite : Object {
		public Texture2D texture;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { texture = texture };
		}
	}

	public class Camera : Behaviour {
		public Rect rect = new Rect(0, 0, 1, 1);
		public int cullingMask = -1;
	}

	public class Mesh : Object {
		public Vector2[] uv = new Vector2[0];
	}

	public class MeshFilter : Component {
		public Mesh mesh = new Mesh();
	}

	public class MeshRenderer : Component {
	}

	public class CanvasGroup : Component {
		public float alpha = 1;
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponentAttribute : Attribute {
		public RequireComponentAttribute(Type type) {
		}
	}

	public class TooltipAttribute : Attribute {
		public TooltipAttribute(string tooltip) {
		}
	}

	public static class Resources {
		// Reads Resources/<path>.prefab beside the program, in Unity's YAML form: the objects (class 1) by m_Name, their
		// parents from their transforms (class 224) and their components (class 114) by m_EditorClassIdentifier.
		public static T Load<T>(string path) where T : Object {
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");
			if (!File.Exists(file)) return null;
			List<string[]> documents = File.ReadAllText(file).Split("--- !u!").Skip(1).Select(d => d.Split('\n')).ToList();
			Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
			foreach (string[] lines in documents.Where(d => Kind(d) == "1"))
				objects[Id(lines)] = new GameObject(Field(lines, "m_Name"));
			foreach (string[] lines in documents.Where(d => Kind(d) != "1"))
				objects[Id(lines)] = objects[Field(lines, "m_GameObject")];
			GameObject root = null;
			foreach (string[] lines in documents) {
				if (Kind(lines) == "224" && Field(lines, "m_Father") == "0")
					root = objects[Id(lines)];
				else if (Kind(lines) == "224")
					objects[Id(lines)].transform.SetParent(objects[Field(lines, "m_Father")].transform, false);
				else if (Kind(lines) == "114")
					objects[Id(lines)].AddComponent(typeof(Object).Assembly.GetType(Field(lines, "m_EditorClassIdentifier").Split("::")[1]));
			}
			GameObject.roots.Remove(root);
			return root as T;
		}

		static string Kind(string[] lines) {
			return lines[0].Split(' ')[0];
		}

		static string Id(string[] lines) {
			return lines[0].Split('&')[1].Trim();
		}

		// A field's value, or the fileID that it points to.
		static string Field(string[] lines, string key) {
			string line = lines.First(l => l.Trim().StartsWith(key + ":"));
			return line.Substring(line.IndexOf(':') + 1).Trim().Trim('{', '}').Replace("fileID: ", "");
		}

		public static void UnloadUnusedAssets() {
		}
	}
}
