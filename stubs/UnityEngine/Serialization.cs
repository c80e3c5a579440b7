// Stand-in for Unity's engine (UnityEngine): what Unity's serializer does to scripts' inspector fields.
// Filler: Unity never leaves a serialized string, array, list or [Serializable] object null; objects
// that a scene load or prefab creates also get their object references filled (a blank placeholder
// object carrying the field's type; for a GameObject field, a blank prefab asset). Cloner:
// Instantiate, a deep copy of a hierarchy whose references into the copied hierarchy point at the
// copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Filler
	{
		internal const int MaxReferenceDepth = 3;
		/// <summary>
		/// Unity's serializer stops at a nesting depth of 10, but this stub stops filling nested
		/// data after 7 levels.
		/// </summary>
		private const int MaxDataDepth = 7;

		private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		// The fields Unity serializes on an object of this type.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] found;
			if (s_fields.TryGetValue(type, out found))
				return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
						continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
						continue;
					if (!IsSerializableType(f.FieldType, 0))
						continue;
					list.Add(f);
				}
			}
			found = list.ToArray();
			s_fields[type] = found;
			return found;
		}

		private static bool IsFrameworkType(Type t)
		{
			string asm = t.Assembly.GetName().Name;
			return asm == "mscorlib" || asm == "netstandard" || asm.StartsWith("System", StringComparison.Ordinal) || asm.StartsWith("Microsoft", StringComparison.Ordinal);
		}

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !IsFrameworkType(t);
		}

		internal static bool IsList(Type t)
		{
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
		}

		internal static bool IsSerializableType(Type t, int depth)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string))
				return true;
			if (typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsValueType)
				return t.Assembly == typeof(Object).Assembly || (t.IsSerializable && !t.IsGenericType && !IsFrameworkType(t)) || t == typeof(decimal);
			if (depth > 0)
				return IsSerializableClass(t);
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
			if (IsList(t))
				return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
			return IsSerializableClass(t);
		}

		// Strings, arrays, lists and [Serializable] objects that are null become empty/new, as Unity leaves them.
		internal static void FillData(object target)
		{
			FillData(target, 0);
		}

		private static void FillData(object target, int depth)
		{
			if (depth > MaxDataDepth)
				return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (value == null)
				{
					if (t == typeof(string))
						f.SetValue(target, "");
					else if (t.IsArray)
						f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
					else if (IsList(t))
						f.SetValue(target, Activator.CreateInstance(t));
					else if (IsSerializableClass(t) && depth < MaxDataDepth)
					{
						object created = Create(t);
						if (created != null)
						{
							f.SetValue(target, created);
							FillData(created, depth + 1);
						}
					}
				}
				else if (IsSerializableClass(t) && t.IsInstanceOfType(value))
				{
					FillData(value, depth + 1);
				}
			}
		}

		internal static object Create(Type t)
		{
			try
			{
				return Activator.CreateInstance(t, true);
			}
			catch (Exception)
			{
				return null;
			}
		}

		// Fills the null object references of the components a scene or prefab build created.
		internal static void FillReferences(Engine.BuildContext ctx)
		{
			List<Component> scene = new List<Component>(ctx.added);
			for (int i = 0; i < ctx.added.Count; i++)
			{
				Component c = ctx.added[i];
				if (Object.IsNull(c) || c.m_fillDepth >= MaxReferenceDepth)
					continue;
				// In Unity a reference field that the scene or prefab leaves unassigned stays
				// null, but this stub fills it with an object it finds or a placeholder. A
				// component added as a placeholder joins ctx.added with m_fillDepth one higher, so
				// this loop fills it in turn, which stops at MaxReferenceDepth.
				FillReferences(c, c, c.m_fillDepth, ctx, 0);
			}
		}

		private static void FillReferences(Component owner, object target, int depth, Engine.BuildContext ctx, int dataDepth)
		{
			if (dataDepth > MaxDataDepth)
				return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (typeof(Object).IsAssignableFrom(t))
				{
					if (!Object.IsNull((Object)value))
						continue;
					Object filled = Placeholder(owner, f.Name, t, depth, ctx);
					if (filled != null)
						f.SetValue(target, filled);
				}
				else if (value != null && IsSerializableClass(t))
				{
					FillReferences(owner, value, depth, ctx, dataDepth + 1);
				}
			}
		}

		private static Type ConcreteType(Type t)
		{
			if (t == typeof(Collider))
				return typeof(BoxCollider);
			if (t == typeof(Renderer))
				return typeof(MeshRenderer);
			if (t == typeof(Texture))
				return typeof(Texture2D);
			if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t.IsAbstract || t.ContainsGenericParameters)
				return null;
			return t;
		}

		private static Object Placeholder(Component owner, string fieldName, Type fieldType, int depth, Engine.BuildContext ctx)
		{
			Type t = ConcreteType(fieldType);
			if (t == null)
				return null;
			string name = PlaceholderName(fieldName);
			if (t == typeof(GameObject))
				return NewAssetPlaceholder(name);
			if (t == typeof(Transform))
				return NewPlaceholder(owner, name).transform;
			if (typeof(Component).IsAssignableFrom(t))
			{
				// What the scene or prefab wires, for a type of the owner's own code: an object of
				// that type in the owner's hierarchy, else the only one in the scene. A prefab cannot
				// point into the scene, so there the field stays empty until the script finds it.
				if (t.Assembly == owner.GetType().Assembly)
				{
					Component existing = HierarchyComponent(owner, t);
					if (existing != null)
						return existing;
					existing = UniqueSceneComponent(t);
					if (existing != null)
						return ctx.asset ? null : existing;
				}
				GameObject go = NewPlaceholder(owner, name);
				int before = ctx.added.Count;
				Component c = go.AddComponent(t);
				for (int i = before; i < ctx.added.Count; i++)
					ctx.added[i].m_fillDepth = depth + 1;
				return c;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(t))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(t);
				if (so != null)
					so.name = name;
				return so;
			}
			Object asset = Create(t) as Object;
			if (asset != null)
				asset.name = name;
			return asset;
		}

		// A blank object, child of the owner's.
		private static GameObject NewPlaceholder(Component owner, string name)
		{
			GameObject go = new GameObject(name);
			go.m_isPlaceholder = true;
			go.m_transform.SetParent(owner.transform, false);
			return go;
		}

		// A blank prefab: an asset outside the scene, as a referenced prefab is in Unity; it runs
		// nothing, only the copies Instantiate makes of it do.
		private static GameObject NewAssetPlaceholder(string name)
		{
			Engine.BuildContext ctx = Engine.BeginBuild(true, false);
			GameObject go;
			try
			{
				go = new GameObject(name);
				go.m_isPlaceholder = true;
			}
			finally
			{
				Engine.EndBuild(ctx);
			}
			return go;
		}

		private static string PlaceholderName(string fieldName)
		{
			if (fieldName.StartsWith("m_", StringComparison.Ordinal))
				fieldName = fieldName.Substring(2);
			return fieldName;
		}

		// The component of that type on the owner's object or its parents, else the only one below
		// the owner's root (placeholders aside).
		private static Component HierarchyComponent(Component owner, Type t)
		{
			// One object is not wired into two fields of the owner.
			HashSet<object> used = new HashSet<object>();
			foreach (FieldInfo f in SerializedFields(owner.GetType()))
			{
				object v = f.GetValue(owner);
				if (v is Object)
					used.Add(v);
			}
			for (Transform tr = owner.transform; tr != null; tr = tr.m_parent)
			{
				if (tr.m_gameObject.m_isPlaceholder)
					continue;
				Component c = tr.m_gameObject.GetComponent(t);
				if (c != null && c != owner && !used.Contains(c))
					return c;
			}
			Component found = null;
			foreach (Component c in owner.transform.root.gameObject.GetComponentsInChildren(t, true))
			{
				if (c == owner || IsUnderPlaceholder(c.m_gameObject) || used.Contains(c))
					continue;
				if (found != null)
					return null;
				found = c;
			}
			return found;
		}

		// A scene object (not a placeholder) that is the only one carrying that type: what the scene wires.
		private static Component UniqueSceneComponent(Type t)
		{
			Component found = null;
			foreach (Object o in Engine.FindObjects(t, true))
			{
				Component c = o as Component;
				if (c == null || c.m_gameObject.m_isPlaceholder || IsUnderPlaceholder(c.m_gameObject))
					continue;
				if (found != null)
					return null;
				found = c;
			}
			return found;
		}

		private static bool IsUnderPlaceholder(GameObject go)
		{
			for (Transform tr = go.m_transform; tr != null; tr = tr.m_parent)
			{
				if (tr.m_gameObject.m_isPlaceholder)
					return true;
			}
			return false;
		}
	}

	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				ScriptableObject so = copy as ScriptableObject;
				if (so != null)
					Engine.s_scriptables.Add(so);
				return copy;
			}
			GameObject source = go ?? comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			Engine.BuildContext ctx = Engine.BeginBuild(false, false);
			GameObject clone;
			try
			{
				clone = CloneHierarchy(source, map);
				clone.name = source.name + "(Clone)";
				if (position.HasValue)
					clone.transform.position = position.Value;
				if (rotation.HasValue)
					clone.transform.rotation = rotation.Value;
				foreach (KeyValuePair<Object, Object> kv in map)
				{
					Component src = kv.Key as Component;
					if (src != null && !(src is Transform))
					{
						CopyFields(src, (Component)kv.Value, map);
						((Component)kv.Value).EngineCopyFrom(src);
					}
				}
			}
			finally
			{
				Engine.EndBuild(ctx);
			}
			if (go != null)
				return clone;
			Object result;
			map.TryGetValue(comp, out result);
			return result;
		}

		private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(source.name);
			clone.m_activeSelf = source.m_activeSelf;
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.m_isPlaceholder = source.m_isPlaceholder;
			clone.m_transform.CopyLocalFrom(source.m_transform);
			map[source] = clone;
			map[source.m_transform] = clone.m_transform;
			foreach (Component c in source.m_components)
			{
				if (c is Transform || Object.IsNull(c) || c.m_removed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_gameObject = clone;
				copy.m_fillDepth = c.m_fillDepth;
				Behaviour b = c as Behaviour;
				if (b != null)
					((Behaviour)copy).m_enabled = b.m_enabled;
				clone.m_components.Add(copy);
				Engine.RegisterComponent(copy);
				Engine.CurrentBuild.added.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.m_transform.m_children)
			{
				GameObject childClone = CloneHierarchy(child.m_gameObject, map);
				childClone.m_transform.m_parent = clone.m_transform;
				clone.m_transform.m_children.Add(childClone.m_transform);
			}
			return clone;
		}

		private static readonly Dictionary<Type, FieldInfo[]> s_allFields = new Dictionary<Type, FieldInfo[]>();

		private static FieldInfo[] AllFields(Type type)
		{
			FieldInfo[] found;
			if (s_allFields.TryGetValue(type, out found))
				return found;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsLiteral)
						list.Add(f);
				}
			}
			found = list.ToArray();
			s_allFields[type] = found;
			return found;
		}

		// Serialized fields are deep-copied (references remapped); other plain values and object
		// references are copied as they are; other containers keep what the constructor made.
		private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			HashSet<FieldInfo> serialized = new HashSet<FieldInfo>(Filler.SerializedFields(src.GetType()));
			foreach (FieldInfo f in AllFields(src.GetType()))
			{
				if (f.IsInitOnly && !f.FieldType.IsValueType)
					continue;
				object value = f.GetValue(src);
				Type t = f.FieldType;
				if (serialized.Contains(f))
					f.SetValue(dst, CopyValue(value, map, 0));
				else if (t.IsValueType || t == typeof(string))
					f.SetValue(dst, value);
				else if (value is Object)
					f.SetValue(dst, Remap((Object)value, map));
			}
		}

		private static Object Remap(Object value, Dictionary<Object, Object> map)
		{
			Object mapped;
			if ((object)value != null && map.TryGetValue(value, out mapped))
				return mapped;
			return value;
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return null;
			Object o = value as Object;
			if (o != null)
				return Remap(o, map);
			Type t = value.GetType();
			if (t.IsValueType || t == typeof(string))
				return value;
			if (depth > 7)
				return null;
			Array array = value as Array;
			if (array != null)
			{
				if (array.Rank != 1)
					return value;
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (Filler.IsList(t))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			if (Filler.IsSerializableClass(t))
			{
				object copy = Filler.Create(t);
				if (copy == null)
					return value;
				foreach (FieldInfo f in Filler.SerializedFields(t))
					f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
				return copy;
			}
			return value;
		}

		private class ReferenceComparer : IEqualityComparer<Object>
		{
			public static readonly ReferenceComparer Instance = new ReferenceComparer();

			public bool Equals(Object x, Object y)
			{
				return ReferenceEquals(x, y);
			}

			public int GetHashCode(Object obj)
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
			}
		}
	}
}
