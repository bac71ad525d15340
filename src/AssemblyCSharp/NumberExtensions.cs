/*
 * Formats numbers and time spans for display, and parses integers, using the current culture.
 * Integer and float formatting share processOptions, which adds a sign and/or a percent suffix
 * according to the DisplayOption flags. Clock formatting picks a localized template and fills its
 * hour, minute and second tokens.
 */
using System;
using System.Globalization;

using  UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Static utility functions used to handle numbers
	/// </summary>
	public static class NumberExtensions
	{
		private static string processOptions (int number, string numberAsString, DisplayOption options)
		{
			// Zero never gets a sign, and negatives already carry their minus, so only a plus is
			// added; with comma grouping, 1234 with ShowSign|Percentage gives "+1,234%".
			if ((options & DisplayOption.ShowSign) != 0 && number != 0)
			{
				numberAsString = (number > 0 ? "+" : "") + numberAsString;
			}
			if ((options & DisplayOption.Percentage) != 0)
			{
				numberAsString = numberAsString + "%";
			}

			return numberAsString;
		}

		public static string ToIntDisplayString (this int number, DisplayOption options = DisplayOption.None)
		{
			// The "#,#" pattern prints nothing for zero, so zero is handled separately.
			string numberAsString = (number == 0 ? "0" : (number).ToString("#,#", CultureInfo.CurrentCulture));
			return processOptions (number, numberAsString, options);
		}

		public static string ToFloatDisplayString (this float   number, DisplayOption options = DisplayOption.None)
		{
			// Rounds to the nearest integer first, so 2.6 displays as 3.
			int roundedNumber = Mathf.RoundToInt(number);
			return ToIntDisplayString (roundedNumber, options);
		}

		public static string ToClockDisplayString(this TimeSpan time)
		{
			// Only the hours component is read, so whole days drop out: 1 day 2 hours shows as 2
			// hours.
			int hours = time.Hours;
			int minutes = time.Minutes;
			int seconds = time.Seconds;

			string hoursAsString = hours.ToString();
			// Minutes are zero-padded only when hours are shown, giving 1:05:09 but 5:09.
			string minutesAsString = hours > 0 ? minutes.ToString("D2") : minutes.ToString();
			string secondsAsString = seconds.ToString("D2");

			LocalizationManager localizationManager = LocalizationManager.Instance;
			string unformattedTimeAsString = hours == 0 ? localizationManager.TimerFormatMS.Translate() : localizationManager.TimerFormatHMS.Translate();
			string timeAsString = StringConstruction.Replace(StringConstruction.Token.Hours, hoursAsString, unformattedTimeAsString);
			timeAsString = StringConstruction.Replace(StringConstruction.Token.Minutes, minutesAsString, timeAsString);
			timeAsString = StringConstruction.Replace(StringConstruction.Token.Seconds, secondsAsString, timeAsString);

			return timeAsString;
		}

		public static int ParseInt (this string numberAsString)
		{
			// Null or empty text yields 0 instead of reaching int.Parse.
			if (string.IsNullOrEmpty(numberAsString))
			{
				return 0;
			}

			// NumberStyles.Number accepts group separators and a leading sign, so display strings
			// parse back unless they carry a percent suffix.
			return int.Parse (numberAsString, NumberStyles.Number, CultureInfo.CurrentCulture);
		}

		[Flags]
		public enum DisplayOption : int
		{
			None 					= 0x0, 
			ShowSign				= 0x1,
			Percentage				= 0x2
		}
	}
}
