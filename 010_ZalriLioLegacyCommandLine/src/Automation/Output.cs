/*
 * Holds the exit code, standard output text and error text of one finished process run, all fixed
 * at construction.
 */
namespace ZalriLio.Legacy.CommandLine.Automation
{
	public class Output
	{
		/// <summary>
		/// Nothing is checked or changed, so a null string stays null.
		/// </summary>
		public Output(int exitCode, string standardOutput, string standardError)
		{
			m_ExitCode = exitCode;
			m_Output = standardOutput;
			m_Error = standardError;
		}

		public int ExitCode
		{
			get
			{
				return m_ExitCode;
			}
		}

		public string StdOutput
		{
			get
			{
				return m_Output;
			}
		}

		public string Error
		{
			get
			{
				return m_Error;
			}
		}

		private readonly int m_ExitCode;
		private readonly string m_Output;
		private readonly string m_Error;
	}
}
