using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Runs one script quantum as "DaVinciCommand DaVinciCommandArgs script-file" and collects
	/// its errors and the images it wrote. Errors are the lines DaVinci prints on standard error,
	/// a run past the time limit, and a run that ends before the quantum's end marker.
	/// </summary>
	public class TMSBEngineCore
	{
		protected TMSBEngine _ParentEngine;
		protected ScriptQuantum _Quantum;
		protected int _GlobalThreadNumber;
		protected string _ScriptPath;
		protected Process _Process;
		protected bool _Stopped;
		protected string[] _ErrorMessages;
		protected string[] _OutputImages;
		protected DateTime _StartTime;
		protected TimeSpan _ElapsedTime;
		protected long _LastProcessorTicks;
		protected DateTime _LastSampleTime;
		protected NumericValueTracker _MemoryUseTracker;
		protected NumericValueTracker _ProcessorTimeTracker;

		public TMSBEngineCore(TMSBEngine parentEngine, ScriptQuantum quantum, int globalThreadNumber, string scriptPath)
		{
			_ParentEngine = parentEngine;
			_Quantum = quantum;
			_GlobalThreadNumber = globalThreadNumber;
			_ScriptPath = scriptPath;
			_ErrorMessages = new string[0];
			_OutputImages = new string[0];
			_MemoryUseTracker = new NumericValueTracker();
			_ProcessorTimeTracker = new NumericValueTracker();
		}

		public ScriptQuantum Quantum
		{
			get { return _Quantum; }
		}

		public int GlobalThreadNumber
		{
			get { return _GlobalThreadNumber; }
		}

		public string ScriptPath
		{
			get { return _ScriptPath; }
		}

		/// <summary>
		/// True when the run was stopped from outside rather than finishing.
		/// </summary>
		public bool Stopped
		{
			get { return _Stopped; }
		}

		public string[] ErrorMessages
		{
			get { return _ErrorMessages; }
		}

		public string[] OutputImages
		{
			get { return _OutputImages; }
		}

		public TimeSpan ElapsedTime
		{
			get { return _ElapsedTime; }
		}

		public NumericValueTracker MemoryUseTracker
		{
			get { return _MemoryUseTracker; }
		}

		public NumericValueTracker ProcessorTimeTracker
		{
			get { return _ProcessorTimeTracker; }
		}

		/// <summary>
		/// Writes the quantum's script, runs it to its end and collects the results. Meant to run
		/// on a thread of its own; the engine is told when it is done.
		/// </summary>
		public void Execute()
		{
			ArrayList errors = new ArrayList();
			_StartTime = DateTime.Now;
			try
			{
				TMSBEngineControllerConfiguration config = _ParentEngine.Configuration;
				File.WriteAllText(_ScriptPath, _Quantum.ScriptText);
				ProcessStartInfo startInfo = new ProcessStartInfo(config.DaVinciCommand,
					(config.DaVinciCommandArgs + " " + Argument.QuoteArgumentIfNecessary(_ScriptPath)).Trim());
				startInfo.UseShellExecute = false;
				startInfo.RedirectStandardOutput = true;
				startInfo.RedirectStandardError = true;
				startInfo.CreateNoWindow = true;
				startInfo.WorkingDirectory = Path.GetDirectoryName(_ScriptPath);
				lock (this)
				{
					if (_Stopped)
					{
						return;
					}
					_Process = Process.Start(startInfo);
					_LastSampleTime = DateTime.Now;
				}
				try
				{
					_Process.PriorityClass = config.DaVinciProcessPriority;
				}
				catch (Exception)
				{
					// Some platforms refuse a priority change; the script still runs.
				}
				ProcessOutputHandler output = new ProcessOutputHandler(_Process);
				Thread outputThread = new Thread(new ThreadStart(output.StartStandardOutputRead));
				Thread errorThread = new Thread(new ThreadStart(output.StartStandardErrorRead));
				outputThread.Start();
				errorThread.Start();
				// A limit of zero or less means no limit.
				int timeLimit = config.ScriptExecutionTimeLimit > 0 ? config.ScriptExecutionTimeLimit : Timeout.Infinite;
				if (!_Process.WaitForExit(timeLimit))
				{
					errors.Add("The script did not finish within the time limit of " + timeLimit.ToString() + " milliseconds and was stopped.");
					Kill();
				}
				_Process.WaitForExit();
				outputThread.Join();
				errorThread.Join();
				foreach (string line in (output.StandardError ?? "").Split('\n'))
				{
					if (line.Trim() != "")
					{
						errors.Add(line.Trim());
					}
				}
				if (!_Stopped && errors.Count == 0 && (output.StandardOutput ?? "").IndexOf(TMSBDVScriptReader.LogEndMarkerText) < 0)
				{
					errors.Add("The script ended before its end marker (exit code " + _Process.ExitCode.ToString() + ").");
				}
			}
			catch (Exception ex)
			{
				errors.Add("Unable to run the script '" + _ScriptPath + "' with '" + _ParentEngine.Configuration.DaVinciCommand + "': " + ex.Message);
			}
			finally
			{
				_ElapsedTime = DateTime.Now - _StartTime;
				_ErrorMessages = (string[])errors.ToArray(typeof(string));
				ArrayList written = new ArrayList();
				foreach (string image in _Quantum.OutputImages)
				{
					if (File.Exists(image))
					{
						written.Add(image);
					}
				}
				_OutputImages = (string[])written.ToArray(typeof(string));
				if (_ParentEngine.Configuration.DeleteTemporaryFiles)
				{
					try
					{
						File.Delete(_ScriptPath);
					}
					catch (Exception)
					{
					}
				}
				_ParentEngine.EngineCoreFinished(this);
			}
		}

		/// <summary>
		/// Stops the run; the engine then gets it back as stopped.
		/// </summary>
		public void Stop()
		{
			lock (this)
			{
				_Stopped = true;
				Kill();
			}
		}

		protected void Kill()
		{
			try
			{
				if (_Process != null && !_Process.HasExited)
				{
					_Process.Kill();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Records the memory and the share of processor time that the DaVinci process and its
		/// children use now, read from the process performance counters of the platform.
		/// </summary>
		public void SamplePerformance(GarvoVo.Utility.ExecutionPlatform platform, out double memory, out double processorPercent)
		{
			memory = 0;
			processorPercent = 0;
			lock (this)
			{
				try
				{
					if (_Process == null || _Process.HasExited)
					{
						return;
					}
					Process[] processes = ProcessLocator.GetProcesses(_Process.Id, platform);
					PerformanceCounter[] memoryCounters = PerformanceGatherer.GetPerformanceCounterForProcesses(processes, "Working Set", platform);
					PerformanceCounter[] processorCounters = PerformanceGatherer.GetPerformanceCounterForProcesses(processes, "% Processor Time", platform);
					DateTime now = DateTime.Now;
					long processorTicks = 0;
					foreach (PerformanceCounter counter in memoryCounters)
					{
						memory += counter.RawValue;
					}
					foreach (PerformanceCounter counter in processorCounters)
					{
						processorTicks += counter.RawValue;
					}
					if (memoryCounters.Length > 0)
					{
						_MemoryUseTracker.AddValue(memory);
					}
					// The processor counter counts 100 ns ticks, so its growth over the time since
					// the last sample is the share of one processor in use.
					double wallSeconds = (now - _LastSampleTime).TotalSeconds;
					if (processorCounters.Length > 0 && _LastProcessorTicks > 0 && wallSeconds > 0)
					{
						processorPercent = 100.0 * (processorTicks - _LastProcessorTicks) / 1e7 / wallSeconds / Environment.ProcessorCount;
						_ProcessorTimeTracker.AddValue(processorPercent);
					}
					_LastProcessorTicks = processorTicks;
					_LastSampleTime = now;
				}
				catch (Exception)
				{
					// The process may end while its counters are read.
				}
			}
		}
	}
}
