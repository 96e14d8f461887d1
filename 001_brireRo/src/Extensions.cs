/*
 * Tests, as a string extension, whether one string occurs in another, ignoring case by default.
 */
using System;

namespace brireRo
{
		public static class Extensions
		{
			public static bool CaseInsensitiveContains(this string text, string value,
				StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
			{
				return text.IndexOf(value, stringComparison) >= 0;
			}
		}
}
