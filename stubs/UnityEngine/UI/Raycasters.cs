// Stand-in for Unity's raycasters (UnityEngine.EventSystems.BaseRaycaster, PhysicsRaycaster; UnityEngine.UI.GraphicRaycaster): PhysicsRaycaster casts through the camera into the colliders.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
	}

	/// <summary>Finds the collider under a screen point through the Camera on the same object.</summary>
	public class PhysicsRaycaster : BaseRaycaster
	{
		[SerializeField] LayerMask m_EventMask = -1;

		public LayerMask eventMask { get { return m_EventMask; } set { m_EventMask = value; } }
		public Camera eventCamera { get { return GetComponent<Camera>(); } }

		/// <summary>Adds the nearest hit under i_EventData.position within the camera's clip range.</summary>
		public void Raycast(PointerEventData i_EventData, List<RaycastResult> o_Results)
		{
			Camera camera = eventCamera;
			if (camera == null)
				return;
			Ray ray = camera.ScreenPointToRay(i_EventData.position);
			RaycastHit hit;
			if (!Physics.Raycast(ray.origin, ray.direction, out hit, camera.farClipPlane - camera.nearClipPlane, (int)m_EventMask))
				return;
			o_Results.Add(new RaycastResult
			{
				gameObject = hit.collider.gameObject,
				module = this,
				distance = Vector3.Distance(ray.origin, hit.point),
				worldPosition = hit.point,
				worldNormal = hit.normal,
				screenPosition = i_EventData.position
			});
		}
	}
}

namespace UnityEngine.UI
{
	/// <summary>Marks a canvas as taking pointer events; UI hits come from the pointer host's named targets.</summary>
	public class GraphicRaycaster : EventSystems.BaseRaycaster
	{
	}
}
