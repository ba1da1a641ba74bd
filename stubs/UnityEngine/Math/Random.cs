// Stand-in for Unity's Random (UnityEngine): seeded random numbers; int Range excludes max, float Range includes it.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random();

		/// <summary>Restarts the sequence from a seed.</summary>
		public static void InitState(int i_Seed) { s_Random = new System.Random(i_Seed); }

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value => (float)(s_Random.Next(0x1000001) / (double)0x1000000);

		/// <summary>An int in [min, max); min when they are equal; (max, min] when max is below min.</summary>
		public static int Range(int i_Min, int i_Max) =>
			i_Max > i_Min ? i_Min + s_Random.Next(i_Max - i_Min) : i_Max < i_Min ? i_Min - s_Random.Next(i_Min - i_Max) : i_Min;

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float i_Min, float i_Max) => i_Min + (i_Max - i_Min) * value;
	}
}
