/*
 * Physics container that takes over a visual during a wipe-out. Setup records the visual and its
 * parent, then hides the container. StartWipeOut moves the container onto the visual, reparents
 * the visual into it and launches it. Remove puts the visual back at its parent's origin and makes
 * the rigidbody kinematic again.
 */
using UnityEngine;

[RequireComponent( typeof(Rigidbody))]
public class WipeOutContainer : MonoBehaviour 
{
	private Rigidbody m_Rigidbody;

	private Transform m_Visual;
	private Transform m_Parent;

	void Awake()
	{
		m_Rigidbody = GetComponent<Rigidbody>();
	}


	public void Setup(Transform i_Visuals, Transform i_Parent)
	{
		m_Visual 	= i_Visuals;
		m_Parent 	= i_Parent;

		gameObject.SetActive(false);
	}


	public void StartWipeOut(Vector3 i_ImpactDirection)
	{
		gameObject.SetActive(true);

		transform.position 		= m_Visual.position;
		transform.rotation 		= m_Visual.rotation;

		m_Visual.SetParent(transform);

		m_Rigidbody.useGravity 	= true;
		m_Rigidbody.isKinematic = false;
		// The impact direction is used directly as velocity, so its length sets the speed.
		m_Rigidbody.velocity = i_ImpactDirection;
	}

	public void AddAngularVelocity(Vector3 i_AngularVelocity)
	{
		m_Rigidbody.angularVelocity = i_AngularVelocity;
	}

	public void Remove()
	{
		if(m_Visual != null)
		{
			m_Visual.SetParent(m_Parent);
			m_Visual.localPosition 	= Vector3.zero;
			m_Visual.localRotation 	= Quaternion.identity;
		}

		m_Rigidbody.velocity 		= Vector3.zero;
		m_Rigidbody.angularVelocity = Vector3.zero;
		
		gameObject.SetActive(false);

		m_Rigidbody.isKinematic = true;
	}
}
