// Stand-in for Unity's Camera (UnityEngine): projects between world and screen from its transform, field of view or orthographic size; renders nothing.
using System;

namespace UnityEngine
{
	/// <summary>Looks down its local +z; the screen is Screen.width by Screen.height pixels, origin bottom left.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		public float aspect => (float)Screen.width / Screen.height;

		public Vector3 WorldToScreenPoint(Vector3 i_Position)
		{
			Vector3 l_Local = Quaternion.Inverse(transform.rotation) * (i_Position - transform.position);
			float l_HalfHeight = HalfHeight(l_Local.z);
			return new Vector3((l_Local.x / (l_HalfHeight * aspect) + 1f) * 0.5f * Screen.width, (l_Local.y / l_HalfHeight + 1f) * 0.5f * Screen.height, l_Local.z);
		}

		/// <summary>i_Position.z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 i_Position)
		{
			float l_HalfHeight = HalfHeight(i_Position.z);
			Vector3 l_Local = new Vector3((i_Position.x / Screen.width * 2f - 1f) * l_HalfHeight * aspect, (i_Position.y / Screen.height * 2f - 1f) * l_HalfHeight, i_Position.z);
			return transform.position + transform.rotation * l_Local;
		}

		/// <summary>From the near plane through the screen point.</summary>
		public Ray ScreenPointToRay(Vector3 i_Position)
		{
			Vector3 l_Near = ScreenToWorldPoint(new Vector3(i_Position.x, i_Position.y, nearClipPlane));
			Vector3 l_Far = ScreenToWorldPoint(new Vector3(i_Position.x, i_Position.y, nearClipPlane + 1f));
			return new Ray(l_Near, l_Far - l_Near);
		}

		/// <summary>Half the view height at that depth.</summary>
		float HalfHeight(float i_Depth)
		{
			return orthographic ? orthographicSize : i_Depth * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
		}
	}
}
