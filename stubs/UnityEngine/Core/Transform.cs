// Stand-in for Unity's Transform (UnityEngine): parent/children hierarchy with local and world position, rotation and scale.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>Position, rotation and scale of a GameObject in its parent's space.</summary>
	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero, m_LocalScale = Vector3.one;
		internal Quaternion m_LocalRotation = Quaternion.identity;

		internal Transform() { }

		/// <summary>Hands hierarchy and local values to a replacing transform (Transform to RectTransform).</summary>
		internal void MoveTo(Transform i_New)
		{
			i_New.m_LocalPosition = m_LocalPosition; i_New.m_LocalRotation = m_LocalRotation; i_New.m_LocalScale = m_LocalScale;
			i_New.m_Parent = m_Parent;
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = i_New;
			i_New.m_Children.AddRange(m_Children);
			foreach (Transform l_C in m_Children) l_C.m_Parent = i_New;
			m_Children.Clear();
			m_Parent = null;
		}

		public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
		public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
		public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
		public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
			set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
			set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>Product of the scales up the hierarchy (exact without skew).</summary>
		public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 l_Local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? l_Local : m_Parent.localToWorldMatrix * l_Local;
			}
		}

		public Vector3 TransformPoint(Vector3 i_Point)
		{
			Vector3 l_P = m_LocalRotation * Vector3.Scale(m_LocalScale, i_Point) + m_LocalPosition;
			return m_Parent == null ? l_P : m_Parent.TransformPoint(l_P);
		}
		public Vector3 InverseTransformPoint(Vector3 i_Point)
		{
			Vector3 l_P = (m_Parent == null ? i_Point : m_Parent.InverseTransformPoint(i_Point)) - m_LocalPosition;
			l_P = Quaternion.Inverse(m_LocalRotation) * l_P;
			return new Vector3(Div(l_P.x, m_LocalScale.x), Div(l_P.y, m_LocalScale.y), Div(l_P.z, m_LocalScale.z));
		}
		static float Div(float i_A, float i_B) => i_B == 0f ? 0f : i_A / i_B;
		public Vector3 TransformDirection(Vector3 i_Dir) => rotation * i_Dir;

		public void RotateAround(Vector3 i_Point, Vector3 i_Axis, float i_Angle)
		{
			Quaternion l_Q = Quaternion.AngleAxis(i_Angle, i_Axis);
			position = i_Point + l_Q * (position - i_Point);
			rotation = l_Q * rotation;
		}

		public Transform parent { get => m_Parent; set => SetParent(value, true); }
		public Transform root => m_Parent == null ? this : m_Parent.root;
		public int childCount => m_Children.Count;
		public Transform GetChild(int i_Index) => m_Children[i_Index];

		public void SetParent(Transform i_Parent) => SetParent(i_Parent, true);
		/// <summary>Moves under a new parent, keeping the world pose if asked; activation follows the new parent.</summary>
		public void SetParent(Transform i_Parent, bool i_WorldPositionStays)
		{
			if (i_Parent == m_Parent) return;
			Vector3 l_Pos = position, l_Scale = lossyScale;
			Quaternion l_Rot = rotation;
			m_Parent?.m_Children.Remove(this);
			m_Parent = i_Parent;
			i_Parent?.m_Children.Add(this);
			if (i_WorldPositionStays)
			{
				position = l_Pos; rotation = l_Rot;
				// The new local scale is the old world scale divided axis by axis by the parent's
				// scale, with 0 on a zero axis; Unity works from the full world matrix, so the two
				// agree only while no rotation up the hierarchy turns a scaled axis onto another.
				Vector3 l_PS = i_Parent == null ? Vector3.one : i_Parent.lossyScale;
				m_LocalScale = new Vector3(Div(l_Scale.x, l_PS.x), Div(l_Scale.y, l_PS.y), Div(l_Scale.z, l_PS.z));
			}
			Engine.RefreshActive(gameObject);
		}

		public void SetSiblingIndex(int i_Index)
		{
			// A root transform stays where it is here and nothing is reordered, unlike Unity,
			// where a root is moved among the scene's root objects.
			if (m_Parent == null) return;
			List<Transform> l_List = m_Parent.m_Children;
			l_List.Remove(this);
			l_List.Insert(System.Math.Clamp(i_Index, 0, l_List.Count), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);

		/// <summary>A descendant by relative path "a/b".</summary>
		public Transform Find(string i_Path)
		{
			Transform l_T = this;
			foreach (string l_Part in i_Path.Split('/'))
			{
				if (l_Part == "" || l_Part == ".") continue;
				l_T = l_T.m_Children.Find(c => c.name == l_Part);
				if (l_T == null) return null;
			}
			return l_T;
		}
	}
}
