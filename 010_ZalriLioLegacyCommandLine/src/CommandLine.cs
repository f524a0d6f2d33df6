using System;
using System.Diagnostics;
using System.IO;
using ZalriLio.Legacy.CommandLine.ArgDefinition;
using ZalriLio.Legacy.CommandLine.Help;

namespace ZalriLio.Legacy.CommandLine
{
	/// <summary>
	/// Process-wide state of a command-line program: its output mode and execution timer, and the
	/// parsing of its arguments against its spec, with help printed on the console.
	/// </summary>
	public static class CommandLine
	{
		private static Stopwatch s_ExecutionTimer;

		/// <summary>
		/// Set from /verbose or /quiet while the arguments are parsed.
		/// </summary>
		public static OperationMode OperationMode { get; set; }

		public static bool IsVerboseMode
		{
			get { return OperationMode == OperationMode.Verbose; }
		}

		/// <summary>
		/// Parses args against the XML spec. With /help it prints the help, as HTML with /html, and
		/// returns null; otherwise it prints the product title line when printTitle is set and the
		/// mode is not quiet, and returns the parameters. A fault in the arguments throws
		/// CommandLineException after setting the exit code.
		/// </summary>
		public static Parameters ParseCommandLine(Stream spec, string[] args, bool printTitle)
		{
			var definition = new CommandLineMetaDefinition(spec);
			var parameters = new Parameters(definition, args);

			if (parameters[CommonArguments.HELP] != null)
			{
				using (IHelpPrinter printer = HelpPrinterFactory.CreateHelpPrinter(parameters[CommonArguments.HTML] != null))
				{
					printer.PrintProductTitleLine(definition, Console.Out);
					printer.PrintHelp(definition, Console.Out);
				}
				return null;
			}

			if (printTitle && OperationMode != OperationMode.Quiet)
			{
				using (IHelpPrinter printer = HelpPrinterFactory.CreateHelpPrinter(false))
				{
					printer.PrintProductTitleLine(definition, Console.Out);
				}
			}
			return parameters;
		}

		/// <summary>
		/// Started by /executiontime; Dispose prints the time taken.
		/// </summary>
		public static void StartExecutionTimer()
		{
			s_ExecutionTimer = Stopwatch.StartNew();
		}

		/// <summary>
		/// Ends the run: prints the execution time if the timer was started, and resets the state.
		/// </summary>
		public static void Dispose()
		{
			if (s_ExecutionTimer != null)
			{
				s_ExecutionTimer.Stop();
				Console.WriteLine("Execution time: " + s_ExecutionTimer.Elapsed);
				s_ExecutionTimer = null;
			}
			OperationMode = OperationMode.Normal;
		}
	}
}
