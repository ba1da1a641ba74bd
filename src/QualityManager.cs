/*
 * Chooses between two inspector-set quality profiles by the device's memory when the singleton
 * wakes, and serves the chosen profile's lane precision.
 */
using System;
using UnityEngine;
using DRAVATRO;

public class QualityManager : Singleton<QualityManager>
{
		[Serializable]
		public class Settings
		{
				[Range(0.01f, 1.0f)]
				public float m_LanePrecision = 0.1f;

		}

		[Tooltip("This value will be used in editor, otherwise it is changed in the Awake function")]
		public bool m_LowQualityDevice = false;

		public Settings m_LowQualitySettings;
		public Settings m_HighQualitySettings;

		#region Unity Function
		public override void Awake()
		{
				base.Awake();

				// SystemInfo reports memory in megabytes, so below 512 picks the low profile; this
				// overwrites the inspector value.
				if (SystemInfo.systemMemorySize < 512)
				{
						m_LowQualityDevice = true;
				}
				else
				{
						m_LowQualityDevice = false;
				}

				if (m_LowQualityDevice)
				{

				}
		}

		private void Start()
		{

		}
		#endregion


		public float GetLanePrecision()
		{
				// Uses the profile Awake selected; the Range attribute keeps each value between
				// 0.01 and 1.
				if (m_LowQualityDevice)
				{
						return m_LowQualitySettings.m_LanePrecision;
				}
				else
				{
						return m_HighQualitySettings.m_LanePrecision;
				}
		}
}
