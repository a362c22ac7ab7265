/*
 * Formats amounts as whole US dollars with digit grouping, whatever the device culture; for
 * example, 1234 becomes "$1,234".
 */
using System.Globalization;
using UnityEngine;

namespace UI
{
	public static class MoneyFormatter
	{
		public static string Format(int amount)
		{
			return Format((float)amount);
		}

		public static string Format(float amount)
		{
			return string.Format(CultureInfo.GetCultureInfo("en-US"),"{0:C0}", amount);
		}

		public static string FormatWithoutCurrencySign(float amount)
		{
			// The sign becomes a space, so "$1,234" yields " 1,234".
			return Format(amount).Replace('$', ' ');
		}
	}
}
