// Stands in for UnityEngine.Resources: Load builds assets from Resources/<path>.json under the Resources root:
// the UNITY_RESOURCES_PATH setting, or else the Resources/ folder beside Game.slnx, found walking up from the
// current folder and from the program's folder. Two shapes:
//   prefab:     {"name": "Button", "active": true, "tag": "Untagged", "layer": 0,
//                "components": [{"type": "Transform", "localPosition": {"x": 0, "y": 1, "z": 0}},
//                               {"type": "SomeScript", "Speed": 2, "Label": "#Child/Text", "Prefab": "Other/Path"}],
//                "children": [{...the same shape...}]}
//   data asset: {"type": "Level", "name": "Level1", "SomeField": 3, ...}   (a ScriptableObject, or an engine asset
//               such as a Texture2D: its blank object with the fields given)
// Only the fields that differ from the code's defaults need be given (public, [SerializeField] or private
// fields, or settable properties); numbers, strings and booleans as such; enums by name or number; structs
// (Vector3, Color, Rect ...) and [Serializable] classes as objects of their fields; lists and arrays as arrays.
// A field holding an engine object (GameObject, component, ScriptableObject, Texture ...) takes a string: the
// path of another asset, loaded the same way, or "#" / "#Child/Path" for the prefab's own root / a descendant
// (a component field takes that object's component); a data asset may also be given inline as {"type": ...}.
// The components a listed one's [RequireComponent] asks for are added if the file does not list them.
// As when Unity reads serialized data, the game's serialized lists, arrays and [Serializable] class fields left
// null are made empty, and in a prefab a GameObject or component field left unset gets a blank placeholder: a
// child named after the field, carrying the component asked for. A path with no file gives a blank placeholder
// of the type asked (a GameObject with that component, or an empty data asset). Loaded prefabs are templates,
// not in the scene: Instantiate makes the live copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		const BindingFlags kMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static string s_Root;

		class Context
		{
			public string Path;
			public GameObject Root;
			public readonly List<Action> Fixups = new List<Action>();
			public readonly List<Component> Components = new List<Component>();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (!s_Cache.TryGetValue(path, out asset))
			{
				string file = System.IO.Path.Combine(Root, path + ".json");
				if (File.Exists(file) && systemTypeInstance == typeof(TextAsset))
					asset = new TextAsset { name = LastPart(path), text = File.ReadAllText(file) };
				else if (File.Exists(file))
					asset = Build(JObject.Parse(File.ReadAllText(file)), path);
			}
			if (asset == null)
				return Placeholder(path, systemTypeInstance);
			return Pick(asset, systemTypeInstance);
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return EngineHost.FindLive(typeof(T), true).ConvertAll(o => (T)o).ToArray();
		}

		internal static void Reset()
		{
			s_Cache.Clear();
			s_Root = null;
		}

		static string Root
		{
			get
			{
				if (s_Root != null)
					return s_Root;
				string setting = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
				if (!string.IsNullOrEmpty(setting))
					return s_Root = setting;
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
						if (Directory.Exists(System.IO.Path.Combine(dir.FullName, "Resources")) && File.Exists(System.IO.Path.Combine(dir.FullName, "Game.slnx")))
							return s_Root = System.IO.Path.Combine(dir.FullName, "Resources");
				return s_Root = System.IO.Path.Combine(Directory.GetCurrentDirectory(), "Resources");
			}
		}

		static Object Pick(Object asset, Type type)
		{
			if (type.IsInstanceOfType(asset))
				return asset;
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type))
				return go.GetComponent(type);
			return null;
		}

		static string LastPart(string path)
		{
			return path.Substring(path.LastIndexOf('/') + 1);
		}

		/// <summary>A blank asset of the type asked for a path with no file.</summary>
		static Object Placeholder(string path, Type type)
		{
			string key = path + "|" + type.FullName;
			Object asset;
			if (s_Cache.TryGetValue(key, out asset))
				return asset;
			Debug.LogWarning("Resources.Load: no asset at '" + path + "'; a blank " + type.Name + " stands in.");
			asset = Blank(LastPart(path), type);
			s_Cache[key] = asset;
			return asset;
		}

		/// <summary>A blank object of the type: a GameObject (carrying the component asked for), an empty data
		/// asset, or a new object of another engine type.</summary>
		static Object Blank(string name, Type type)
		{
			Object asset = null;
			if (type.IsAbstract && type != typeof(Object))
				return null;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
				so.name = name;
				FillSerialized(so, null, 0);
				ScriptableObject.Wake(so);
				asset = so;
			}
			else if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name, true);
				asset = go;
				if (typeof(Component).IsAssignableFrom(type) && type != typeof(Transform))
				{
					Component c = go.AddComponentInternal(type);
					FillSerialized(c, null, 0);
					asset = c;
				}
			}
			else
			{
				asset = Create(type) as Object;
				if (asset != null)
					asset.name = name;
			}
			return asset;
		}

		static object Create(Type type)
		{
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			object o = RuntimeHelpers.GetUninitializedObject(type);
			if (o is Object)
				EngineHost.Track((Object)o);
			return o;
		}

		// ---- building

		static Object Build(JObject json, string path)
		{
			Context ctx = new Context { Path = path };
			if (json["type"] != null)
				return BuildAsset(json, path, ctx, true);
			bool wasBuilding = EngineHost.s_BuildingTemplate;
			EngineHost.s_BuildingTemplate = true;
			try
			{
				GameObject root = new GameObject(LastPart(path), true);
				s_Cache[path] = root;
				ctx.Root = root;
				BuildNode(json, root, ctx);
				foreach (Action fixup in ctx.Fixups)
					fixup();
				foreach (Component c in ctx.Components)
					FillSerialized(c, c.m_GameObject, 0);
				return root;
			}
			finally
			{
				EngineHost.s_BuildingTemplate = wasBuilding;
			}
		}

		static Object BuildAsset(JObject json, string path, Context ctx, bool cache)
		{
			Type type = EngineHost.FindType((string)json["type"]);
			if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsAbstract)
			{
				Debug.LogError("Resources: " + ctx.Path + ": '" + json["type"] + "' is not a data asset type");
				return null;
			}
			// Any other engine asset (a texture, a material) is its blank object with the fields the file gives.
			ScriptableObject so = typeof(ScriptableObject).IsAssignableFrom(type) ? (ScriptableObject)Activator.CreateInstance(type, true) : null;
			Object asset = so != null ? so : Blank(LastPart(path), type);
			asset.name = json["name"] != null ? (string)json["name"] : LastPart(path);
			if (cache)
				s_Cache[path] = asset;
			Populate(asset, json, ctx);
			if (so == null)
				return asset;
			FillSerialized(so, null, 0);
			ScriptableObject.Wake(so);
			return so;
		}

		static void BuildNode(JObject json, GameObject go, Context ctx)
		{
			if (json["name"] != null)
				go.name = (string)json["name"];
			if (json["active"] != null)
				go.m_ActiveSelf = (bool)json["active"];
			if (json["tag"] != null)
				go.tag = (string)json["tag"];
			if (json["layer"] != null)
				go.layer = (int)json["layer"];
			JArray components = json["components"] as JArray;
			List<Component> required = new List<Component>();   // added for a [RequireComponent], not yet given
			if (components != null)
				foreach (JObject entry in components)
				{
					Type type = EngineHost.FindType((string)entry["type"]);
					if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
					{
						Debug.LogError("Resources: " + ctx.Path + ": '" + entry["type"] + "' is not a component type");
						continue;
					}
					Component c = type == typeof(Transform) ? go.m_Transform : required.Find(r => r.GetType() == type);
					if (c != null)
						required.Remove(c);
					else
					{
						List<Component> added = new List<Component>();
						c = go.AddWithRequired(type, added);
						added.Remove(c);
						required.AddRange(added);
						ctx.Components.AddRange(added);
						ctx.Components.Add(c);
					}
					Populate(c, entry, ctx);
				}
			JArray children = json["children"] as JArray;
			if (children != null)
				foreach (JObject entry in children)
				{
					GameObject child = new GameObject(entry["name"] != null ? (string)entry["name"] : "GameObject", true);
					child.m_Transform.SetParentLocal(go.m_Transform);
					BuildNode(entry, child, ctx);
				}
		}

		static void Populate(object target, JObject json, Context ctx)
		{
			foreach (JProperty p in json.Properties())
			{
				if (p.Name == "type" || (p.Name == "name" && target is Object))
					continue;
				FieldInfo field = null;
				PropertyInfo property = null;
				for (Type t = target.GetType(); t != null && field == null && property == null; t = t.BaseType)
				{
					field = t.GetField(p.Name, kMembers);
					if (field == null)
					{
						property = t.GetProperty(p.Name, kMembers);
						if (property != null && (!property.CanWrite || property.GetIndexParameters().Length > 0))
							property = null;
					}
				}
				if (field == null && property == null)
				{
					Debug.LogWarning("Resources: " + ctx.Path + ": " + target.GetType().Name + " has no field '" + p.Name + "'");
					continue;
				}
				FieldInfo f = field;
				PropertyInfo pr = property;
				Action<object> assign = v =>
				{
					if (f != null)
						f.SetValue(target, v);
					else
						pr.SetValue(target, v, null);
				};
				try
				{
					object value = Convert(p.Value, field != null ? field.FieldType : property.PropertyType, ctx, assign);
					if (value != null || p.Value.Type == JTokenType.Null)
						assign(value);
				}
				catch (Exception e)
				{
					Debug.LogError("Resources: " + ctx.Path + ": " + target.GetType().Name + "." + p.Name + ": " + e.Message);
				}
			}
		}

		/// <summary>The value of a JSON token as the type asked. A "#path" reference is set later by assign.</summary>
		static object Convert(JToken token, Type type, Context ctx, Action<object> assign)
		{
			if (token.Type == JTokenType.Null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (token.Type == JTokenType.String)
				{
					string path = (string)token;
					if (path.StartsWith("#", StringComparison.Ordinal))
					{
						ctx.Fixups.Add(() => assign(Local(path.Substring(1), type, ctx)));
						return null;
					}
					return Load(path, type);
				}
				if (token is JObject && token["type"] != null)
					return BuildAsset((JObject)token, ctx.Path, ctx, false);
				Debug.LogError("Resources: " + ctx.Path + ": an engine object is given by its path, not " + token.Type);
				return null;
			}
			if (type.IsEnum)
				return token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, (long)token);
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				JArray items = (JArray)token;
				IList list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < items.Count; i++)
				{
					int index = i;
					object item = Convert(items[i], element, ctx, v => list[index] = v);
					if (type.IsArray)
						list[i] = item;
					else
						list.Add(item);
				}
				return list;
			}
			if (type == typeof(string) || type.IsPrimitive || type == typeof(decimal) || token.Type != JTokenType.Object)
				return token.ToObject(type);
			if (type.IsGenericType || type.Namespace != null && type.Namespace.StartsWith("System", StringComparison.Ordinal))
				return token.ToObject(type);
			object o = Create(type);
			Populate(o, (JObject)token, ctx);
			return o;
		}

		/// <summary>"#Child/Path" inside the prefab being built, as the type asked.</summary>
		static Object Local(string path, Type type, Context ctx)
		{
			if (ctx.Root == null)
				return null;
			Transform t = path.Length == 0 ? ctx.Root.m_Transform : ctx.Root.m_Transform.FindChild(path);
			if (t == null)
			{
				Debug.LogWarning("Resources: " + ctx.Path + ": no child '" + path + "'");
				return null;
			}
			if (type == typeof(GameObject) || type == typeof(Object))
				return t.m_GameObject;
			return t.m_GameObject.GetComponent(type);
		}

		/// <summary>As Unity's serialization leaves them: the game's serialized lists, arrays and [Serializable]
		/// class fields never null; in a prefab (owner given), GameObject and component fields left unset get a
		/// blank placeholder child carrying the component asked for.</summary>
		static void FillSerialized(object target, GameObject owner, int depth)
		{
			if (depth > 6)
				return;
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(kMembers))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						continue;
					Type type = f.FieldType;
					object value = f.GetValue(target);
					if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
					{
						if (owner == null || !ReferenceEquals(value, null) || type.IsAbstract)
							continue;
						GameObject blank = new GameObject(f.Name, true);
						blank.m_Transform.SetParentLocal(owner.m_Transform);
						Component c = null;
						if (type == typeof(Transform))
							c = blank.m_Transform;
						else if (type != typeof(GameObject))
							c = blank.AddComponentInternal(type);
						f.SetValue(target, c != null ? (object)c : blank);
						if (c != null && !(c is Transform))
							FillSerialized(c, null, depth + 1);
					}
					else if (value == null && type.IsArray)
						f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
					else if (value == null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(target, Activator.CreateInstance(type));
					else if (type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsSerializable && !typeof(Object).IsAssignableFrom(type)
						&& type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type) && !(type.Namespace ?? "").StartsWith("System", StringComparison.Ordinal))
					{
						if (value == null)
						{
							value = Create(type);
							f.SetValue(target, value);
						}
						FillSerialized(value, owner, depth + 1);
					}
				}
		}
	}
}
