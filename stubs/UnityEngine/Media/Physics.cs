// Stand-in for Unity's Physics, Collider, BoxCollider, MeshCollider, Rigidbody and RaycastHit (UnityEngine): colliders are world-space boxes; trigger messages and ray casts against them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	/// <summary>A collider is its box in world space (the axis-aligned box around its transformed local box).</summary>
	public abstract class Collider : Behaviour
	{
		public bool isTrigger;

		/// <summary>The box in local space, before the transform.</summary>
		internal abstract void LocalBox(out Vector3 o_Center, out Vector3 o_Size);

		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

		public Bounds bounds
		{
			get
			{
				WorldBox(out Vector3 l_Min, out Vector3 l_Max);
				return new Bounds((l_Min + l_Max) * 0.5f, l_Max - l_Min);
			}
		}

		/// <summary>The point of the box nearest to i_Position (itself when inside).</summary>
		public Vector3 ClosestPointOnBounds(Vector3 i_Position)
		{
			WorldBox(out Vector3 l_Min, out Vector3 l_Max);
			return new Vector3(Math.Clamp(i_Position.x, l_Min.x, l_Max.x), Math.Clamp(i_Position.y, l_Min.y, l_Max.y), Math.Clamp(i_Position.z, l_Min.z, l_Max.z));
		}

		/// <summary>
		/// Unity's colliders keep their real shapes. In this stub every collider, mesh or not, is
		/// the axis-aligned world box around its eight transformed corners, so a rotated collider
		/// is larger here, and all casts and trigger overlaps use that box.
		/// </summary>
		internal void WorldBox(out Vector3 o_Min, out Vector3 o_Max)
		{
			LocalBox(out Vector3 l_Center, out Vector3 l_Size);
			Transform l_Transform = transform;
			Vector3 l_Scale = l_Transform.lossyScale, l_Pos = l_Transform.position;
			Quaternion l_Rot = l_Transform.rotation;
			o_Min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			o_Max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int i = 0; i < 8; i++)
			{
				Vector3 l_Local = new Vector3(l_Center.x + l_Size.x * ((i & 1) - 0.5f), l_Center.y + l_Size.y * (((i >> 1) & 1) - 0.5f), l_Center.z + l_Size.z * (((i >> 2) & 1) - 0.5f));
				Vector3 l_World = l_Pos + l_Rot * new Vector3(l_Local.x * l_Scale.x, l_Local.y * l_Scale.y, l_Local.z * l_Scale.z);
				o_Min = new Vector3(Math.Min(o_Min.x, l_World.x), Math.Min(o_Min.y, l_World.y), Math.Min(o_Min.z, l_World.z));
				o_Max = new Vector3(Math.Max(o_Max.x, l_World.x), Math.Max(o_Max.y, l_World.y), Math.Max(o_Max.z, l_World.z));
			}
		}

		void OnEnable() { Physics.s_Colliders.Add(this); }
		void OnDisable() { Physics.s_Colliders.Remove(this); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);

		internal override void LocalBox(out Vector3 o_Center, out Vector3 o_Size) { o_Center = center; o_Size = size; }
	}

	/// <summary>No meshes here: the box is given as data (m_Center, m_Size in local space, default a unit cube).</summary>
	public class MeshCollider : Collider
	{
		/// <summary>
		/// Unity's MeshCollider takes its shape from its mesh. Here the box comes only from these
		/// two fields.
		/// </summary>
		public Vector3 m_Center;
		public Vector3 m_Size = new Vector3(1f, 1f, 1f);

		internal override void LocalBox(out Vector3 o_Center, out Vector3 o_Size) { o_Center = m_Center; o_Size = m_Size; }
	}

	/// <summary>A body: a non-kinematic one moves by its velocity (and gravity) each fixed step; it does not collide.</summary>
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 velocity;
		public Vector3 angularVelocity;

		/// <summary>
		/// Unity applies Physics.gravity, drag, angular velocity and collisions. This stub only
		/// adds a fixed -9.81 on y and moves the position by the velocity, so angularVelocity is
		/// never applied and bodies pass through colliders.
		/// </summary>
		void FixedUpdate()
		{
			if (isKinematic)
				return;
			if (useGravity)
				velocity += new Vector3(0f, -9.81f, 0f) * Time.fixedDeltaTime;
			transform.position += velocity * Time.fixedDeltaTime;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	/// <summary>Casts against the enabled colliders' boxes; trigger messages between them.</summary>
	public static class Physics
	{
		internal static readonly List<Collider> s_Colliders = new List<Collider>();
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Vector3 i_Origin, Vector3 i_Direction, out RaycastHit o_Hit, float i_MaxDistance, int i_LayerMask)
		{
			return Cast(i_Origin, i_Direction, 0f, i_MaxDistance, i_LayerMask, QueryTriggerInteraction.UseGlobal, out o_Hit);
		}

		public static bool Linecast(Vector3 i_Start, Vector3 i_End, out RaycastHit o_Hit, int i_LayerMask)
		{
			return Cast(i_Start, i_End - i_Start, 0f, (i_End - i_Start).magnitude, i_LayerMask, QueryTriggerInteraction.UseGlobal, out o_Hit);
		}

		/// <summary>Approximation: the ray against each box grown by the radius.</summary>
		public static bool SphereCast(Ray i_Ray, float i_Radius, out RaycastHit o_Hit, float i_MaxDistance, int i_LayerMask, QueryTriggerInteraction i_Triggers)
		{
			return Cast(i_Ray.origin, i_Ray.direction, i_Radius, i_MaxDistance, i_LayerMask, i_Triggers, out o_Hit);
		}

		static bool Cast(Vector3 i_Origin, Vector3 i_Direction, float i_Radius, float i_MaxDistance, int i_LayerMask, QueryTriggerInteraction i_Triggers, out RaycastHit o_Hit)
		{
			o_Hit = new RaycastHit();
			Vector3 l_Dir = i_Direction.normalized;
			bool l_Found = false;
			foreach (Collider l_Collider in s_Colliders.ToArray())
				if (Hit(l_Collider, i_Origin, l_Dir, i_Radius, i_MaxDistance, i_LayerMask, i_Triggers, out RaycastHit l_Hit) && (!l_Found || l_Hit.distance < o_Hit.distance))
				{
					o_Hit = l_Hit;
					l_Found = true;
				}
			return l_Found;
		}

		/// <summary>Slab test of the ray against the collider's box grown by i_Radius; a ray starting inside does not hit.</summary>
		static bool Hit(Collider i_Collider, Vector3 i_Origin, Vector3 i_Dir, float i_Radius, float i_MaxDistance, int i_LayerMask, QueryTriggerInteraction i_Triggers, out RaycastHit o_Hit)
		{
			o_Hit = new RaycastHit();
			if (((1 << i_Collider.gameObject.layer) & i_LayerMask) == 0 || (i_Collider.isTrigger && i_Triggers == QueryTriggerInteraction.Ignore))
				return false;
			i_Collider.WorldBox(out Vector3 l_Min, out Vector3 l_Max);
			float[] l_O = { i_Origin.x, i_Origin.y, i_Origin.z }, l_D = { i_Dir.x, i_Dir.y, i_Dir.z };
			float[] l_Lo = { l_Min.x - i_Radius, l_Min.y - i_Radius, l_Min.z - i_Radius }, l_Hi = { l_Max.x + i_Radius, l_Max.y + i_Radius, l_Max.z + i_Radius };
			float l_Near = float.MinValue, l_Far = float.MaxValue;
			int l_Axis = -1;
			for (int a = 0; a < 3; a++)
			{
				if (l_D[a] == 0f)
				{
					if (l_O[a] < l_Lo[a] || l_O[a] > l_Hi[a])
						return false;
					continue;
				}
				float l_T1 = (l_Lo[a] - l_O[a]) / l_D[a], l_T2 = (l_Hi[a] - l_O[a]) / l_D[a];
				if (l_T1 > l_T2)
					(l_T1, l_T2) = (l_T2, l_T1);
				if (l_T1 > l_Near)
				{
					l_Near = l_T1;
					l_Axis = a;
				}
				l_Far = Math.Min(l_Far, l_T2);
			}
			if (l_Axis < 0 || l_Near < 0f || l_Near > l_Far || l_Near > i_MaxDistance)
				return false;
			float[] l_N = new float[3];
			// Unity reports the normal of the real surface that was hit. Here it is always the
			// normal of the box face on the axis whose slab the ray enters last.
			l_N[l_Axis] = l_D[l_Axis] > 0f ? -1f : 1f;
			o_Hit.normal = new Vector3(l_N[0], l_N[1], l_N[2]);
			o_Hit.distance = l_Near;
			o_Hit.point = i_Origin + i_Dir * l_Near - o_Hit.normal * i_Radius;
			o_Hit.collider = i_Collider;
			return true;
		}

		/// <summary>After each fixed step: OnTriggerEnter/OnTriggerExit(Collider) when boxes start/stop overlapping, for pairs with a trigger and a rigidbody.</summary>
		internal static void StepTriggers()
		{
			Collider[] l_All = s_Colliders.ToArray();
			Vector3[] l_Min = new Vector3[l_All.Length], l_Max = new Vector3[l_All.Length];
			Rigidbody[] l_Bodies = new Rigidbody[l_All.Length];
			for (int i = 0; i < l_All.Length; i++)
			{
				l_All[i].WorldBox(out l_Min[i], out l_Max[i]);
				l_Bodies[i] = l_All[i].attachedRigidbody;
			}
			HashSet<(Collider, Collider)> l_Now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < l_All.Length; i++)
				for (int j = i + 1; j < l_All.Length; j++)
				{
					if (!l_All[i].isTrigger && !l_All[j].isTrigger)
						continue;
					if ((l_Bodies[i] == null && l_Bodies[j] == null) || ReferenceEquals(l_Bodies[i], l_Bodies[j]))
						continue;
					if (l_Min[i].x <= l_Max[j].x && l_Min[j].x <= l_Max[i].x && l_Min[i].y <= l_Max[j].y && l_Min[j].y <= l_Max[i].y && l_Min[i].z <= l_Max[j].z && l_Min[j].z <= l_Max[i].z)
						l_Now.Add(l_All[i].GetInstanceID() < l_All[j].GetInstanceID() ? (l_All[i], l_All[j]) : (l_All[j], l_All[i]));
				}
			// Unity also sends OnTriggerStay each step while a pair overlaps. This stub sends only
			// OnTriggerEnter and OnTriggerExit.
			HashSet<(Collider, Collider)> l_Before = s_Touching;
			s_Touching = l_Now;
			foreach ((Collider, Collider) l_Pair in l_Now)
				if (!l_Before.Contains(l_Pair))
					Send("OnTriggerEnter", l_Pair);
			foreach ((Collider, Collider) l_Pair in l_Before)
				if (!l_Now.Contains(l_Pair) && s_Colliders.Contains(l_Pair.Item1) && s_Colliders.Contains(l_Pair.Item2))
					Send("OnTriggerExit", l_Pair);
		}

		/// <summary>To each collider's object (and its rigidbody's object when elsewhere), with the other collider.</summary>
		static void Send(string i_Message, (Collider, Collider) i_Pair)
		{
			SendTo(i_Message, i_Pair.Item1, i_Pair.Item2);
			SendTo(i_Message, i_Pair.Item2, i_Pair.Item1);
		}

		static void SendTo(string i_Message, Collider i_Self, Collider i_Other)
		{
			if (i_Self == null || i_Other == null || !s_Colliders.Contains(i_Self) || !s_Colliders.Contains(i_Other))
				return;
			i_Self.gameObject.SendMessage(i_Message, i_Other, SendMessageOptions.DontRequireReceiver);
			Rigidbody l_Body = i_Self.attachedRigidbody;
			if (l_Body != null && l_Body.gameObject != i_Self.gameObject)
				l_Body.gameObject.SendMessage(i_Message, i_Other, SendMessageOptions.DontRequireReceiver);
		}
	}
}
