// Stand-in for the Unity editor's scene and prefab files: scenes are not written, so a scene builder
// (registered by the host in Engine.Scenes) names its objects and their scripts, and every field the
// scene file would fill (public or [SerializeField], of an engine or store-asset type, arrays of them and
// [Serializable] classes) gets a blank placeholder named after its field. A field whose type is a script
// of the scene points at that script. Fields named in Prefabs become prefab assets carrying the named
// scripts, which Instantiate clones into the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class SceneSetup
	{
		/// <summary>The length of a placeholder array that the code did not size itself.</summary>
		public static int DefaultArrayLength = 20;
		/// <summary>Prefab fields by name, with the scripts the prefab carries.</summary>
		public static readonly Dictionary<string, Type[]> Prefabs = new Dictionary<string, Type[]>();
		/// <summary>The tags of prefabs, by field name.</summary>
		public static readonly Dictionary<string, string> Tags = new Dictionary<string, string>();
		/// <summary>GameObject placeholders start inactive (panels and popups the code shows), except these.</summary>
		public static readonly HashSet<string> Active = new HashSet<string>();
		/// <summary>Widgets (by field name) that start transparent, such as a checkbox's unticked mark.</summary>
		public static readonly HashSet<string> Transparent = new HashSet<string>();
		/// <summary>The GameObject placeholders of the loaded scene (panels and popups), for the host to list.</summary>
		public static readonly List<GameObject> Panels = new List<GameObject>();

		static readonly List<Component> scripts = new List<Component>();
		static readonly Dictionary<string, GameObject> prefabAssets = new Dictionary<string, GameObject>();

		/// <summary>Adds an object with the given scripts to the scene being built.</summary>
		public static GameObject Add(string name, params Type[] components)
		{
			return Engine.Build(() =>
			{
				var go = new GameObject(name);
				foreach (Type t in components) scripts.Add(Engine.AddComponent(go, t, false));
				return go;
			});
		}

		/// <summary>Fills the fields of the scripts added since the last call (the engine calls it after a scene is built).</summary>
		internal static void FillScene()
		{
			Panels.RemoveAll(p => !Object.Alive(p));
			List<Component> added = scripts.ToList();
			scripts.Clear();
			Engine.Build(() => { foreach (Component c in added) Fill(c, c.gameObject, "", added); return 0; });
		}

		static void Fill(object target, GameObject owner, string prefix, List<Component> sceneScripts)
		{
			foreach (FieldInfo f in Engine.Fields(target.GetType()))
			{
				if (f.IsInitOnly || f.IsNotSerialized) continue;
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
				string name = prefix + f.Name;
				Type type = f.FieldType;
				object value = f.GetValue(target);
				if (type.IsArray && Fillable(type.GetElementType()))
				{
					var array = value as Array ?? Array.CreateInstance(type.GetElementType(), DefaultArrayLength);
					for (int i = 0; i < array.Length; i++)
						if (array.GetValue(i) == null || array.GetValue(i) is Object o && !o)
							array.SetValue(Make(type.GetElementType(), f.Name, name + "[" + i + "]", owner, sceneScripts), i);
					f.SetValue(target, array);
				}
				else if (Fillable(type) && (value == null || value is Object o && !o))
					f.SetValue(target, Make(type, f.Name, name, owner, sceneScripts));
			}
		}

		static bool Fillable(Type type)
		{
			if (typeof(Object).IsAssignableFrom(type)) return true;
			return type.IsClass && !type.IsAbstract && type.GetCustomAttribute<SerializableAttribute>() != null
				&& type.Assembly != typeof(object).Assembly && type.GetConstructor(Type.EmptyTypes) != null;
		}

		static object Make(Type type, string field, string name, GameObject owner, List<Component> sceneScripts)
		{
			if (Prefabs.TryGetValue(field, out Type[] carried) && (type == typeof(Transform) || type == typeof(GameObject)))
			{
				GameObject prefab = Prefab(field, carried);
				return type == typeof(Transform) ? prefab.transform : prefab;
			}
			if (typeof(Component).IsAssignableFrom(type) && type.Assembly != typeof(Engine).Assembly)
			{
				Component existing = sceneScripts.FirstOrDefault(s => type.IsInstanceOfType(s));
				// A prefab cannot point at a scene's script: the code sets such fields itself.
				if (existing != null || owner.asset) return existing;
			}
			if (type == typeof(GameObject))
			{
				var go = new GameObject(name, owner.asset) { active = Active.Contains(name) || Active.Contains(field) };
				go.transform.SetParent(owner.transform, false);
				if (!owner.asset) Panels.Add(go);
				return go;
			}
			if (type == typeof(Transform)) return Child(name, owner).transform;
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject child = Child(name, owner);
				Component c = Engine.AddComponent(child, type, false);
				if (c is UIWidget widget && Transparent.Contains(field)) widget.alpha = 0f;
				if (type.Assembly != typeof(Engine).Assembly) Fill(c, child, "", sceneScripts);
				return c;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				ConstructorInfo ctor = type.GetConstructor(Type.EmptyTypes);
				var blank = ctor != null ? (Object)ctor.Invoke(null) : new Texture2D(1, 1);
				blank.name = name;
				return blank;
			}
			object holder = Activator.CreateInstance(type);
			Fill(holder, owner, name + ".", sceneScripts);
			return holder;
		}

		/// <summary>A placeholder for a component field, under a parent of its own (code toggles a widget's parent).</summary>
		static GameObject Child(string name, GameObject owner)
		{
			var holder = new GameObject(name + "/", owner.asset);
			holder.transform.SetParent(owner.transform, false);
			var go = new GameObject(name, owner.asset);
			go.transform.SetParent(holder.transform, false);
			return go;
		}

		static GameObject Prefab(string field, Type[] carried)
		{
			if (prefabAssets.TryGetValue(field, out GameObject existing) && Object.Alive(existing)) return existing;
			var prefab = prefabAssets[field] = new GameObject(field, true);
			if (Tags.TryGetValue(field, out string tag)) prefab.tag = tag;
			var parts = carried.Select(t => Engine.AddComponent(prefab, t, false)).ToList();
			foreach (Component c in parts) Fill(c, prefab, "", parts);
			return prefab;
		}
	}
}
