// Stand-in for Unity's Object (UnityEngine): identity, names, "destroyed equals null", Instantiate/Destroy/Find entry points.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
	public class Object
	{
		static int s_NextId;
		internal bool m_CoreDestroyed;
		string m_Name = "";
		readonly int m_Id = ++s_NextId;

		public virtual string name { get => m_Name; set => m_Name = value ?? ""; }
		public int GetInstanceID() => m_Id;
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object i_Other) => i_Other is Object l_O ? this == l_O : (i_Other == null && m_CoreDestroyed);
		public override int GetHashCode() => m_Id;

		internal static bool IsAlive(Object i_O) => (object)i_O != null && !i_O.m_CoreDestroyed;
		public static implicit operator bool(Object i_O) => IsAlive(i_O);
		public static bool operator ==(Object i_A, Object i_B)
		{
			bool l_A = IsAlive(i_A), l_B = IsAlive(i_B);
			if (!l_A || !l_B) return l_A == l_B;
			return ReferenceEquals(i_A, i_B);
		}
		public static bool operator !=(Object i_A, Object i_B) => !(i_A == i_B);

		public static Object Instantiate(Object i_Original) => Cloner.Instantiate(i_Original, null, false, null, null);
		public static Object Instantiate(Object i_Original, Transform i_Parent) => Cloner.Instantiate(i_Original, i_Parent, false, null, null);
		public static Object Instantiate(Object i_Original, Vector3 i_Position, Quaternion i_Rotation) => Cloner.Instantiate(i_Original, null, true, i_Position, i_Rotation);
		public static T Instantiate<T>(T i_Original) where T : Object => (T)Instantiate((Object)i_Original);
		public static T Instantiate<T>(T i_Original, Transform i_Parent) where T : Object => (T)Instantiate((Object)i_Original, i_Parent);
		public static T Instantiate<T>(T i_Original, Vector3 i_Position, Quaternion i_Rotation) where T : Object => (T)Instantiate((Object)i_Original, i_Position, i_Rotation);

		/// <summary>Destroys the object at the end of the frame, or after i_Delay seconds.</summary>
		public static void Destroy(Object i_Obj, float i_Delay = 0f) { if (IsAlive(i_Obj)) Engine.ScheduleDestroy(i_Obj, i_Delay); }
		/// <summary>
		/// The asset flag is ignored in this stub, so assets are destroyed too, unlike Unity, which
		/// refuses to destroy an asset unless i_AllowDestroyingAssets is true.
		/// </summary>
		public static void DestroyImmediate(Object i_Obj, bool i_AllowDestroyingAssets = false) { if (IsAlive(i_Obj)) Engine.DestroyNow(i_Obj); }
		public static void DontDestroyOnLoad(Object i_Target)
		{
			GameObject l_Go = i_Target as GameObject ?? (i_Target as Component)?.gameObject;
			// This stub marks the root of whatever hierarchy the target sits in, unlike Unity,
			// which applies DontDestroyOnLoad only to root objects and warns when given a child.
			if (l_Go != null) l_Go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type i_Type) => FindObjectsOfType(i_Type).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		/// <summary>Active scene objects (or their components) of the type.</summary>
		public static Object[] FindObjectsOfType(Type i_Type)
		{
			List<Object> l_Result = new List<Object>();
			foreach (GameObject l_Go in Engine.s_Objects.ToArray())
			{
				if (!IsAlive(l_Go) || !l_Go.activeInHierarchy) continue;
				if (i_Type.IsInstanceOfType(l_Go)) l_Result.Add(l_Go);
				foreach (Component l_C in l_Go.m_Components)
					if (i_Type.IsInstanceOfType(l_C)) l_Result.Add(l_C);
			}
			return l_Result.ToArray();
		}
	}
}
