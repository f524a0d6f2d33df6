/*
 * Names process exit statuses: generic shell values, application failures from 3 and from 32, the
 * sysexits.h range from 64, and shell values from 126 for commands that cannot run and for
 * signals. Several names are aliases that share one number.
 */
using System;

namespace ZalriLio.Legacy.CommandLine
{
    [CLSCompliant(false)]
	public enum ExitCodes
	{
		// Generic ones
		OK				        = 0,
		Success				    = OK,
		GeneralError			= 1,
		ShellBuiltinMisuse		= 2,

		// General Application ones
		ZalriLio_Duplication		    = 3,
		ZalriLio_InvalidReference	= 4,
		ZalriLio_InvalidDefault		= 5,
		ZalriLio_InvalidRange		= 6,
		ZalriLio_InvalidType		    = 7,
		ZalriLio_Dependency		    = 8,
		ZalriLio_Unreachable		    = 9,
		ZalriLio_InvalidOverride	    = 10,
		ZalriLio_DoesNotAcceptValue	= 11,

		ZalriLio_ValueOutOfRange		= 32,
		ZalriLio_ValueOverflow		= 33,
		ZalriLio_InvalidValue		= 34,
		ZalriLio_InvalidLicence		= 35,

		// sysexits.h
		                     Usage = 64,
		                     /// <summary>
		                     /// _Base and Usage both equal 64, the start of the sysexits range.
		                     /// </summary>
		                     _Base = 64,
		DataError				   = 65,
		NoInput					   = 66,
		NoUser					   = 67,
		NoHost					   = 68,
		Unavailable				   = 69,
		/// <summary>
		/// Aliases compare equal, so a switch cannot have a case for both names.
		/// </summary>
		DatabaseUnavailable		   = Unavailable,
		Software				   = 70,
		UnhandledException		   = Software,
		OSError					   = 71,
		OSFile					   = 72,
		CantCreate				   = 73,
		IOError					   = 74,
		TemporaryFailure		   = 75,
		Protocol				   = 76,
		NoPermission			   = 77,
		Configuration			   = 78,
		NotIdentical			   = 79,
		                         _Max = 78,

		// Misc
		CannotExecute			= 126,
		CommandNotFound			= 127,
		
		// Signals
		InvalidExitCode					= 128,
		 _FatalErrorSignalBase			= 128,
		/// <summary>
		/// 130 is the 128 signal base plus 2.
		/// </summary>
		Control_C		= 130,
		

		// Misc
		ExitStatusOutOfRange = 255,
	}
}
