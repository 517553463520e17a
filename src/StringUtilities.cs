/*
 * Checks and rewrites user-entered names and paths with regular expressions.
 */
using System.Text.RegularExpressions;

public static class StringUtilities
{
	static readonly Regex whitespace = new Regex(@"\s+");

	public static string ReplaceWhitespace(this string input, string replacement)
	{
		// Each run of whitespace becomes one replacement, so "a  b\tc" with "_" gives "a_b_c".
		return whitespace.Replace(input, replacement);
	}

	public static bool IsValidString(string theString, bool whitespaceAllowed = true)
	{
		// Must not be empty
		if (string.IsNullOrEmpty(theString))
		{
			return false;
		}
		// \w already covers the underscore; the only difference between the patterns is \s, so "a
		// b" passes only when whitespaceAllowed is true.
		Regex regex = new Regex(whitespaceAllowed ? "^[\\w\\s_]+$" : "^[\\w_]+$");
		if (regex.IsMatch(theString))
		{
			return true;
		}
		return false;
	}

	public static bool IsValidPath(string pathString)
	{
		// Must not be empty
		if (string.IsNullOrEmpty(pathString))
		{
			return false;
		}

		// Allows word characters, whitespace, '/', '_' and '-' only, so "a/b.txt" fails on the
		// dot.
		Regex regex = new Regex("^[\\w\\s/_-]*$");
		if (regex.IsMatch(pathString))
		{
			// Double slashes are for network devices (e.x. \\FILESERVER\somepath\somefile.txt)
			if (pathString.Contains("//"))
			{
				return false;
			}
			return true;
		}
		return false;
	}
}
