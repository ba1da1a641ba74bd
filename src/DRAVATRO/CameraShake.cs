using UnityEngine;

namespace DRAVATRO
{
    /// <summary>
    /// Camera Shaker, add-on script.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class CameraShake : MonoBehaviour
    {
        /// <summary> 
        /// Damping of the spring, the strength of the resistance during progress.
        /// Lower = more wibbble
        /// </summary>
        public float m_Damping = .2f;

        /// <summary> 
        /// The Attraction force or strength, energy used to apply our spring from rest couter force. 
        /// Higher = more sensitivity
        /// </summary>
        public float m_AttractionForce = 20f;

        /// <summary> Clamps the final velocity to avoid camera anomalies </summary>
        public float m_MaxVelocity = 30f;

        /// <summary> Optionnal override flag to enforce camera position and direction rest, in case of no perfect recoil </summary>
        public bool m_ForcePosition = false;

        /// <summary>
        /// Built once in Awake; later changes to the three public tuning fields do not reach it.
        /// </summary>
        DRAVATRO.Utils.Spring m_Spring;
        Camera m_Camera;
        Transform m_CameraTransform;
        Vector3 m_Position;
 
        void Awake()
        {
            // So it is useable
            m_Spring = new DRAVATRO.Utils.Spring( m_Damping, m_AttractionForce, m_MaxVelocity  );

            // Item accessors
            m_Camera = GetComponent<Camera>();
            m_CameraTransform = m_Camera.transform;
            m_Position = m_CameraTransform.position;

            // Starts asleep
            enabled = false;
        }

        /// <summary> Called onUpdate </summary>
        void Update()
        {
            m_Spring.Update(Time.deltaTime);
            // Moves the camera by the spring's velocity each frame rather than setting a position,
            // so other movers on this transform add up with it.
            m_CameraTransform.position += m_Spring.Velocity * Time.deltaTime;
            // Stops only when both force and velocity fall below 0.001 squared, i.e. magnitude
            // about 0.032.
            if ( m_Spring.GetForce().sqrMagnitude < .001f)
            {
                if ( m_Spring.Velocity.sqrMagnitude < .001f )
                {
                    Stop();
                }
            }
        }

        /// <summary> Called to shake the camera, in a normalized direction </summary>
        public void Shake(Vector3 i_HitDirection)
        {
            // Stores back curretn camera position, unless a shake is still moving it
            if (!enabled)
                m_Position = m_CameraTransform.position;
            // Adds an external force
            m_Spring.ApplyForce(i_HitDirection);
            // Activates this object
            enabled = true;
        } 

        /// <summary> Called to allow this object to go back in its original state </summary>
        public void Stop()
        {
            // Without this flag the camera stays wherever the spring motion left it.
            if(m_ForcePosition)
            {
                m_CameraTransform.position = m_Position;
            }
            m_Spring.ForceTarget(Vector3.zero);
            enabled = false;
        }
    }
}
