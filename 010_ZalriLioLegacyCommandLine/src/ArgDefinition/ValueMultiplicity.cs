/*
 * Says whether an argument takes no value, one, or several.
 */
using System;

namespace ZalriLio.Legacy.CommandLine.ArgDefinition
{
	enum ValueMultiplicity
	{
		None, Single, Multi
	}
}
