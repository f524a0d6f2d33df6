/*
 * Says whether an argument may appear once or many times.
 */
using System;


namespace ZalriLio.Legacy.CommandLine.ArgDefinition
{
	enum ArgOccurs
	{
		Single, Multi
	}
}
