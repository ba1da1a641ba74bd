// Stand-in for Unity's ParticleSystem (UnityEngine): module settings as state only, no particles are simulated.
using System;

namespace UnityEngine
{
	/// <summary>Module structs write through to the system's settings (data: m_StartLifetime, m_StartSpeed, m_RateOverTime, m_Bursts, m_VelocityX/Y/Z).</summary>
	public class ParticleSystem : Component
	{
		public MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
		public MinMaxCurve m_StartSpeed = new MinMaxCurve(5f);
		public MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
		public Burst[] m_Bursts = new Burst[0];
		public MinMaxCurve m_VelocityX, m_VelocityY, m_VelocityZ;

		public MainModule main => new MainModule { m_System = this };
		public EmissionModule emission => new EmissionModule { m_System = this };
		public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { m_System = this };

		/// <summary>A value or a random range between two constants.</summary>
		[Serializable]
		public struct MinMaxCurve
		{
			public float m_Min;
			public float m_Max;

			public MinMaxCurve(float i_Constant) { m_Min = m_Max = i_Constant; }
			public MinMaxCurve(float i_Min, float i_Max) { m_Min = i_Min; m_Max = i_Max; }

			public static implicit operator MinMaxCurve(float i_Constant) { return new MinMaxCurve(i_Constant); }
		}

		[Serializable]
		public struct Burst
		{
			public int cycleCount;
		}

		public struct MainModule
		{
			internal ParticleSystem m_System;

			public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
			public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
		}

		public struct EmissionModule
		{
			internal ParticleSystem m_System;

			public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
			public int burstCount => m_System.m_Bursts.Length;

			/// <summary>Copies the bursts into i_Bursts; returns how many.</summary>
			public int GetBursts(Burst[] i_Bursts)
			{
				int l_Count = Math.Min(i_Bursts.Length, m_System.m_Bursts.Length);
				Array.Copy(m_System.m_Bursts, i_Bursts, l_Count);
				return l_Count;
			}

			public void SetBursts(Burst[] i_Bursts) { m_System.m_Bursts = (Burst[])i_Bursts.Clone(); }
		}

		/// <summary>An axis's multiplier is its curve's upper value; setting it makes the curve that constant.</summary>
		public struct VelocityOverLifetimeModule
		{
			internal ParticleSystem m_System;

			public MinMaxCurve x { get { return m_System.m_VelocityX; } set { m_System.m_VelocityX = value; } }
			public float xMultiplier { get { return m_System.m_VelocityX.m_Max; } set { m_System.m_VelocityX = value; } }
			public float yMultiplier { get { return m_System.m_VelocityY.m_Max; } set { m_System.m_VelocityY = value; } }
			public float zMultiplier { get { return m_System.m_VelocityZ.m_Max; } set { m_System.m_VelocityZ = value; } }
		}
	}
}
