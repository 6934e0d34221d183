// Stand-in for the Unity engine's assets: Resources (read from <dataPath>/Resources), the stand-in prefab
// format (XML), AssetBundle (a zip laid out like a Resources folder), TextAsset, Texture2D, Font,
// AudioClip, Material, Shader, Mesh and the async operations.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Xml;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Unity's isDone stays false until the operation ends. Here every operation is already
		/// done, because the load runs inside the call that returns it, and progress is fixed at 1.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public int priority;
	}
	public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }
	public class AssetBundleRequest : AsyncOperation { public Object asset { get; internal set; } }

	public class TextAsset : Object
	{
		internal byte[] data = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
		public override string ToString() { return text; }
	}

	public class Texture : Object
	{
		public int width, height;
		public TextureWrapMode wrapMode;
	}
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// This stub ignores the format and mipmap arguments, while Unity's texture keeps the
		/// format it was created with.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>Reads the size from a PNG or JPEG header; false when the bytes are no image.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only width and height change here. Unity's LoadImage also decodes the pixels into
			// the texture, which this stub never stores.
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length; )
				{
					if (data[i] != 0xFF) return false;
					int marker = data[i + 1], len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC2) { height = (data[i + 5] << 8) | data[i + 6]; width = (data[i + 7] << 8) | data[i + 8]; return true; }
					i += 2 + len;
				}
			}
			return false;
		}
	}

	public class Font : Object
	{
		public Material material;
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, unlike Unity, whose Shader.Find returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public int renderQueue = 2000;
		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
		public Material(Material source)
		{
			shader = source.shader; renderQueue = source.renderQueue; name = source.name;
			foreach (KeyValuePair<string, object> kv in source.props) props[kv.Key] = kv.Value;
		}
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		/// <summary>
		/// This is true for _Color and _MainTex on every material and for any name once set,
		/// whereas Unity answers from the shader's declared properties.
		/// </summary>
		public bool HasProperty(string name) { return props.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
		public void SetColor(string name, Color value) { props[name] = value; }
		public Color GetColor(string name) { object v; return props.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { object v; return props.TryGetValue(name, out v) ? v as Texture : null; }
		public void SetFloat(string name, float value) { props[name] = value; }
		public float GetFloat(string name) { object v; return props.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public void SetVector(string name, Vector4 value) { props[name] = value; }
		public Vector4 GetVector(string name) { object v; return props.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
		public void EnableKeyword(string keyword) { props["#" + keyword] = true; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		internal static void ClearCache() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			Object asset;
			if (!cache.TryGetValue(path, out asset))
			{
				string file = AssetFiles.Match(Path.Combine(Application.dataPath, "Resources"), path);
				asset = file == null ? null : AssetFiles.Create(path, Path.GetExtension(file), File.ReadAllBytes(file));
				if (asset != null) cache[path] = asset;
			}
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type) }; }
		public static void UnloadAsset(Object asset)
		{
			foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(cache)) if (kv.Value == asset) cache.Remove(kv.Key);
		}
		/// <summary>
		/// This stub returns an operation that is already done and frees nothing: the Resources
		/// cache keeps its entries. Unity unloads the assets that nothing refers to.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public class AssetBundle : Object
	{
		ZipArchive zip;
		readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static AssetBundle CreateFromFile(string path)
		{
			if (!File.Exists(path)) return null;
			return Open(File.OpenRead(path), Path.GetFileNameWithoutExtension(path));
		}
		public static AssetBundle CreateFromMemoryImmediate(byte[] binary) { return Open(new MemoryStream(binary), ""); }
		static AssetBundle Open(Stream stream, string name)
		{
			try { return new AssetBundle { zip = new ZipArchive(stream, ZipArchiveMode.Read), name = name }; }
			catch (InvalidDataException) { stream.Dispose(); Debug.LogError("AssetBundle: not a bundle: " + name); return null; }
		}
		ZipArchiveEntry Entry(string path)
		{
			path = path.Replace('\\', '/');
			foreach (ZipArchiveEntry e in zip.Entries)
			{
				string n = e.FullName;
				int dot = n.LastIndexOf('.');
				if (string.Equals(dot > n.LastIndexOf('/') ? n.Substring(0, dot) : n, path, StringComparison.OrdinalIgnoreCase)) return e;
			}
			return null;
		}
		public bool Contains(string name) { return zip != null && Entry(name) != null; }
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			if (zip == null) return null;
			Object asset;
			if (!loaded.TryGetValue(name, out asset))
			{
				ZipArchiveEntry e = Entry(name);
				if (e == null) return null;
				MemoryStream ms = new MemoryStream();
				using (Stream s = e.Open()) s.CopyTo(ms);
				asset = AssetFiles.Create(name, Path.GetExtension(e.FullName), ms.ToArray());
				loaded[name] = asset;
			}
			return asset != null && type.IsInstanceOfType(asset) ? asset : null;
		}
		public T LoadAsset<T>(string name) where T : Object { return Load(name, typeof(T)) as T; }
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Load(name, type) }; }
		/// <summary>
		/// The argument is ignored: objects already loaded stay usable either way, whereas Unity's
		/// Unload(true) destroys them.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (zip != null) zip.Dispose();
			zip = null;
			loaded.Clear();
		}
	}

	/// <summary>Finds an asset file by its extension-less path and makes the asset from its bytes.</summary>
	static class AssetFiles
	{
		static readonly string[] order = { ".prefab", ".bytes", ".txt", ".xml", ".lua", ".json", ".csv", ".png", ".jpg", ".ttf", ".fontsettings", ".ogg", ".wav", ".mat", ".asset" };

		internal static string Match(string root, string path)
		{
			string full = Path.Combine(root, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			foreach (string ext in order) if (File.Exists(full + ext)) return full + ext;
			foreach (string f in Directory.GetFiles(dir, name + ".*")) if (Path.GetFileNameWithoutExtension(f) == name) return f;
			return null;
		}

		internal static Object Create(string path, string ext, byte[] data)
		{
			string name = Path.GetFileName(path);
			switch (ext.ToLowerInvariant())
			{
				case ".prefab": return PrefabLoader.Load(name, Encoding.UTF8.GetString(data));
				case ".png": case ".jpg":
				{
					Texture2D t = new Texture2D(0, 0) { name = name };
					t.LoadImage(data);
					return t;
				}
				case ".ttf": case ".fontsettings": return new Font { name = name, material = new Material(Shader.Find("Font")) };
				// Length comes from a WAV header only. An .ogg file fails the RIFF check in
				// WavLength and gets 0, where Unity's AudioClip reports its real duration.
				case ".ogg": case ".wav": return new AudioClip { name = name, length = WavLength(data) };
				case ".mat": return new Material(Shader.Find("Diffuse")) { name = name };
				default: return new TextAsset { name = name, data = data };
			}
		}

		static float WavLength(byte[] d)
		{
			if (d.Length < 44 || d[0] != 'R' || d[8] != 'W') return 0f;
			int byteRate = BitConverter.ToInt32(d, 28);
			return byteRate > 0 ? (d.Length - 44) / (float)byteRate : 0f;
		}
	}

	/// <summary>The stand-in prefab format: nested GameObject elements, other elements are components.</summary>
	public static class PrefabLoader
	{
		public static GameObject Load(string name, string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			bool was = Engine.creatingAssets;
			Engine.creatingAssets = true;
			try
			{
				List<KeyValuePair<Component, XmlElement>> pending = new List<KeyValuePair<Component, XmlElement>>();
				GameObject root = Build(doc.DocumentElement, null, pending);
				if (root.name == "") root.name = name;
				foreach (KeyValuePair<Component, XmlElement> kv in pending)
					foreach (XmlAttribute a in kv.Value.Attributes) Assign(kv.Key, a.Name, a.Value, root);
				return root;
			}
			finally { Engine.creatingAssets = was; }
		}

		static GameObject Build(XmlElement e, GameObject parent, List<KeyValuePair<Component, XmlElement>> pending)
		{
			GameObject go = new GameObject(e.GetAttribute("name"), true);
			if (e.HasAttribute("layer")) go.layer = int.Parse(e.GetAttribute("layer"), CultureInfo.InvariantCulture);
			if (e.HasAttribute("tag")) go.tag = e.GetAttribute("tag");
			if (e.HasAttribute("active")) go.SetActiveFlag(bool.Parse(e.GetAttribute("active")));
			if (parent != null) go.transform.parent_Set(parent.transform);
			foreach (XmlNode n in e.ChildNodes)
			{
				XmlElement c = n as XmlElement;
				if (c == null) continue;
				if (c.Name == "GameObject") { Build(c, go, pending); continue; }
				Type type = Engine.FindType(c.Name);
				if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogWarning("Prefab: unknown component " + c.Name); continue; }
				Component comp = c.Name == "Transform" ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
				pending.Add(new KeyValuePair<Component, XmlElement>(comp, c));
				Animation anim = comp as Animation;
				if (anim != null)
					foreach (XmlElement clip in c.GetElementsByTagName("Clip"))
						anim.AddClip(new AnimationClip
						{
							name = clip.GetAttribute("name"),
							length = clip.HasAttribute("length") ? float.Parse(clip.GetAttribute("length"), CultureInfo.InvariantCulture) : 0f,
							eventFunction = clip.HasAttribute("event") ? clip.GetAttribute("event") : null,
						}, clip.GetAttribute("name"));
			}
			return go;
		}

		static void Assign(Component target, string member, string text, GameObject root)
		{
			for (Type t = target.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				FieldInfo f = t.GetField(member, flags);
				if (f != null) { f.SetValue(target, Convert(text, f.FieldType, root)); return; }
				PropertyInfo p = t.GetProperty(member, flags);
				if (p != null && p.CanWrite) { p.SetValue(target, Convert(text, p.PropertyType, root), null); return; }
			}
			Debug.LogWarning("Prefab: " + target.GetType().Name + " has no member " + member);
		}

		internal static object Convert(string text, Type type, GameObject root)
		{
			if (type == typeof(string)) return text;
			if (type.IsEnum) return Enum.Parse(type, text);
			if (type == typeof(bool)) return bool.Parse(text);
			if (type.IsPrimitive) return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			float[] v = null;
			if (type.IsValueType)
			{
				string[] parts = text.Split(',');
				v = new float[Math.Max(parts.Length, 4)];
				for (int i = 0; i < parts.Length; i++) v[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
				if (parts.Length < 4 && type == typeof(Color)) v[3] = 1f;
			}
			if (type == typeof(Vector2)) return new Vector2(v[0], v[1]);
			if (type == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
			if (type == typeof(Vector4)) return new Vector4(v[0], v[1], v[2], v[3]);
			if (type == typeof(Quaternion)) return Quaternion.Euler(v[0], v[1], v[2]);
			if (type == typeof(Color)) return new Color(v[0], v[1], v[2], v[3]);
			if (type == typeof(Rect)) return new Rect(v[0], v[1], v[2], v[3]);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Transform t = text == "" || text == "." ? root.transform : root.transform.Find(text);
				if (t == null) return null;
				return type == typeof(GameObject) ? (object)t.gameObject : t.GetComponent(type);
			}
			if (typeof(Object).IsAssignableFrom(type)) return Resources.Load(text, type);
			if (type.IsArray)
			{
				string[] items = text.Length == 0 ? new string[0] : text.Split(';');
				Array arr = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i], type.GetElementType(), root), i);
				return arr;
			}
			throw new NotSupportedException("Prefab: can't set a " + type.Name + " from text");
		}
	}
}
