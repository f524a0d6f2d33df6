using System;
using System.Text;

namespace ZalriLio.Legacy.CommandLine
{
	/// <summary>
	/// Text layout for console output.
	/// </summary>
	internal static class StringUtils
	{
		/// <summary>
		/// Wraps text at word breaks into lines shorter than width, each indented by indent spaces,
		/// with no newline after the last. Runs of white space count as one space; a word longer
		/// than the line gets a line of its own. Null text gives an empty string.
		/// </summary>
		internal static string FormatFixedWidth(string text, int width, int indent)
		{
			if (text == null)
			{
				return string.Empty;
			}

			string prefix = new string(' ', indent);
			int lineLimit = Math.Max(width - 1, indent + 1);
			var result = new StringBuilder();
			var line = new StringBuilder(prefix);

			foreach (string word in text.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries))
			{
				bool lineEmpty = line.Length == prefix.Length;
				if (!lineEmpty && line.Length + 1 + word.Length > lineLimit)
				{
					result.Append(line).Append(Environment.NewLine);
					line.Length = 0;
					line.Append(prefix);
					lineEmpty = true;
				}
				if (!lineEmpty)
				{
					line.Append(' ');
				}
				line.Append(word);
			}
			result.Append(line);
			return result.ToString();
		}
	}
}
