using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Processes one input directory: builds its image cube, writes the directory's DaVinci
	/// script, splits it into quanta and runs them on TMSBEngineCore threads, within the
	/// processing threads that the controller hands out.
	/// </summary>
	public class TMSBEngine
	{
		#region delegates and events

		public delegate void CubeScriptGeneratedHandler(object sender, CubeScriptGeneratedEventArgs c);
		public delegate void DirectoryProcessingStartedHandler(object sender, DirectoryProcessingArgs d);
		public delegate void DirectoryProcessingFinishedHandler(object sender, DirectoryProcessingArgs d);
		public delegate void ImageStartedHandler(object sender, ImageEventArgs a);
		public delegate void ImageFinishedHandler(object sender, ImageFinishedEventArgs a);
		public delegate void WaitingForProcessingThreadHandler(object sender, EngineManagementEventArgs e);
		public delegate void ObtainedProcessingThreadHandler(object sender, EngineManagementEventArgs e);
		public delegate void ScriptExecutionAbortedHandler(object sender, ScriptExecutionEventArgs s);
		public delegate void ScriptExecutionCompleteHandler(object sender, ScriptExecutionEventArgs s);
		public delegate void ScriptExecutionDebugMessageHandler(object sender, ScriptExecutionEventArgs s);
		public delegate void ScriptExecutionInformationalMessageHandler(object sender, ScriptExecutionEventArgs s);
		public delegate void ScriptExecutionErrorHandler(object sender, ScriptExecutionErrorArgs e);
		public delegate void UnhandledExceptionHandler(object sender, UnhandledExceptionArgs u);

		public event CubeScriptGeneratedHandler CubeScriptGenerated;
		public event DirectoryProcessingStartedHandler DirectoryProcessingStarted;
		public event DirectoryProcessingFinishedHandler DirectoryProcessingFinished;
		public event ImageStartedHandler ImageStarted;
		public event ImageFinishedHandler ImageFinished;
		public event WaitingForProcessingThreadHandler WaitingForProcessingThread;
		public event ObtainedProcessingThreadHandler ObtainedProcessingThread;
		public event ScriptExecutionAbortedHandler ScriptExecutionAborted;
		public event ScriptExecutionCompleteHandler ScriptExecutionComplete;
		public event ScriptExecutionDebugMessageHandler ScriptExecutionDebugMessage;
		public event ScriptExecutionInformationalMessageHandler ScriptExecutionInformationalMessage;
		public event ScriptExecutionErrorHandler ScriptExecutionError;
		public event UnhandledExceptionHandler UnhandledException;

		#endregion

		/// <summary>
		/// The name of the directory's script in its output directory.
		/// </summary>
		public const string ScriptFileName = "TMSB-Script.dv";

		protected const int _SleepLength = 50;

		protected TMSBEngineController _Controller;
		protected int _EngineNumber;
		protected string _BaseDirectory;
		protected string _OutputDirectory;
		protected string _ScriptPath;
		protected TMSBEngineState _CurrentState;
		protected TimeTracker _Tracker;
		protected NumericValueTracker _MemoryUseTracker;
		protected NumericValueTracker _ProcessorTimeTracker;
		protected ArrayList _ActiveEngineCores;
		protected Queue _FinishedEngineCores;
		protected bool _HadErrors;

		public TMSBEngine(TMSBEngineController controller, int engineNumber, string baseDirectory)
		{
			_Controller = controller;
			_EngineNumber = engineNumber;
			_BaseDirectory = baseDirectory;
			_OutputDirectory = Path.Combine(baseDirectory, controller.OutputConfig.OutputDirectoryName);
			_ScriptPath = Path.Combine(_OutputDirectory, ScriptFileName);
			_CurrentState = TMSBEngineState.Initializing;
			_Tracker = new TimeTracker();
			_MemoryUseTracker = new NumericValueTracker();
			_ProcessorTimeTracker = new NumericValueTracker();
			_ActiveEngineCores = new ArrayList();
			_FinishedEngineCores = new Queue();
		}

		#region properties

		public TMSBEngineControllerConfiguration Configuration
		{
			get { return _Controller.EngineControllerConfiguration; }
		}

		public int EngineNumber
		{
			get { return _EngineNumber; }
		}

		public string BaseDirectory
		{
			get { return _BaseDirectory; }
		}

		public string ScriptPath
		{
			get { return _ScriptPath; }
		}

		public TMSBEngineState CurrentState
		{
			get { return _CurrentState; }
		}

		/// <summary>
		/// Tracks the time per image of this directory.
		/// </summary>
		public TimeTracker Tracker
		{
			get { return _Tracker; }
		}

		public NumericValueTracker MemoryUseTracker
		{
			get { return _MemoryUseTracker; }
		}

		public NumericValueTracker ProcessorTimeTracker
		{
			get { return _ProcessorTimeTracker; }
		}

		public int ActiveEngineCoreCount
		{
			get
			{
				lock (_ActiveEngineCores)
				{
					return _ActiveEngineCores.Count;
				}
			}
		}

		/// <summary>
		/// True when a quantum reported errors.
		/// </summary>
		public bool HadErrors
		{
			get { return _HadErrors; }
		}

		#endregion

		#region script generation

		public string GetDaVinciScriptHeader()
		{
			return "# DaVinci script generated by TMSB" + Environment.NewLine
				+ "# Input directory: " + _BaseDirectory + Environment.NewLine;
		}

		/// <summary>
		/// Builds the image cube of the directory and its whole script. Each image that the
		/// script creates is numbered and marked, so that TMSBDVScriptReader can split the script
		/// into one quantum per image or channel set.
		/// </summary>
		public string GenerateScript(out int imageCount)
		{
			ImageCube cube = new ImageCube(this, _BaseDirectory, _OutputDirectory, _Controller.TransformationProfiles,
				_Controller.InputConfig, _Controller.ColourConfig, _Controller.ProcessingConfig, _Controller.OutputConfig);
			cube.GenerateChannels();
			cube.GeneratePermutations();

			StringBuilder script = new StringBuilder(GetDaVinciScriptHeader());
			imageCount = 0;
			script.AppendLine("# Section 'Greyscale Channels'");
			foreach (GreyscaleChannelSet set in cube.GreyscaleChannelSets)
			{
				string code = set.GetSetCreationScriptCode(false);
				ArrayList names = new ArrayList();
				foreach (GreyscaleChannel channel in set.Channels)
				{
					if (channel.FileCountWillBeWritten > 0)
					{
						names.Add(channel.ImageName);
					}
				}
				string setName = set.ChannelSetName != "" ? set.ChannelSetName : string.Join(", ", (string[])names.ToArray(typeof(string)));
				AppendImageCode(script, code, names.Count, setName, ref imageCount);
			}
			AppendImageSection(script, "Three-Channel Images", cube.ThreeChannelImages, ref imageCount);
			AppendImageSection(script, "Tinted Images", cube.TintedChannels, ref imageCount);
			AppendImageSection(script, "Gradient Images", cube.ColourGradientImages, ref imageCount);
			AppendImageSection(script, "DCS Images", cube.DCSImages, ref imageCount);
			AppendImageSection(script, "Luma Colour Images", cube.LumaColourImages, ref imageCount);
			script.AppendLine("printf(\"Execution Complete\\n\")");
			return script.ToString();
		}

		protected void AppendImageSection(StringBuilder script, string sectionName, OutputImage[] images, ref int imageCount)
		{
			script.AppendLine("# Section '" + sectionName + "'");
			foreach (OutputImage image in images)
			{
				string code = image.GetCreationScriptCode("tmsb_image", false);
				AppendImageCode(script, code, image.WillBeCreatedByScript ? 1 : 0, image.ImageName, ref imageCount);
			}
		}

		/// <summary>
		/// Wraps the code of one or more images in the begin and end markers of their numbers.
		/// Code that creates no image is added without markers.
		/// </summary>
		protected static void AppendImageCode(StringBuilder script, string code, int createdImages, string name, ref int imageCount)
		{
			string numbers = "";
			if (createdImages == 1)
			{
				numbers = "number " + (imageCount + 1).ToString();
			}
			else if (createdImages > 1)
			{
				numbers = "numbers " + (imageCount + 1).ToString() + " - " + (imageCount + createdImages).ToString();
			}
			if (numbers != "")
			{
				script.AppendLine("# Begin image " + numbers + " '" + name + "'");
			}
			script.Append(code);
			if (numbers != "")
			{
				script.AppendLine("# End image " + numbers + " '" + name + "'");
			}
			imageCount += createdImages;
		}

		#endregion

		#region execution

		/// <summary>
		/// Processes the directory from start to end; meant to run on a thread of its own.
		/// </summary>
		public void Execute()
		{
			DateTime startTime = DateTime.Now;
			_Tracker.Start();
			_CurrentState = TMSBEngineState.Running;
			try
			{
				OnDirectoryProcessingStarted(new DirectoryProcessingArgs(_EngineNumber, -1, _BaseDirectory, TimeSpan.Zero));
				Directory.CreateDirectory(_OutputDirectory);
				ScriptGenerationMode mode = Configuration.GenerateScripts;
				bool runScript = true;
				if (mode == ScriptGenerationMode.Always || (mode == ScriptGenerationMode.IfNotAlreadyPresent && !File.Exists(_ScriptPath)))
				{
					int imageCount;
					string script = GenerateScript(out imageCount);
					if (imageCount == 0 && !Configuration.WriteScriptCodeWhenNoImagesWillBeGenerated)
					{
						GenerateScriptInformationalMessage(-1, "All images of the directory '" + _BaseDirectory + "' already exist. No script was written.");
						runScript = false;
					}
					else
					{
						File.WriteAllText(_ScriptPath, script);
						GenerateScriptInformationalMessage(-1, "Wrote the script '" + _ScriptPath + "' for " + imageCount.ToString() + " images.");
						OnCubeScriptGenerated(new CubeScriptGeneratedEventArgs(_EngineNumber, -1, imageCount));
					}
				}
				else if (!File.Exists(_ScriptPath))
				{
					OnScriptExecutionAborted("The script '" + _ScriptPath + "' does not exist, and the option to generate scripts does not allow writing it.");
					runScript = false;
				}
				if (runScript && Configuration.ExecuteScripts)
				{
					ExecuteScript(mode != ScriptGenerationMode.Never);
				}
			}
			catch (Exception ex)
			{
				_HadErrors = true;
				OnUnhandledException(new UnhandledExceptionArgs(_EngineNumber, -1, ex));
			}
			_Tracker.Stop();
			if (_CurrentState == TMSBEngineState.Stopping)
			{
				_CurrentState = TMSBEngineState.Stopped;
			}
			else
			{
				_CurrentState = TMSBEngineState.Finished;
			}
			OnDirectoryProcessingFinished(new DirectoryProcessingArgs(_EngineNumber, -1, _BaseDirectory, DateTime.Now - startTime));
		}

		/// <summary>
		/// Splits the script and runs its quanta, each once no other waiting or running quantum
		/// writes an image that it reads. After an error, HaltOnErrors lets the running quanta
		/// finish and starts no more.
		/// </summary>
		protected void ExecuteScript(bool scriptWasGeneratedByTMSB)
		{
			int maximumImageNumber = 0;
			TMSBDVScriptReader reader = new TMSBDVScriptReader(this, scriptWasGeneratedByTMSB, _ScriptPath);
			ArrayList pending = new ArrayList();
			int totalImages = 0;
			foreach (ScriptQuantum quantum in reader.GetScriptQuanta(ref maximumImageNumber))
			{
				// Quanta that write nothing, such as the header before the first image, are not run.
				if (quantum.TotalImages > 0 || quantum.OutputImages.Length > 0)
				{
					pending.Add(quantum);
					totalImages += quantum.TotalImages;
				}
			}
			_Tracker.TotalElementCount = totalImages;
			_Tracker.TimeEstimationScalingFactor = TimeTracker.GetTimeEstimationScalingFactor(
				Math.Max(1, Configuration.GlobalThreadCount / Configuration.EngineThreadCount));
			GenerateScriptDebugMessage(-1, "The script '" + _ScriptPath + "' holds " + pending.Count.ToString() + " quanta to run.");

			int quantumNumber = 0;
			bool halted = false;
			bool waitingAnnounced = false;
			while (pending.Count > 0 || ActiveEngineCoreCount > 0 || _FinishedEngineCores.Count > 0)
			{
				ProcessFinishedEngineCores(pending, ref halted);
				if (_CurrentState == TMSBEngineState.Stopping || halted)
				{
					pending.Clear();
				}
				int readyIndex = _CurrentState == TMSBEngineState.Running ? GetReadyQuantumIndex(pending) : -1;
				if (readyIndex >= 0)
				{
					int globalThreadNumber = _Controller.ObtainProcessingThread();
					if (globalThreadNumber < 0)
					{
						if (!waitingAnnounced)
						{
							OnWaitingForProcessingThread(new EngineManagementEventArgs(_EngineNumber, -1, "Waiting for a processing thread."));
							waitingAnnounced = true;
						}
						Thread.Sleep(_SleepLength);
						continue;
					}
					waitingAnnounced = false;
					OnObtainedProcessingThread(new EngineManagementEventArgs(_EngineNumber, globalThreadNumber, "Obtained processing thread " + globalThreadNumber.ToString() + "."));
					ScriptQuantum quantum = (ScriptQuantum)pending[readyIndex];
					pending.RemoveAt(readyIndex);
					quantumNumber++;
					string quantumPath = Path.Combine(_OutputDirectory, "TMSB-Quantum-" + quantumNumber.ToString() + ".dv");
					TMSBEngineCore core = new TMSBEngineCore(this, quantum, globalThreadNumber, quantumPath);
					lock (_ActiveEngineCores)
					{
						_ActiveEngineCores.Add(core);
					}
					OnImageStarted(new ImageEventArgs(_EngineNumber, globalThreadNumber, quantum));
					Thread coreThread = new Thread(new ThreadStart(core.Execute));
					coreThread.IsBackground = true;
					coreThread.Start();
				}
				else
				{
					if (pending.Count > 0 && ActiveEngineCoreCount == 0 && _FinishedEngineCores.Count == 0 && _CurrentState == TMSBEngineState.Running)
					{
						throw new InvalidOperationException("The quanta of the script '" + _ScriptPath + "' wait for each other's images, so none of them can run.");
					}
					Thread.Sleep(_SleepLength);
				}
			}
			if (_CurrentState == TMSBEngineState.Stopping)
			{
				OnScriptExecutionAborted("Processing was stopped.");
			}
			else if (halted)
			{
				OnScriptExecutionAborted("Execution was halted because the script reported errors.");
			}
			else
			{
				_Tracker.Stop();
				OnScriptExecutionComplete(new ScriptExecutionEventArgs(_EngineNumber, -1, _BaseDirectory, _ScriptPath));
			}
		}

		/// <summary>
		/// The index of the first pending quantum that reads no image which another pending or
		/// running quantum writes, or -1.
		/// </summary>
		protected int GetReadyQuantumIndex(ArrayList pending)
		{
			ArrayList unfinishedOutputs = new ArrayList();
			lock (_ActiveEngineCores)
			{
				foreach (TMSBEngineCore core in _ActiveEngineCores)
				{
					unfinishedOutputs.AddRange(core.Quantum.OutputImages);
				}
			}
			for (int i = 0; i < pending.Count; i++)
			{
				bool ready = true;
				foreach (string requiredImage in ((ScriptQuantum)pending[i]).RequiredImages)
				{
					if (unfinishedOutputs.Contains(requiredImage))
					{
						ready = false;
					}
					for (int j = 0; j < i && ready; j++)
					{
						if (Array.IndexOf(((ScriptQuantum)pending[j]).OutputImages, requiredImage) >= 0)
						{
							ready = false;
						}
					}
				}
				if (ready)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Called by a core when its run ends; the engine reports it on its own thread.
		/// </summary>
		public void EngineCoreFinished(TMSBEngineCore core)
		{
			lock (_FinishedEngineCores)
			{
				_FinishedEngineCores.Enqueue(core);
			}
		}

		protected void ProcessFinishedEngineCores(ArrayList pending, ref bool halted)
		{
			while (true)
			{
				TMSBEngineCore core;
				lock (_FinishedEngineCores)
				{
					if (_FinishedEngineCores.Count == 0)
					{
						return;
					}
					core = (TMSBEngineCore)_FinishedEngineCores.Dequeue();
				}
				lock (_ActiveEngineCores)
				{
					_ActiveEngineCores.Remove(core);
				}
				_Controller.ReleaseProcessingThread(core.GlobalThreadNumber);
				if (core.Stopped)
				{
					// A quantum stopped by a pause runs again after the resume.
					if (_CurrentState != TMSBEngineState.Stopping)
					{
						pending.Insert(0, core.Quantum);
					}
				}
				else if (core.ErrorMessages.Length > 0)
				{
					_HadErrors = true;
					OnScriptExecutionError(new ScriptExecutionErrorArgs(_EngineNumber, core.GlobalThreadNumber, _BaseDirectory, core.ScriptPath, core.ErrorMessages));
					halted = halted || Configuration.HaltOnErrors;
				}
				else
				{
					_Tracker.CurrentElementNumber += core.Quantum.TotalImages;
					_Tracker.AddElapsedTime(TimeSpan.FromTicks(core.ElapsedTime.Ticks / Math.Max(1, core.Quantum.TotalImages)));
					OnImageFinished(new ImageFinishedEventArgs(_EngineNumber, core.GlobalThreadNumber, core.Quantum, _BaseDirectory,
						core.ElapsedTime, _Tracker.TotalElementCount, core.OutputImages, core.MemoryUseTracker, core.ProcessorTimeTracker));
				}
			}
		}

		/// <summary>
		/// Stops the running quanta, to run again after Resume.
		/// </summary>
		public void Pause()
		{
			if (_CurrentState == TMSBEngineState.Running)
			{
				_CurrentState = TMSBEngineState.Pausing;
				StopEngineCores();
				_CurrentState = TMSBEngineState.Paused;
			}
		}

		public void Resume()
		{
			if (_CurrentState == TMSBEngineState.Paused)
			{
				_CurrentState = TMSBEngineState.Resuming;
				_CurrentState = TMSBEngineState.Running;
			}
		}

		/// <summary>
		/// Stops the running quanta and runs no more.
		/// </summary>
		public void ForceStop()
		{
			if (_CurrentState != TMSBEngineState.Finished && _CurrentState != TMSBEngineState.Stopped)
			{
				_CurrentState = TMSBEngineState.Stopping;
				StopEngineCores();
			}
		}

		protected void StopEngineCores()
		{
			lock (_ActiveEngineCores)
			{
				foreach (TMSBEngineCore core in _ActiveEngineCores)
				{
					core.Stop();
				}
			}
		}

		/// <summary>
		/// Samples the memory and processor use of the running quanta into the engine's trackers.
		/// </summary>
		public void UpdateEngineCoreStatus()
		{
			double memory, processorPercent;
			UpdateEngineCoreStatus(out memory, out processorPercent);
		}

		public void UpdateEngineCoreStatus(out double memory, out double processorPercent)
		{
			memory = 0;
			processorPercent = 0;
			GarvoVo.Utility.ExecutionPlatform platform = TMSBEngineControllerConfiguration.BLUExecutionPlatformFromBLDVExecutionPlatform(Configuration.ExecutionPlatform);
			lock (_ActiveEngineCores)
			{
				foreach (TMSBEngineCore core in _ActiveEngineCores)
				{
					double coreMemory, coreProcessorPercent;
					core.SamplePerformance(platform, out coreMemory, out coreProcessorPercent);
					memory += coreMemory;
					processorPercent += coreProcessorPercent;
				}
				if (_ActiveEngineCores.Count > 0)
				{
					_MemoryUseTracker.AddValue(memory);
					_ProcessorTimeTracker.AddValue(processorPercent);
				}
			}
		}

		#endregion

		#region event raising

		public void GenerateScriptDebugMessage(int globalThreadNumber, string message)
		{
			ScriptExecutionDebugMessageHandler handler = ScriptExecutionDebugMessage;
			if (handler != null)
			{
				handler(this, new ScriptExecutionEventArgs(_EngineNumber, globalThreadNumber, _BaseDirectory, message));
			}
		}

		public void GenerateScriptInformationalMessage(int globalThreadNumber, string message)
		{
			ScriptExecutionInformationalMessageHandler handler = ScriptExecutionInformationalMessage;
			if (handler != null)
			{
				handler(this, new ScriptExecutionEventArgs(_EngineNumber, globalThreadNumber, _BaseDirectory, message));
			}
		}

		protected void OnCubeScriptGenerated(CubeScriptGeneratedEventArgs c)
		{
			CubeScriptGeneratedHandler handler = CubeScriptGenerated;
			if (handler != null) handler(this, c);
		}

		protected void OnDirectoryProcessingStarted(DirectoryProcessingArgs d)
		{
			DirectoryProcessingStartedHandler handler = DirectoryProcessingStarted;
			if (handler != null) handler(this, d);
		}

		protected void OnDirectoryProcessingFinished(DirectoryProcessingArgs d)
		{
			DirectoryProcessingFinishedHandler handler = DirectoryProcessingFinished;
			if (handler != null) handler(this, d);
		}

		protected void OnImageStarted(ImageEventArgs a)
		{
			ImageStartedHandler handler = ImageStarted;
			if (handler != null) handler(this, a);
		}

		protected void OnImageFinished(ImageFinishedEventArgs a)
		{
			ImageFinishedHandler handler = ImageFinished;
			if (handler != null) handler(this, a);
		}

		protected void OnWaitingForProcessingThread(EngineManagementEventArgs e)
		{
			WaitingForProcessingThreadHandler handler = WaitingForProcessingThread;
			if (handler != null) handler(this, e);
		}

		protected void OnObtainedProcessingThread(EngineManagementEventArgs e)
		{
			ObtainedProcessingThreadHandler handler = ObtainedProcessingThread;
			if (handler != null) handler(this, e);
		}

		protected void OnScriptExecutionAborted(string reason)
		{
			_Tracker.Stop();
			ScriptExecutionAbortedHandler handler = ScriptExecutionAborted;
			if (handler != null) handler(this, new ScriptExecutionEventArgs(_EngineNumber, -1, _BaseDirectory, reason));
		}

		protected void OnScriptExecutionComplete(ScriptExecutionEventArgs s)
		{
			ScriptExecutionCompleteHandler handler = ScriptExecutionComplete;
			if (handler != null) handler(this, s);
		}

		protected void OnScriptExecutionError(ScriptExecutionErrorArgs e)
		{
			ScriptExecutionErrorHandler handler = ScriptExecutionError;
			if (handler != null) handler(this, e);
		}

		protected void OnUnhandledException(UnhandledExceptionArgs u)
		{
			UnhandledExceptionHandler handler = UnhandledException;
			if (handler != null) handler(this, u);
		}

		#endregion
	}
}
