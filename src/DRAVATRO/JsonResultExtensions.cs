using System;
using System.Globalization;

namespace DRAVATRO
{
	/// <summary>
	/// Reads the values of a parsed JSON reply (MiniJSON gives string, long, double, bool or null).
	/// </summary>
	public static class JsonResultExtensions
	{
		/// <summary>The value as text; null gives an empty string.</summary>
		public static string ResultToString(this object i_Result)
		{
			return Convert.ToString(i_Result, CultureInfo.InvariantCulture);
		}

		/// <summary>The value as a whole number (a number or numeric text, decimals cut off); null gives 0.</summary>
		public static int ResultToInt(this object i_Result)
		{
			return (int)Convert.ToDouble(i_Result, CultureInfo.InvariantCulture);
		}
	}
}
