// Stand-in for the Unity engine: Resources.Load reads text files under src/Resources and objects the host registered.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static string s_foundFolder;

		// The folder of the data files: env GAME_RESOURCES_DIR, else src/Resources found above the app's folder, else "".
		internal static string Folder
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
				if (!string.IsNullOrEmpty(env))
				{
					return env;
				}
				if (s_foundFolder == null)
				{
					for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
					{
						string candidate = Path.Combine(dir.FullName, "src", "Resources");
						if (Directory.Exists(candidate))
						{
							s_foundFolder = candidate;
							break;
						}
					}
				}
				return s_foundFolder ?? "";
			}
		}

		static Object Pick(Object obj, Type type)
		{
			if (obj == null)
			{
				return null;
			}
			if (type.IsInstanceOfType(obj))
			{
				return obj;
			}
			GameObject go = obj as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type))
			{
				return go.GetComponent(type);
			}
			return null;
		}

		/// <summary>
		/// The file is read from disk on each call, so repeated loads of one path give a new
		/// TextAsset each time. Unity hands back the same loaded asset.
		/// </summary>
		static TextAsset LoadFile(string path)
		{
			string folder = Folder;
			if (folder == "")
			{
				return null;
			}
			string full = Path.Combine(folder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
			{
				if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(full) && !file.EndsWith(".meta"))
				{
					TextAsset asset = new TextAsset(File.ReadAllBytes(file));
					asset.name = Path.GetFileName(full);
					return asset;
				}
			}
			return null;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			path = PlayerLoop.NormalizePath(path);
			Object obj;
			if (PlayerLoop.s_resources.TryGetValue(path, out obj))
			{
				Object picked = Pick(obj, systemTypeInstance);
				if (picked != null)
				{
					return picked;
				}
			}
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				return LoadFile(path);
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			path = PlayerLoop.NormalizePath(path);
			string prefix = path == "" ? "" : path + "/";
			List<string> keys = new List<string>();
			foreach (string key in PlayerLoop.s_resources.Keys)
			{
				if (key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || key.Equals(path, StringComparison.OrdinalIgnoreCase))
				{
					keys.Add(key);
				}
			}
			keys.Sort(StringComparer.OrdinalIgnoreCase);
			List<T> result = new List<T>();
			foreach (string key in keys)
			{
				T picked = Pick(PlayerLoop.s_resources[key], typeof(T)) as T;
				if (picked != null)
				{
					result.Add(picked);
				}
			}
			string folder = Folder;
			// Every file except .meta becomes a TextAsset, whatever its extension. Unity turns
			// only text-type files into TextAssets and imports others, such as images, as their
			// own asset types.
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && folder != "" && Directory.Exists(Path.Combine(folder, path)))
			{
				List<string> files = new List<string>(Directory.GetFiles(Path.Combine(folder, path), "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string file in files)
				{
					if (!file.EndsWith(".meta"))
					{
						TextAsset asset = new TextAsset(File.ReadAllBytes(file));
						asset.name = Path.GetFileNameWithoutExtension(file);
						result.Add((T)(Object)asset);
					}
				}
			}
			return result.ToArray();
		}
	}
}
