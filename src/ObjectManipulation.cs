/*
 * Drives procedural motion of the object's local position, rotation or scale. Each Manipulation
 * draws a random target vector from one of two ranges and snaps the object to it on Init. On each
 * frame it eases toward that target and draws a new one once m_Time seconds have passed. Awake and
 * PoolOnStart both call Init on every entry, and Update advances only entries that have m_Loop
 * set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ObjectManipulation : MonoBehaviour
{
    #region Subclasses
    [Serializable]
    public class Manipulation
    {
        #region Types
        public enum Type
        {
            None = -1,
            Position = 0,
            Rotation = 1,
            Scale = 2,
        }

        [Flags]
        public enum Axis
        {
            X_Axis = 1 << 0,
            Y_Axis = 1 << 1,
            Z_Axis = 1 << 2,
            XY_Axis = X_Axis | Y_Axis,
            XZ_Axis = X_Axis | Z_Axis,
            YZ_Axis = Y_Axis | Z_Axis,
            XYZ_Axis = X_Axis | Y_Axis | Z_Axis,
        }
        #endregion

        public Type m_Type;
        public bool m_Loop;
        public bool m_Sway;
        public Axis m_Axis = Axis.XYZ_Axis;
        public Vector2 m_Range1;
        public Vector2 m_Range2;
        public float m_Time;
        public float m_Speed;

        /// <summary>
        /// Time.time when the current target was drawn; it stays 0 for entries without m_Loop,
        /// which ObjectManipulation.Update skips.
        /// </summary>
        float m_Timer;

        Vector2 m_TempRange;
        /// <summary>
        /// With m_Sway set, draws alternate between m_Range1 and m_Range2, starting with m_Range1;
        /// without it, every draw uses m_Range1.
        /// </summary>
        bool m_FirstRange = true;

        Vector3 m_RandomVector;

        Vector3 m_InitialPosition;
        Quaternion m_InitialRotation;

        Transform m_Object;

        /// <summary>
        /// Records the object's current local position and rotation as the base that later targets
        /// are offset from, so calling it again after motion rebases on the displaced pose. Scale
        /// has no base: its target is applied as an absolute local scale.
        /// </summary>
        public void Init(Transform i_Object)
        {
            m_Object = i_Object;
            m_InitialPosition = m_Object.localPosition;
            m_InitialRotation = m_Object.localRotation;
            if (m_Loop) m_Timer = Time.time;
            RandomVector();
            switch (m_Type)
            {
                case Type.Position:
                    // Placed where Update aims: the initial position plus the vector.
                    m_Object.localPosition = m_InitialPosition + m_RandomVector;
                    break;
                case Type.Rotation:
                    m_Object.localRotation = m_InitialRotation * Quaternion.Euler(m_RandomVector);
                    break;
                case Type.Scale:
                    m_Object.localScale = m_RandomVector;
                    break;
            }
        }

        public void Update()
        {
            // A new target is drawn every m_Time seconds; with m_Time at 0 or below, this happens
            // on every frame.
            if (Time.time - m_Timer >= m_Time)
            {
                RandomVector();
                m_Timer = Time.time;
            }

            switch (m_Type)
            {
                case Type.Position:
                    // The factor m_Speed * deltaTime closes a fixed fraction of the remaining gap
                    // each frame: m_Speed 2 at 60 fps gives about 0.033, so motion slows near the
                    // target. Lerp clamps the factor at 1, which snaps straight to the target.
                    m_Object.localPosition = Vector3.Lerp(m_Object.localPosition,
                        m_InitialPosition + m_RandomVector, m_Speed * Time.deltaTime);
                    break;
                case Type.Rotation:
                    m_Object.localRotation = Quaternion.Lerp(m_Object.localRotation,
                        m_InitialRotation * Quaternion.Euler(m_RandomVector), m_Speed * Time.deltaTime);
                    break;
                case Type.Scale:
                    m_Object.localScale = Vector3.Lerp(m_Object.localScale,
                        m_RandomVector, m_Speed * Time.deltaTime);
                    break;
            }
        }

        /// <summary>
        /// Position and rotation draw an independent value for each selected axis and leave the
        /// others at 0. Scale draws one size for all selected axes and leaves the others at 1, so
        /// XY_Axis with range (0.5, 1.5) and a draw of 1.2 gives (1.2, 1.2, 1). A range's x is the
        /// lower bound and y the upper.
        /// </summary>
        void RandomVector()
        {
            if (m_Type == Type.Position || m_Type == Type.Rotation)
            {
                m_TempRange = m_FirstRange ? m_Range1 : m_Range2;
                if (m_Sway) m_FirstRange = !m_FirstRange;
                float x = 0, y = 0, z = 0;
                if ((m_Axis & Axis.X_Axis) == Axis.X_Axis)
                    x = UnityEngine.Random.Range(m_TempRange.x, m_TempRange.y);
                if ((m_Axis & Axis.Y_Axis) == Axis.Y_Axis)
                    y = UnityEngine.Random.Range(m_TempRange.x, m_TempRange.y);
                if ((m_Axis & Axis.Z_Axis) == Axis.Z_Axis)
                    z = UnityEngine.Random.Range(m_TempRange.x, m_TempRange.y);
                m_RandomVector.x = x;
                m_RandomVector.y = y;
                m_RandomVector.z = z;
            }
            else
            {
                m_TempRange = m_FirstRange ? m_Range1 : m_Range2;
                if (m_Sway) m_FirstRange = !m_FirstRange;
                m_RandomVector = Vector3.one;
                float size = UnityEngine.Random.Range(m_TempRange.x, m_TempRange.y);
                if ((m_Axis & Axis.X_Axis) == Axis.X_Axis) m_RandomVector.x = size;
                if ((m_Axis & Axis.Y_Axis) == Axis.Y_Axis) m_RandomVector.y = size;
                if ((m_Axis & Axis.Z_Axis) == Axis.Z_Axis) m_RandomVector.z = size;
            }
        }
    }
    #endregion

    #region Members
    public List<Manipulation> m_Manipulations = new List<Manipulation>();

    Transform m_Transform;
    #endregion

    void Awake()
    {
        m_Transform = transform;
        foreach (var s in m_Manipulations)
            s.Init(m_Transform);
    }

	/// <summary>
	/// Runs Init again, rebasing on whatever pose the object has at that moment.
	/// </summary>
	void PoolOnStart ()
    {
        foreach (var s in m_Manipulations)
            s.Init(m_Transform);
	}

    void Update()
    {
        foreach (var s in m_Manipulations)
        {
            if (s.m_Loop)
                s.Update();
        }
    }
}
