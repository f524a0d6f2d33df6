/*
 * Lists the kinds of value an argument definition may declare.
 */
using System;

namespace ZalriLio.Legacy.CommandLine.ArgDefinition
{
	enum ArgType
	{
		String, File, Directory, Integer, Long, Float, Double, Enum, Compound
	}
}
