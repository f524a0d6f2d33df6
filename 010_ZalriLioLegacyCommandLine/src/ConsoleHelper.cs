using System;
using System.IO;

namespace ZalriLio.Legacy.CommandLine
{
	/// <summary>
	/// Facts about the console that output is laid out for.
	/// </summary>
	internal static class ConsoleHelper
	{
		private const int DEFAULT_COLUMNS = 80;

		/// <summary>
		/// The width of the console window, or 80 when output goes elsewhere.
		/// </summary>
		internal static int Columns
		{
			get
			{
				try
				{
					if (!Console.IsOutputRedirected && Console.WindowWidth > 0)
					{
						return Console.WindowWidth;
					}
				}
				catch (IOException)
				{
				}
				return DEFAULT_COLUMNS;
			}
		}
	}
}
