/*
 * Starts an executable with both output streams redirected, collects their lines and returns them
 * with the exit code as an Output. Run builds the process, wires the line handlers, starts
 * asynchronous reads, then leaves waiting, closing or killing to WaitForExitOrTimeout. Lines
 * arrive on other threads, so each builder has its own lock, which Run also takes before reading.
 * Run replaces the builders each time, so one Runner must not run twice at once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace ZalriLio.Legacy.CommandLine.Automation
{
	public class Runner 
	{
		public Runner(string commandPath)
		{
			// The working directory defaults to the command's own folder; set WorkingDirectory
			// before Run to change it.
			m_CommandInfo = new FileInfo(commandPath);
			WorkingDirectory = m_CommandInfo.DirectoryName;
		}

		public Output Run(string arguments = null, int timeout_msecs = 0)
		{
			m_StandardOutput = new StringBuilder();
			m_StandardError = new StringBuilder();

			var process = new Process
			{
				StartInfo =
				{
					FileName = m_CommandInfo.FullName,
					Arguments = arguments,
					UseShellExecute = false,
					RedirectStandardOutput = true,
					RedirectStandardError = true,
					WorkingDirectory = WorkingDirectory,
					CreateNoWindow = true,
					WindowStyle = ProcessWindowStyle.Hidden
				},
				EnableRaisingEvents = true
			};

			// Each stream gets two handlers: one traces every line, the other appends it to that
			// stream's builder.
			process.ErrorDataReceived += DataReceived;
			process.ErrorDataReceived += ErrorDataReceived;
			process.OutputDataReceived += DataReceived;
			process.OutputDataReceived += OutputDataReceived;

			process.Start();
			// Reads can only begin after Start, and without them the redirected pipes are never
			// drained.
			process.BeginErrorReadLine();
			process.BeginOutputReadLine();

			WaitForExitOrTimeout(process, timeout_msecs);

			// Holding both locks stops a late handler from appending while the strings are built.
			lock (m_OutputLock)
			{
				lock (m_ErrorLock)
				{
					return new Output(process.ExitCode, m_StandardOutput.ToString(), m_StandardError.ToString());
				}
			}
		}

		/// <summary>
		/// With a timeout of 5000, a process that is still running and responding after 5 s gets
		/// CloseMainWindow and up to 30 s more before Kill, so the wait can reach about 35 s.
		/// </summary>
		private void WaitForExitOrTimeout(Process process, int timeout)
		{
			// Wait to complete
			if (timeout <= 0)
			{
				process.WaitForExit();
				return;
			}

			// or timeout
			if (process.WaitForExit(timeout))
			{
				// Process completed without timing out
				process.WaitForExit();
				return;
			}

			// Try to close it nicely
			if (process.Responding)
			{
				process.CloseMainWindow();
				const int timeout_msecs = 30 * 1000;
				if (process.WaitForExit(timeout_msecs))
				{
					return;
				}
				Console.Error.WriteLine("Forced to kill process - closing main window failed, possibly due to another window (such as an SA dialog) existing");
			}
			else
			{
				Console.Error.WriteLine("Forced to kill process, as it wasn't responding");
			}

			// Failed try to close at all
			process.Kill();
			// Waiting after Kill lets Run read ExitCode once the process has ended.
			process.WaitForExit();
		}

		private void OutputDataReceived(object sender, DataReceivedEventArgs e)
		{
			if (e.Data != null)
			{
				lock (m_OutputLock)
				{
                    m_StandardOutput.AppendLine(e.Data);
				}
			}
		}

        private static void DataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                Trace.WriteLine(e.Data);
            }
        }

		private void ErrorDataReceived(object sender, DataReceivedEventArgs e)
		{
			if (e.Data != null)
			{
				lock (m_ErrorLock)
				{
					m_StandardError.AppendLine(e.Data);
				}
			}
		}
		public string Command
		{
			get
			{
				return m_CommandInfo.Name;
			}
		}

		public string WorkingDirectory { get; set; }

		private object m_OutputLock = new object();
		private object m_ErrorLock = new object();
		private readonly FileInfo m_CommandInfo;
		private StringBuilder m_StandardOutput;
		private StringBuilder m_StandardError;
	}
}
