/*
 * Gathers all of a running process's standard output and standard error text, one line at a time,
 * into StandardOutput and StandardError. Each read method loops until the process has exited and
 * its stream reports end, and stores the text only then. A handler owns its process and disposes
 * it when finalized.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Threading;

namespace GarvoVo.DaVinci
{
	public class ProcessOutputHandler
	{
		protected const int _SleepLength = 1;

		protected Process _Process;
		protected string _StandardOutput;
		protected string _StandardError;

		public string StandardOutput
		{
			get { return _StandardOutput; }
		}

		public string StandardError
		{
			get { return _StandardError; }
		}

		public ProcessOutputHandler(Process proc)
		{
			_Process = proc;
		}
		~ProcessOutputHandler()
		{
			_Process.Dispose();
		}

		public void StartStandardOutputRead()
		{
			// Any failure while reading is swallowed and StandardOutput is not assigned, so it
			// stays null.
			try
			{
				StringBuilder outputBuilder = new StringBuilder();

				// The loop goes on after exit until the stream is drained, so lines still buffered
				// when the process ends are kept; with nothing to read it sleeps 1 ms between
				// checks.
				while (!_Process.HasExited || !_Process.StandardOutput.EndOfStream)
				{
					if (!_Process.StandardOutput.EndOfStream)
					{
						outputBuilder.AppendLine(_Process.StandardOutput.ReadLine());
					}
					else
					{
						Thread.Sleep(_SleepLength);
					}
				}

				_StandardOutput = outputBuilder.ToString();
			}
			catch (Exception)
			{
			}
		}
		public void StartStandardErrorRead()
		{
			StringBuilder outputBuilder = new StringBuilder();
			try
			{
				while (!_Process.HasExited || !_Process.StandardError.EndOfStream)
				{
					if (!_Process.StandardError.EndOfStream)
					{
						outputBuilder.AppendLine(_Process.StandardError.ReadLine());
					}
					else
					{
						Thread.Sleep(_SleepLength);
					}
				}

				_StandardError = outputBuilder.ToString();
			}
			catch (Exception ex)
			{
				// A failed read is reported as one more error line after the text read so far.
				_StandardError = outputBuilder.AppendLine("Unable to read the script's standard error: " + ex.Message).ToString();
			}
		}
	}
}
