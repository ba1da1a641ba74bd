// Stand-in for Unity's serializer (UnityEngine.StandIn): which fields are serialized, their defaults, view placeholders, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
	/// <summary>Field rules shared by AddComponent, the loader and Instantiate.</summary>
	internal static class Serializer
	{
		static readonly Assembly s_Engine = typeof(Object).Assembly;
		static readonly HashSet<Type> s_Core = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject), typeof(ScriptableObject), typeof(object), typeof(ValueType) };
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngineType(Type i_Type) => i_Type.Assembly == s_Engine;

		/// <summary>Game types: serialized fields (public or [SerializeField], not static, readonly or [NonSerialized]); engine types: all their own instance fields.</summary>
		internal static FieldInfo[] Fields(Type i_Type)
		{
			if (s_Fields.TryGetValue(i_Type, out FieldInfo[] l_Fields)) return l_Fields;
			List<FieldInfo> l_List = new List<FieldInfo>();
			for (Type l_T = i_Type; l_T != null && !s_Core.Contains(l_T); l_T = l_T.BaseType)
				foreach (FieldInfo l_F in l_T.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsEngineType(l_T) || (!l_F.IsNotSerialized && !l_F.IsInitOnly && (l_F.IsPublic || l_F.IsDefined(typeof(SerializeField))) && IsSerializable(l_F.FieldType)))
						l_List.Add(l_F);
			return s_Fields[i_Type] = l_List.ToArray();
		}

		static bool IsSerializable(Type i_Type)
		{
			if (i_Type.IsArray) return i_Type.GetArrayRank() == 1 && !i_Type.GetElementType().IsArray && IsSerializable(i_Type.GetElementType());
			if (IsList(i_Type)) return IsSerializable(i_Type.GetGenericArguments()[0]);
			if (i_Type.IsPrimitive || i_Type.IsEnum || i_Type == typeof(string) || typeof(Object).IsAssignableFrom(i_Type)) return true;
			if (typeof(Delegate).IsAssignableFrom(i_Type) || i_Type.IsInterface || i_Type.IsAbstract || i_Type.IsPointer) return false;
			return IsEngineType(i_Type) || (i_Type.IsSerializable && i_Type.Assembly != typeof(object).Assembly);
		}

		static bool IsList(Type i_Type) => i_Type.IsGenericType && i_Type.GetGenericTypeDefinition() == typeof(List<>);
		/// <summary>A class or struct whose fields the serializer walks into.</summary>
		static bool IsComposite(Type i_Type) => !i_Type.IsPrimitive && !i_Type.IsEnum && i_Type != typeof(string) && !i_Type.IsArray && !IsList(i_Type)
			&& !typeof(Object).IsAssignableFrom(i_Type) && IsSerializable(i_Type);

		/// <summary>Defaults as Unity's serializer leaves them: strings "", arrays and lists empty, serializable classes created.
		/// With an owner (a loaded view), null engine-object fields get blank placeholders.</summary>
		internal static void InitFields(object i_Obj, GameObject i_Owner, int i_Depth = 0)
		{
			if (i_Depth > 7 || IsEngineType(i_Obj.GetType())) return;
			foreach (FieldInfo l_F in Fields(i_Obj.GetType()))
			{
				Type l_T = l_F.FieldType;
				object l_V = l_F.GetValue(i_Obj);
				if (l_V == null || (l_V is Object l_O && !l_O))
				{
					if (l_T == typeof(string)) l_V = "";
					else if (l_T.IsArray) l_V = Array.CreateInstance(l_T.GetElementType(), 0);
					else if (IsList(l_T)) l_V = Activator.CreateInstance(l_T);
					else if (typeof(Object).IsAssignableFrom(l_T)) l_V = i_Owner != null ? Placeholder(l_T, l_F.Name, i_Owner) : null;
					else if (IsComposite(l_T) && !l_T.IsValueType) { l_V = New(l_T); InitFields(l_V, i_Owner, i_Depth + 1); }
					if (l_V != null) l_F.SetValue(i_Obj, l_V);
				}
				else if (IsComposite(l_T)) { InitFields(l_V, i_Owner, i_Depth + 1); if (l_T.IsValueType) l_F.SetValue(i_Obj, l_V); }
			}
		}

		static object New(Type i_Type) => i_Type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
			? Activator.CreateInstance(i_Type, true) : RuntimeHelpers.GetUninitializedObject(i_Type);

		/// <summary>A blank stand-in for an unassigned engine-object field of a view: a child named after the field, or a blank asset.</summary>
		static Object Placeholder(Type i_Type, string i_Field, GameObject i_Owner)
		{
			// Unity leaves an unassigned reference null, but this stub fills it when it has an
			// owner view. For a GameObject or component field it creates a new child named after
			// the field, without any m_ prefix, and adds the component. For other engine types it
			// creates a blank asset. It returns null for non-engine types, ScriptableObjects,
			// plain Object, or a type that has no parameterless constructor.
			if (!IsEngineType(i_Type) || typeof(ScriptableObject).IsAssignableFrom(i_Type) || i_Type == typeof(Object)) return null;
			string l_Name = i_Field.StartsWith("m_") ? i_Field.Substring(2) : i_Field;
			if (typeof(GameObject) == i_Type || typeof(Component).IsAssignableFrom(i_Type))
			{
				GameObject l_Go = new GameObject(l_Name, i_Owner.transform is RectTransform, i_Owner.m_IsAsset);
				l_Go.transform.SetParent(i_Owner.transform, false);
				if (i_Type == typeof(GameObject)) return l_Go;
				return l_Go.GetComponent(i_Type) ?? l_Go.AddComponent(GameObject.ConcreteType(i_Type));
			}
			Type l_Concrete = i_Type == typeof(Texture) ? typeof(Texture2D) : GameObject.ConcreteType(i_Type);
			if (l_Concrete.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null) return null;
			Object l_Blank = (Object)Activator.CreateInstance(l_Concrete, true);
			l_Blank.name = l_Name;
			return l_Blank;
		}

		/// <summary>Copies the fields of i_Src into i_Dst, deep-copying serializable values and remapping objects through i_Map.</summary>
		internal static void CopyFields(object i_Src, object i_Dst, Dictionary<Object, Object> i_Map, int i_Depth = 0)
		{
			foreach (FieldInfo l_F in Fields(i_Src.GetType()))
				if (TryCopy(l_F.GetValue(i_Src), i_Map, i_Depth, out object l_V)) l_F.SetValue(i_Dst, l_V);
		}

		static bool TryCopy(object i_Value, Dictionary<Object, Object> i_Map, int i_Depth, out object o_Copy)
		{
			o_Copy = i_Value;
			switch (i_Value)
			{
				case null: return true;
				case Object l_O: o_Copy = i_Map.TryGetValue(l_O, out Object l_M) ? l_M : l_O; return true;
				case string _: return true;
				case Delegate _: return false;
				case Array l_Array:
					Array l_New = Array.CreateInstance(l_Array.GetType().GetElementType(), l_Array.Length);
					for (int i = 0; i < l_Array.Length; i++) if (TryCopy(l_Array.GetValue(i), i_Map, i_Depth + 1, out object l_E)) l_New.SetValue(l_E, i);
					o_Copy = l_New; return true;
			}
			Type l_T = i_Value.GetType();
			// A struct is kept as its boxed copy, so engine-object references inside it are not
			// remapped through i_Map, unlike Unity, whose Instantiate remaps serialized references
			// in nested structs to the copied hierarchy.
			if (l_T.IsValueType) return true;
			if (IsList(l_T) || (l_T.IsGenericType && l_T.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				if (l_T.GetGenericArguments().Any(a => typeof(Delegate).IsAssignableFrom(a))) return false;
				if (l_T.GetGenericTypeDefinition() == typeof(Dictionary<,>)) { o_Copy = Activator.CreateInstance(l_T, i_Value); return true; }
				IList l_List = (IList)Activator.CreateInstance(l_T);
				foreach (object l_Item in (IList)i_Value) l_List.Add(TryCopy(l_Item, i_Map, i_Depth + 1, out object l_E) ? l_E : null);
				o_Copy = l_List; return true;
			}
			if (!IsSerializable(l_T) || i_Depth > 9) return false;
			o_Copy = New(l_T);
			CopyFields(i_Value, o_Copy, i_Map, i_Depth + 1);
			return true;
		}
	}

	/// <summary>Instantiate: clones a hierarchy (or a plain asset) and wakes the copy.</summary>
	internal static class Cloner
	{
		internal static Object Instantiate(Object i_Original, Transform i_Parent, bool i_WorldStays, Vector3? i_Position, Quaternion? i_Rotation)
		{
			GameObject l_Source = i_Original as GameObject ?? (i_Original as Component)?.gameObject;
			if (l_Source == null)
			{
				Object l_Copy = (Object)Activator.CreateInstance(i_Original.GetType(), true);
				Serializer.CopyFields(i_Original, l_Copy, new Dictionary<Object, Object>());
				l_Copy.name = i_Original.name + "(Clone)";
				return l_Copy;
			}
			Dictionary<Object, Object> l_Map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject l_Clone = CloneTree(l_Source, l_Map);
			foreach (KeyValuePair<Object, Object> l_Pair in l_Map.ToArray())
				if (l_Pair.Key is Component && !(l_Pair.Key is Transform)) Serializer.CopyFields(l_Pair.Key, l_Pair.Value, l_Map);
			l_Clone.name = l_Source.name + "(Clone)";
			if (i_Parent != null) l_Clone.transform.SetParent(i_Parent, i_WorldStays);
			if (i_Position.HasValue) { l_Clone.transform.position = i_Position.Value; l_Clone.transform.rotation = i_Rotation.Value; }
			foreach (GameObject l_Go in l_Clone.Descendants(true)) { l_Go.m_IsAsset = false; Engine.Register(l_Go); }
			Engine.RefreshActive(l_Clone);
			return l_Map[i_Original];
		}

		static GameObject CloneTree(GameObject i_Src, Dictionary<Object, Object> i_Map)
		{
			Transform l_ST = i_Src.transform;
			GameObject l_Dst = new GameObject(i_Src.name, l_ST is RectTransform, true)
			{
				m_ActiveSelf = i_Src.m_ActiveSelf, layer = i_Src.layer, tag = i_Src.tag, isStatic = i_Src.isStatic
			};
			Transform l_DT = l_Dst.transform;
			l_DT.m_LocalPosition = l_ST.m_LocalPosition; l_DT.m_LocalRotation = l_ST.m_LocalRotation; l_DT.m_LocalScale = l_ST.m_LocalScale;
			if (l_ST is RectTransform l_SR) ((RectTransform)l_DT).CopyFrom(l_SR);
			i_Map[i_Src] = l_Dst;
			i_Map[l_ST] = l_DT;
			foreach (Component l_C in i_Src.m_Components.Skip(1))
			{
				if (!Object.IsAlive(l_C)) continue;
				Component l_New = (Component)Activator.CreateInstance(l_C.GetType(), true);
				l_New.m_GameObject = l_Dst;
				if (l_C is Behaviour l_B) ((Behaviour)l_New).m_CoreEnabled = l_B.m_CoreEnabled;
				l_Dst.m_Components.Add(l_New);
				i_Map[l_C] = l_New;
			}
			foreach (Transform l_Child in l_ST.m_Children)
			{
				GameObject l_ChildCopy = CloneTree(l_Child.gameObject, i_Map);
				l_ChildCopy.transform.m_Parent = l_DT;
				l_DT.m_Children.Add(l_ChildCopy.transform);
			}
			return l_Dst;
		}
	}
}
