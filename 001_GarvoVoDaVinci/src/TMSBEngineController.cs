/*
 * Reads the transformation, colour, input, processing and output configurations, keeps the input
 * directories that hold enough band files, and hands those directories one by one to a fixed
 * number of engine slots. ExecuteProcessing polls the slots every 100 ms and starts a TMSBEngine
 * on its own background thread in each free slot, until the directories run out or a stop is
 * requested. Engines claim and return shared processing thread numbers through
 * ObtainProcessingThread and ReleaseProcessingThread, both guarded by a lock on the flag array.
 * Pause, Resume, ForceStop and UpdateEngineCoreStatus act on each engine still running, and every
 * engine event is passed on to the controller event of the matching kind.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Reads the configuration files, finds the input directories to process, and runs up to
	/// EngineThreadCount TMSBEngine objects at once, which share GlobalThreadCount processing
	/// threads. The engines' events are handed on through the controller's own events.
	/// </summary>
	public class TMSBEngineController
	{
		#region delegates and events

		public delegate void EngineControllerDebugMessageHandler(object sender, EngineManagementEventArgs e);
		public delegate void EngineControllerInformationalMessageHandler(object sender, EngineManagementEventArgs e);
		public delegate void EngineControllerExecutionStartedHandler(object sender, EngineManagementEventArgs e);
		public delegate void EngineControllerExecutionCompleteHandler(object sender, EngineManagementEventArgs e);
		public delegate void WaitingForEngineThreadHandler(object sender, EngineManagementEventArgs e);
		public delegate void ObtainedEngineThreadHandler(object sender, EngineManagementEventArgs e);

		public event EngineControllerDebugMessageHandler EngineControllerDebugMessage;
		public event EngineControllerInformationalMessageHandler EngineControllerInformationalMessage;
		public event EngineControllerExecutionStartedHandler EngineControllerExecutionStarted;
		public event EngineControllerExecutionCompleteHandler EngineControllerExecutionComplete;
		public event WaitingForEngineThreadHandler WaitingForEngineThread;
		public event ObtainedEngineThreadHandler ObtainedEngineThread;

		public event TMSBEngine.CubeScriptGeneratedHandler CubeScriptGeneratedHandler;
		public event TMSBEngine.DirectoryProcessingStartedHandler DirectoryProcessingStartedHandler;
		public event TMSBEngine.DirectoryProcessingFinishedHandler DirectoryProcessingFinishedHandler;
		public event TMSBEngine.ImageStartedHandler EngineImageStartedHandler;
		public event TMSBEngine.ImageFinishedHandler EngineImageFinishedHandler;
		public event TMSBEngine.WaitingForProcessingThreadHandler WaitingForProcessingThreadHandler;
		public event TMSBEngine.ObtainedProcessingThreadHandler ObtainedProcessingThreadHandler;
		public event TMSBEngine.ScriptExecutionAbortedHandler ScriptExecutionAbortedHandler;
		public event TMSBEngine.ScriptExecutionCompleteHandler ScriptExecutionCompleteHandler;
		public event TMSBEngine.ScriptExecutionDebugMessageHandler ScriptExecutionDebugMessageHandler;
		public event TMSBEngine.ScriptExecutionInformationalMessageHandler ScriptExecutionInformationalMessageHandler;
		public event TMSBEngine.ScriptExecutionErrorHandler ScriptExecutionErrorHandler;
		public event TMSBEngine.UnhandledExceptionHandler UnhandledExceptionHandler;

		#endregion

		/// <summary>
		/// Polling period of the ExecuteProcessing loop, in milliseconds.
		/// </summary>
		protected const int _SleepLength = 100;
		/// <summary>
		/// Minimum milliseconds between performance samples; because the loop sleeps 100 ms, a
		/// sample is taken about every tenth pass.
		/// </summary>
		protected const int _PerformanceSampleInterval = 1000;

		protected TMSBEngineControllerConfiguration _EngineControllerConfiguration;
		protected TransformationProfileCollection _TransformationProfiles;
		protected TMSBColourConfiguration _ColourConfig;
		protected TMSBInputConfiguration _InputConfig;
		protected TMSBProcessingConfiguration _ProcessingConfig;
		protected TMSBOutputConfiguration _OutputConfig;
		protected string[] _BaseDirectories;
		protected ArrayList _DirectoryMessages;
		protected Exception _ConfigurationException;
		protected EngineModule[] _Engines;
		/// <summary>
		/// One flag per global processing thread number, true while an engine holds that number.
		/// </summary>
		protected bool[] _ProcessingThreadsInUse;
		protected NumericValueTracker _MemoryUseTracker;
		protected NumericValueTracker _ProcessorTimeTracker;
		/// <summary>
		/// Set by ForceStop; the loop then starts no further directory and exits once the running
		/// engines have committed.
		/// </summary>
		protected bool _StopRequested;
		protected bool _Paused;

		/// <summary>
		/// Reads every configuration file and finds the directories to process. A configuration
		/// that can't be read leaves no directories, and ExecuteProcessing reports the error.
		/// </summary>
		public TMSBEngineController(TMSBEngineControllerConfiguration config)
		{
			_EngineControllerConfiguration = config;
			// The slot count fixes how many directories are processed at once: with
			// EngineThreadCount 2 and five directories, at most two engines run at any moment.
			_Engines = new EngineModule[config.EngineThreadCount];
			_ProcessingThreadsInUse = new bool[config.GlobalThreadCount];
			_MemoryUseTracker = new NumericValueTracker();
			_ProcessorTimeTracker = new NumericValueTracker();
			// Set before the try so that a configuration failure leaves an empty array rather than
			// null, and ExecuteProcessing can still report a count of zero.
			_BaseDirectories = new string[0];
			_DirectoryMessages = new ArrayList();
			try
			{
				// Transformation profiles are read first because the input and processing readers
				// take them; if any reader throws, the configurations after it stay null.
				_TransformationProfiles = new TransformationProfileConfigurationFile(config.TransformationProfileConfigFilePath).TransformationProfiles;
				_ColourConfig = new TMSBColourConfigurationFile(config.ColourConfigFilePath).ColourConfig;
				_InputConfig = new TMSBInputConfigurationFile(config.InputConfigFilePath, _TransformationProfiles).InputConfig;
				_ProcessingConfig = new TMSBProcessingConfigurationFile(config.ProcessingConfigFilePath, _TransformationProfiles).ProcessingConfig;
				_OutputConfig = new TMSBOutputConfigurationFile(config.OutputConfigFilePath).OutputConfig;
				_BaseDirectories = FindBaseDirectories();
			}
			catch (Exception ex)
			{
				// Kept rather than thrown so the controller can still be built; ExecuteProcessing
				// reports it and aborts before starting any engine.
				_ConfigurationException = ex;
			}
		}

		#region properties

		public TMSBEngineControllerConfiguration EngineControllerConfiguration
		{
			get { return _EngineControllerConfiguration; }
		}

		public TransformationProfileCollection TransformationProfiles
		{
			get { return _TransformationProfiles; }
		}

		public TMSBColourConfiguration ColourConfig
		{
			get { return _ColourConfig; }
		}

		public TMSBInputConfiguration InputConfig
		{
			get { return _InputConfig; }
		}

		public TMSBProcessingConfiguration ProcessingConfig
		{
			get { return _ProcessingConfig; }
		}

		public TMSBOutputConfiguration OutputConfig
		{
			get { return _OutputConfig; }
		}

		/// <summary>
		/// The input directories that hold enough of the input configuration's band files.
		/// </summary>
		public string[] BaseDirectories
		{
			get { return _BaseDirectories; }
		}

		/// <summary>
		/// One slot per simultaneous directory; a slot's engine number is its index.
		/// </summary>
		public EngineModule[] Engines
		{
			get { return _Engines; }
		}

		public NumericValueTracker MemoryUseTracker
		{
			get { return _MemoryUseTracker; }
		}

		public NumericValueTracker ProcessorTimeTracker
		{
			get { return _ProcessorTimeTracker; }
		}

		#endregion

		/// <summary>
		/// Lists the input directories (with their subdirectories when scanning recursively) and
		/// keeps those holding at least MinimumSourceBandsInInputDirectory band files.
		/// </summary>
		protected string[] FindBaseDirectories()
		{
			ArrayList candidates = new ArrayList();
			foreach (string inputDirectory in _EngineControllerConfiguration.InputDirectories)
			{
				// Resolves relative paths against the current directory, so that the duplicate
				// check below compares full paths.
				string directory = Path.GetFullPath(inputDirectory);
				if (!Directory.Exists(directory))
				{
					_DirectoryMessages.Add("The input directory '" + directory + "' does not exist.");
				}
				else if (_EngineControllerConfiguration.ScanInputDirectoriesRecursively)
				{
					string[] errors;
					// Errors from the recursive listing become messages that are raised when
					// execution starts, instead of ending the scan.
					candidates.AddRange(new DirectoryLister().GetRecursiveDirectoryList(directory, out errors));
					_DirectoryMessages.AddRange(errors);
				}
				else
				{
					candidates.Add(directory);
				}
			}
			ArrayList baseDirectories = new ArrayList();
			foreach (string directory in candidates)
			{
				// Counts the band files the input configuration finds in this directory; with a
				// minimum of 3, a directory holding 2 is reported and skipped.
				int bandCount = TMSBInputConfiguration.CreateActualizedInputConfig(_InputConfig, directory).SpectralBands.Length;
				if (bandCount >= _EngineControllerConfiguration.MinimumSourceBandsInInputDirectory)
				{
					// Overlapping inputs, such as a directory and its parent scanned recursively,
					// list the same directory twice. It is kept only once, so no two engines are
					// given it.
					if (!baseDirectories.Contains(directory))
					{
						baseDirectories.Add(directory);
					}
				}
				else
				{
					_DirectoryMessages.Add("The directory '" + directory + "' holds " + bandCount.ToString() + " of the input configuration's band files, fewer than the minimum of "
						+ _EngineControllerConfiguration.MinimumSourceBandsInInputDirectory.ToString() + ". It will not be processed.");
				}
			}
			return (string[])baseDirectories.ToArray(typeof(string));
		}

		#region execution

		/// <summary>
		/// Processes every base directory and returns when all are done.
		/// </summary>
		public void ExecuteProcessing()
		{
			// The directory messages are gathered by the constructor and raised only here, after
			// the start event.
			RaiseManagementEvent(EngineControllerExecutionStarted, "Execution started on " + TMSBEngineMonitor.GetCurrentDateTimeString()
				+ ". " + _BaseDirectories.Length.ToString() + " directories will be processed.");
			foreach (string message in _DirectoryMessages)
			{
				RaiseManagementEvent(EngineControllerInformationalMessage, message);
			}
			// A failed configuration read reaches UnhandledExceptionHandler with -1 for both
			// numeric arguments. The complete event then ends the run.
			if (_ConfigurationException != null)
			{
				TMSBEngine.UnhandledExceptionHandler handler = UnhandledExceptionHandler;
				if (handler != null)
				{
					handler(this, new UnhandledExceptionArgs(-1, -1, _ConfigurationException));
				}
				RaiseManagementEvent(EngineControllerExecutionComplete, "Execution aborted: the configuration could not be read.");
				return;
			}
			int nextDirectory = 0;
			// MinValue makes the first pass take a performance sample at once.
			DateTime lastSample = DateTime.MinValue;
			while (true)
			{
				bool engineRunning = false;
				for (int i = 0; i < _Engines.Length; i++)
				{
					// A slot is busy from StartEngine until its thread marks it Committed; a slot
					// that is empty or committed can take the next directory.
					if (_Engines[i].Engine != null && !_Engines[i].Committed)
					{
						engineRunning = true;
					}
					else if (nextDirectory < _BaseDirectories.Length && !_StopRequested && !_Paused)
					{
						// While paused or stopping, free slots stay free. Example: with two slots
						// and three directories, the first pass starts directories 0 and 1, and
						// directory 2 starts on the first pass after either engine commits.
						StartEngine(i, _BaseDirectories[nextDirectory]);
						nextDirectory++;
						engineRunning = true;
					}
				}
				// The loop ends only when no engine is running and either every directory has been
				// handed out or a stop was requested. While paused with directories left, it keeps
				// waiting.
				if (!engineRunning && (nextDirectory >= _BaseDirectories.Length || _StopRequested))
				{
					break;
				}
				if (_EngineControllerConfiguration.CollectPerformanceData && (DateTime.Now - lastSample).TotalMilliseconds >= _PerformanceSampleInterval)
				{
					UpdateEngineCoreStatus();
					lastSample = DateTime.Now;
				}
				Thread.Sleep(_SleepLength);
			}
			// The completion message is empty after a normal run.
			RaiseManagementEvent(EngineControllerExecutionComplete, _StopRequested ? "Processing was stopped." : "");
		}

		/// <summary>
		/// Starts ExecuteProcessing on a thread of its own and returns at once.
		/// </summary>
		public void ExecuteProcessingThreaded()
		{
			Thread thread = new Thread(new ThreadStart(ExecuteProcessing));
			// A background thread does not keep the process alive if the application exits during
			// processing.
			thread.IsBackground = true;
			thread.Start();
		}

		protected void StartEngine(int engineNumber, string directory)
		{
			RaiseManagementEvent(WaitingForEngineThread, engineNumber, "Waiting for an engine thread for '" + directory + "'.");
			TMSBEngine engine = new TMSBEngine(this, engineNumber, directory);
			// Each forwarder reads the controller's event at the moment the engine raises it, so
			// handlers added after this engine starts are still called.
			engine.CubeScriptGenerated += delegate(object s, CubeScriptGeneratedEventArgs a) { if (CubeScriptGeneratedHandler != null) CubeScriptGeneratedHandler(s, a); };
			engine.DirectoryProcessingStarted += delegate(object s, DirectoryProcessingArgs a) { if (DirectoryProcessingStartedHandler != null) DirectoryProcessingStartedHandler(s, a); };
			engine.DirectoryProcessingFinished += delegate(object s, DirectoryProcessingArgs a) { if (DirectoryProcessingFinishedHandler != null) DirectoryProcessingFinishedHandler(s, a); };
			engine.ImageStarted += delegate(object s, ImageEventArgs a) { if (EngineImageStartedHandler != null) EngineImageStartedHandler(s, a); };
			engine.ImageFinished += delegate(object s, ImageFinishedEventArgs a) { if (EngineImageFinishedHandler != null) EngineImageFinishedHandler(s, a); };
			engine.WaitingForProcessingThread += delegate(object s, EngineManagementEventArgs a) { if (WaitingForProcessingThreadHandler != null) WaitingForProcessingThreadHandler(s, a); };
			engine.ObtainedProcessingThread += delegate(object s, EngineManagementEventArgs a) { if (ObtainedProcessingThreadHandler != null) ObtainedProcessingThreadHandler(s, a); };
			engine.ScriptExecutionAborted += delegate(object s, ScriptExecutionEventArgs a) { if (ScriptExecutionAbortedHandler != null) ScriptExecutionAbortedHandler(s, a); };
			engine.ScriptExecutionComplete += delegate(object s, ScriptExecutionEventArgs a) { if (ScriptExecutionCompleteHandler != null) ScriptExecutionCompleteHandler(s, a); };
			engine.ScriptExecutionDebugMessage += delegate(object s, ScriptExecutionEventArgs a) { if (ScriptExecutionDebugMessageHandler != null) ScriptExecutionDebugMessageHandler(s, a); };
			engine.ScriptExecutionInformationalMessage += delegate(object s, ScriptExecutionEventArgs a) { if (ScriptExecutionInformationalMessageHandler != null) ScriptExecutionInformationalMessageHandler(s, a); };
			engine.ScriptExecutionError += delegate(object s, ScriptExecutionErrorArgs a) { if (ScriptExecutionErrorHandler != null) ScriptExecutionErrorHandler(s, a); };
			engine.UnhandledException += delegate(object s, UnhandledExceptionArgs a) { if (UnhandledExceptionHandler != null) UnhandledExceptionHandler(s, a); };
			// The slot is filled before the thread starts. If Committed were cleared afterwards,
			// the true set by an engine that finished quickly could be overwritten, and the slot
			// would stay busy for ever.
			_Engines[engineNumber].Engine = engine;
			_Engines[engineNumber].Committed = false;
			RaiseManagementEvent(ObtainedEngineThread, engineNumber, "Engine " + engineNumber.ToString() + " obtained for '" + directory + "'.");
			Thread thread = new Thread(delegate()
			{
				engine.Execute();
				// The slot is free for the next directory only after the engine's last event.
				_Engines[engineNumber].Committed = true;
			});
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Hands out a free processing thread number, or -1 when all GlobalThreadCount are in use.
		/// </summary>
		public int ObtainProcessingThread()
		{
			// The lock makes checking and claiming a flag one step across engine threads, so no
			// two engines get the same number. The lowest free number wins: with four numbers and
			// 0 and 1 in use, the result is 2.
			lock (_ProcessingThreadsInUse)
			{
				for (int i = 0; i < _ProcessingThreadsInUse.Length; i++)
				{
					if (!_ProcessingThreadsInUse[i])
					{
						_ProcessingThreadsInUse[i] = true;
						return i;
					}
				}
			}
			// -1 is not a valid index; passing it to ReleaseProcessingThread would throw
			// IndexOutOfRangeException.
			return -1;
		}

		public void ReleaseProcessingThread(int globalThreadNumber)
		{
			lock (_ProcessingThreadsInUse)
			{
				// Takes a number an engine got from ObtainProcessingThread; the same lock keeps
				// this change from interleaving with a claim.
				_ProcessingThreadsInUse[globalThreadNumber] = false;
			}
		}

		/// <summary>
		/// Stops the running quanta of every engine and starts no new directory until Resume.
		/// </summary>
		public void Pause()
		{
			// The flag is set first, so the loop starts no new directory while the running engines
			// are being paused.
			_Paused = true;
			ForEachEngine(delegate(TMSBEngine engine) { engine.Pause(); });
		}

		public void Resume()
		{
			_Paused = false;
			ForEachEngine(delegate(TMSBEngine engine) { engine.Resume(); });
		}

		/// <summary>
		/// Stops every engine and processes no further directory.
		/// </summary>
		public void ForceStop()
		{
			// Running engines are stopped here; the flag keeps the loop from starting more and
			// lets it exit once they commit.
			_StopRequested = true;
			ForEachEngine(delegate(TMSBEngine engine) { engine.ForceStop(); });
		}

		/// <summary>
		/// Samples every engine's running quanta and adds the totals to the controller's
		/// trackers.
		/// </summary>
		public void UpdateEngineCoreStatus()
		{
			double memory = 0;
			double processorTime = 0;
			int activeEngineCores = 0;
			ForEachEngine(delegate(TMSBEngine engine)
			{
				double engineMemory, engineProcessorTime;
				engine.UpdateEngineCoreStatus(out engineMemory, out engineProcessorTime);
				activeEngineCores += engine.ActiveEngineCoreCount;
				memory += engineMemory;
				processorTime += engineProcessorTime;
			});
			// Samples taken while no engine core is active are not added, so idle periods add no
			// zero samples to the trackers.
			if (activeEngineCores > 0)
			{
				_MemoryUseTracker.AddValue(memory);
				_ProcessorTimeTracker.AddValue(processorTime);
			}
		}

		protected delegate void EngineAction(TMSBEngine engine);

		protected void ForEachEngine(EngineAction action)
		{
			foreach (EngineModule module in _Engines)
			{
				// Empty slots and engines that have committed are skipped, so actions reach only
				// running engines.
				if (module.Engine != null && !module.Committed)
				{
					action(module.Engine);
				}
			}
		}

		#endregion

		#region formatting and events

		public string GetMemoryUsageString(double bytes)
		{
			return GetMemoryUsageString(bytes, false);
		}

		/// <summary>
		/// In the units the configuration asks for. A negative value means no data yet, which the
		/// UI-friendly form shows as such.
		/// </summary>
		public string GetMemoryUsageString(double bytes, bool returnUIFriendlyString)
		{
			// A negative value means there is no data yet; the UI-friendly form shows the
			// tracker's default string instead of a number.
			if (returnUIFriendlyString && bytes < 0)
			{
				return NumericValueTracker.DefaultString;
			}
			// Picks decimal or binary byte units as the configuration asks.
			if (_EngineControllerConfiguration.MemoryUnits == MemoryRepresentation.PowerOfTen)
			{
				return NumericValueTracker.GetValueAsBytesInPowerOfTenStringFormat(bytes);
			}
			return NumericValueTracker.GetValueAsBytesInPowerOfTwoStringFormat(bytes);
		}

		public string GetPercentProcessorTimeString(double percent)
		{
			return GetPercentProcessorTimeString(percent, false);
		}

		public string GetPercentProcessorTimeString(double percent, bool returnUIFriendlyString)
		{
			if (returnUIFriendlyString && percent < 0)
			{
				return NumericValueTracker.DefaultString;
			}
			// Keeps at most one decimal place: 12.34 gives 12.3% and 50 gives 50%, using the
			// current culture's decimal separator.
			return string.Format("{0:0.#}%", percent);
		}

		protected void RaiseManagementEvent(Delegate handler, string message)
		{
			// -1 marks an event that belongs to no single engine.
			RaiseManagementEvent(handler, -1, message);
		}

		protected void RaiseManagementEvent(Delegate handler, int engineNumber, string message)
		{
			if (handler != null)
			{
				// DynamicInvoke lets one method raise any of the controller's delegate types that
				// share this signature; nothing happens when no handler is subscribed. The second
				// number is -1 in every event raised here.
				handler.DynamicInvoke(this, new EngineManagementEventArgs(engineNumber, -1, message));
			}
		}

		#endregion
	}
}
