/*
 * Writes a spec's title line or full help to a writer; also disposable.
 */
using System;
using System.IO;


namespace ZalriLio.Legacy.CommandLine.Help
{
	interface IHelpPrinter : IDisposable
	{
		void PrintProductTitleLine(CommandLineMetaDefinition spec, System.IO.TextWriter writer);
		void PrintHelp(CommandLineMetaDefinition spec, System.IO.TextWriter writer);
	}
}
