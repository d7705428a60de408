/*
 * Holds the settings that drive the DaVinci engine controller: the configuration file paths, the
 * input directories, the switches for generating and running scripts, the external command and its
 * priority, the thread counts, the time limit and the logging options. The constructor fills in
 * defaults, and most properties simply read and write their protected fields. The two thread-count
 * properties work together so that the global count never falls below the engine count, and
 * ExecutionPlatform is worked out from ExecutionPlatformMode on every read. CheckRequiredValues
 * should pass before the settings are used, and GetConfigurationInformationString renders them as
 * a tab-indented report. The static helpers turn enum values into text and back: parsing ignores
 * case and surrounding whitespace, and unknown text throws ArgumentException.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;

using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	public class TMSBEngineControllerConfiguration
	{
		protected string _InputConfigFilePath;
		protected string _ColourConfigFilePath;
		protected string _ProcessingConfigFilePath;
		protected string _OutputConfigFilePath;
        protected string _TransformationProfileConfigFilePath;
		/// <summary>
		/// Starts as an empty array, not null, because both the report loop and the Length test in
		/// CheckRequiredValues dereference it, so a null assignment would make them throw
		/// NullReferenceException.
		/// </summary>
		protected string[] _InputDirectories;
		/// <summary>
		/// Defaults to 3, and CheckRequiredValues rejects any value below 1.
		/// </summary>
		protected int _MinimumSourceBandsInInputDirectory;
		protected bool _ScanInputDirectoriesRecursively;
		/// <summary>
		/// Holds one of three modes (Never, Always, IfNotAlreadyPresent). Its text form is produced
		/// and parsed by the ScriptGenerationMode helpers below.
		/// </summary>
		protected ScriptGenerationMode _GenerateScripts;
		protected bool _ExecuteScripts;
        protected bool _HaltOnErrors;
		protected bool _DeleteTemporaryFiles;
		protected bool _WriteScriptCodeWhenNoImagesWillBeGenerated;
		protected OutputLevel _OutputLevel;
		protected string _DaVinciCommand;
		protected string _DaVinciCommandArgs;
        /// <summary>
        /// Chooses how ExecutionPlatform is resolved. Automatic reads the directory separator of
        /// the running system, and the two Force modes return a fixed platform whatever the system
        /// is.
        /// </summary>
        protected ExecutionPlatformMode _ExecutionPlatformMode;
		protected ProcessPriorityClass _DaVinciProcessPriority;
        /// <summary>
        /// Together with _GlobalThreadCount this keeps the invariant global &gt;= engine. It is
        /// enforced only through the two properties, so direct writes to these protected fields in
        /// a subclass can bypass it.
        /// </summary>
        protected int _EngineThreadCount;
        protected int _GlobalThreadCount;

		/// <summary>
		/// The constructor default of 172800000 is 48 hours when read as milliseconds (172800000 /
		/// 1000 / 3600 = 48). Because the field is an int, the largest value it can hold is about
		/// 24.8 days in the same unit.
		/// </summary>
		protected int _ScriptExecutionTimeLimit;
		protected bool _WriteOutputToConsole;
		protected bool _WriteOutputToLogFile;
		protected string _LogFilePath;
		protected LogMode _LogFileMode;
		protected MemoryRepresentation _MemoryUnits;
		protected bool _CollectPerformanceData;
	    protected bool _DisplayImageThumbnails;

		// Public properties
        #region Public Properties

        #region Properties (input/output)
		public string InputConfigFilePath
		{
			get { return _InputConfigFilePath; }
			set { _InputConfigFilePath = value; }
		}

		public string ColourConfigFilePath
		{
			get { return _ColourConfigFilePath; }
			set { _ColourConfigFilePath = value; }
		}

		public string ProcessingConfigFilePath
		{
			get { return _ProcessingConfigFilePath; }
			set { _ProcessingConfigFilePath = value; }
		}

		public string OutputConfigFilePath
		{
			get { return _OutputConfigFilePath; }
			set { _OutputConfigFilePath = value; }
		}

        public string TransformationProfileConfigFilePath
        {
            get { return _TransformationProfileConfigFilePath; }
            set { _TransformationProfileConfigFilePath = value; }
        }
	
		/// <summary>
		/// Stores and returns the caller's array reference without copying it, so later changes to
		/// that array's elements show up here.
		/// </summary>
		public string[] InputDirectories
		{
			get { return _InputDirectories; }
			set { _InputDirectories = value; }
		}

		public int MinimumSourceBandsInInputDirectory
		{
			get { return _MinimumSourceBandsInInputDirectory; }
			set { _MinimumSourceBandsInInputDirectory = value; }
		}

		public bool ScanInputDirectoriesRecursively
		{
			get { return _ScanInputDirectoriesRecursively; }
			set { _ScanInputDirectoriesRecursively = value; }
		}
        #endregion

        #region Properties (execution)
		public ScriptGenerationMode GenerateScripts
		{
			get { return _GenerateScripts; }
			set { _GenerateScripts = value; }
		}

		public bool ExecuteScripts
		{
			get { return _ExecuteScripts; }
			set { _ExecuteScripts = value; }
		}

        public bool HaltOnErrors
        {
        	get { return _HaltOnErrors; }
        	set { _HaltOnErrors = value; }
        }

		public bool DeleteTemporaryFiles
		{
			get { return _DeleteTemporaryFiles; }
			set { _DeleteTemporaryFiles = value; }
		}

		public bool WriteScriptCodeWhenNoImagesWillBeGenerated
		{
			get { return _WriteScriptCodeWhenNoImagesWillBeGenerated; }
			set { _WriteScriptCodeWhenNoImagesWillBeGenerated = value; }
		}

		public OutputLevel OutputLevel
		{
			get { return _OutputLevel; }
			set { _OutputLevel = value; }
		}
		#endregion

		#region Properties (controller system)
		public string DaVinciCommand
		{
			get { return _DaVinciCommand; }
			set { _DaVinciCommand = value; }
		}

		public string DaVinciCommandArgs
		{
			get { return _DaVinciCommandArgs; }
			set { _DaVinciCommandArgs = value; }
		}

		/// <summary>
		/// Computed on each read rather than stored. In Automatic mode this can throw if the
		/// directory separator is neither backslash nor slash.
		/// </summary>
		public ExecutionPlatform ExecutionPlatform
		{
			get { return GetCurrentExecutionPlatform(); }
		}

        public ExecutionPlatformMode ExecutionPlatformMode
	    {
	        get { return _ExecutionPlatformMode;}
	        set { _ExecutionPlatformMode = value;}
	    }

		public ProcessPriorityClass DaVinciProcessPriority
		{
			get { return _DaVinciProcessPriority; }
			set { _DaVinciProcessPriority = value; }
		}

        public int EngineThreadCount
        {
            get { return _EngineThreadCount; }
            // Raising the engine count pulls the global count up with it, but lowering it leaves
            // the global count unchanged. For example, with global 4, setting engine 8 makes
            // global 8, while setting engine 2 leaves global at 4.
            set
            {
                _EngineThreadCount = value;
                if (_GlobalThreadCount < _EngineThreadCount)
                {
                    _GlobalThreadCount = _EngineThreadCount;
                }
            }
        }

        public int GlobalThreadCount
        {
            get { return _GlobalThreadCount; }
            set 
            {
                // Values below the current engine count are clamped up to it. With engine 8 and
                // global 8, setting global to 2 first leaves it at 8, and a later engine = 2 does
                // not lower it. To reduce both, set EngineThreadCount first.
                if(value >= _EngineThreadCount)
                {
                    _GlobalThreadCount = value;
                }
                else
                {
                    _GlobalThreadCount = _EngineThreadCount;
                }
            }
        }

		public int ScriptExecutionTimeLimit
		{
			get { return _ScriptExecutionTimeLimit; }
			set { _ScriptExecutionTimeLimit = value; }
		}
		#endregion

		#region Properties (output/reporting)
		public bool WriteOutputToConsole
		{
			get { return _WriteOutputToConsole; }
			set { _WriteOutputToConsole = value; }
		}

		public bool WriteOutputToLogFile
		{
			get { return _WriteOutputToLogFile; }
			set { _WriteOutputToLogFile = value; }
		}

		public string LogFilePath
		{
			get { return _LogFilePath; }
			set { _LogFilePath = value; }
		}

		public LogMode LogFileMode
		{
			get { return _LogFileMode; }
			set { _LogFileMode = value; }
		}

		public MemoryRepresentation MemoryUnits
		{
			get { return _MemoryUnits; }
			set { _MemoryUnits = value; }
		}

		public bool CollectPerformanceData
		{
			get { return _CollectPerformanceData; }
			set { _CollectPerformanceData = value; }
		}

	    public bool DisplayImageThumbnails
	    {
	        get { return _DisplayImageThumbnails; }
	        set { _DisplayImageThumbnails = value; }
	    }
        #endregion

        #endregion
		
		/// <summary>
		/// Fills every setting with a default. The order matters for the thread counts: both fields
		/// start at 0, so EngineThreadCount = 1 also raises the global count to 1 before
		/// GlobalThreadCount is set.
		/// </summary>
		public TMSBEngineControllerConfiguration()
		{
		    ExecutionPlatformMode = ExecutionPlatformMode.Automatic;
		    // The input, processing and output paths start empty, so CheckRequiredValues fails
		    // until a caller sets all three. The colour and transformation profile paths, by
		    // contrast, get the fixed file names below and are not checked there.
		    _InputConfigFilePath = "";
			ColourConfigFilePath = GetColourConfigFilePath();
			_ProcessingConfigFilePath = "";
			_OutputConfigFilePath = "";
            TransformationProfileConfigFilePath = GetTransformationProfileConfigFilePath();
		    LogFileMode = LogMode.Overwrite;

			_InputDirectories = new string[0];
			_MinimumSourceBandsInInputDirectory = 3;
			_ScanInputDirectoriesRecursively = false;
			GenerateScripts = ScriptGenerationMode.Always;
			// With script execution off by default, the empty DaVinciCommand set below still
			// passes CheckRequiredValues, which inspects the command only when ExecuteScripts is
			// true.
			_ExecuteScripts = false;
            HaltOnErrors = true;
			DeleteTemporaryFiles = true;
			WriteScriptCodeWhenNoImagesWillBeGenerated = false;
			this.OutputLevel = OutputLevel.Standard;
			DaVinciCommand = "";
			DaVinciCommandArgs = "";
			DaVinciProcessPriority = ProcessPriorityClass.Normal;
			EngineThreadCount = 1;
            GlobalThreadCount = EngineThreadCount;
			_ScriptExecutionTimeLimit = 172800000; // A really large number (2 days) that aren't generally perceived as valid "time out" limits
			_WriteOutputToConsole = true;
			_WriteOutputToLogFile = false;
			LogFilePath = "";
			MemoryUnits = MemoryRepresentation.PowerOfTwo;
			CollectPerformanceData = true;
		    DisplayImageThumbnails = true;
		}

        /// <summary>
        /// Returns a fixed bare file name with no directory part. The constructor uses it as the
        /// default for ColourConfigFilePath.
        /// </summary>
        public static string GetColourConfigFilePath()
        {
            return "Global-Colours.xml";
        }

        /// <summary>
        /// Returns a fixed bare file name, used by the constructor as the default
        /// TransformationProfileConfigFilePath.
        /// </summary>
        public static string GetTransformationProfileConfigFilePath()
        {
            return "Global-TransformationProfiles.xml";
        }

        /// <summary>
        /// Automatically detects the current execution platform.
        /// </summary>
        public static ExecutionPlatform AutoDetectCurrentExecutionPlatform()
		{
			// Path.DirectorySeparatorChar is '\\' on Windows and '/' on Unix-like systems, so the
			// separator alone identifies the platform. Any other character falls through to the
			// exception.
			if(Path.DirectorySeparatorChar == '\\')
			{
				return ExecutionPlatform.Windows;
			}
			else if(Path.DirectorySeparatorChar == '/')
			{
				return ExecutionPlatform.UnixLike;
			}
			throw new Exception("TMSB was unable to automatically determine the executing OS. Please use one of the manual/force OS options to select a supported OS.");
		}

        /// <summary>
        /// Gets the current execution platform that will be supported.
        /// </summary>
        public ExecutionPlatform GetCurrentExecutionPlatform()
        {
        	// The Force modes skip detection entirely, so a forced platform is returned even when
        	// it does not match the running system. Only Automatic calls the static detector,
        	// which can throw.
        	switch(ExecutionPlatformMode)
        	{
        		case ExecutionPlatformMode.ForceWindows:
        			return ExecutionPlatform.Windows;
				case ExecutionPlatformMode.ForceUnixLike:
        			return ExecutionPlatform.UnixLike;
				case ExecutionPlatformMode.Automatic:
        			return TMSBEngineControllerConfiguration.AutoDetectCurrentExecutionPlatform();
				default:
					throw new NotImplementedException("The selected execution platform mode (" + ExecutionPlatformMode.ToString() + ") is not currently supported.");
        	}
        }

        /// <summary>
        /// Appends a single textual representation of a configuration setting to a string.
        /// </summary>
        /// <param name="builder">A StringBuilder object containing the new textual representation appended to the end of the object's existing value.</param>
        /// <param name="settingName">The setting's name to be displayed in the output.</param>
        /// <param name="settingValue">The textual representation of the setting's value.</param>
        public static void AppendConfigurationInformationLine(ref StringBuilder builder, string settingName, string settingValue)
		{
			// Each call adds one line of the form tab, name, ": ", value, newline. For example,
			// ("EngineThreadCount", "1") appends "\tEngineThreadCount: 1" followed by
			// Environment.NewLine.
			builder.Append("\t");
			builder.Append(settingName);
			builder.Append(": ");
			builder.Append(settingValue);
			builder.Append(Environment.NewLine);
		}

        /// <summary>
        /// Gets a textual representation of all of the configuration setting's current values/state.
        /// </summary>
        /// <returns>A textual representation of the configuration settings.</returns>
        public string GetConfigurationInformationString()
		{
			// Writes a header line and then one tab-indented line per setting in a fixed order.
			// The input directories are the exception: they appear under their own unindented
			// heading, each indented by two tabs, so an empty array yields just the heading.
			StringBuilder info = new StringBuilder();

			info.AppendLine("- Engine Controller Configuration -");
			AppendConfigurationInformationLine(ref info,
				"InputConfigFilePath",
				InputConfigFilePath);
			AppendConfigurationInformationLine(ref info,
				"ColourConfigFilePath",
				ColourConfigFilePath);
			AppendConfigurationInformationLine(ref info,
				"ProcessingConfigFilePath",
				ProcessingConfigFilePath);
			AppendConfigurationInformationLine(ref info,
				"OutputConfigFilePath",
				OutputConfigFilePath);
            AppendConfigurationInformationLine(ref info,
                "TransformationProfileConfigFilePath",
                TransformationProfileConfigFilePath);
			info.AppendLine("Input Directories:");
			foreach(string str in InputDirectories)
			{
				info.Append("\t\t");
				info.Append(str);
				info.Append(Environment.NewLine);
			}
			AppendConfigurationInformationLine(ref info,
				"MinimumSourceBandsInInputDirectory",
				FormatConverter.IntToString(MinimumSourceBandsInInputDirectory));
			AppendConfigurationInformationLine(ref info,
				"ScanInputDirectoriesRecursively",
				ScanInputDirectoriesRecursively.ToString());
			AppendConfigurationInformationLine(ref info,
				"GenerateScripts",
				GenerateScripts.ToString());
			AppendConfigurationInformationLine(ref info,
				"ExecuteScripts",
				ExecuteScripts.ToString());
            AppendConfigurationInformationLine(ref info,
                "HaltOnErrors",
                HaltOnErrors.ToString());
			AppendConfigurationInformationLine(ref info,
				"DeleteTemporaryFiles",
				DeleteTemporaryFiles.ToString());
			AppendConfigurationInformationLine(ref info,
				"WriteScriptCodeWhenNoImagesWillBeGenerated",
				WriteScriptCodeWhenNoImagesWillBeGenerated.ToString());
			AppendConfigurationInformationLine(ref info,
				"OutputLevel",
				OutputLevel.ToString());
			AppendConfigurationInformationLine(ref info,
				"DaVinciCommand",
				DaVinciCommand);
			AppendConfigurationInformationLine(ref info,
				"DaVinciCommandArgs",
				DaVinciCommandArgs);
			// Reading ExecutionPlatform here re-runs platform resolution, so in Automatic mode
			// building the report can throw the same exception as
			// AutoDetectCurrentExecutionPlatform.
			AppendConfigurationInformationLine(ref info,
				"ExecutionPlatform",
				ExecutionPlatform.ToString());
			AppendConfigurationInformationLine(ref info,
				"DaVinciProcessPriority",
				DaVinciProcessPriority.ToString());
			AppendConfigurationInformationLine(ref info,
				"EngineThreadCount",
				FormatConverter.IntToString(EngineThreadCount));
            AppendConfigurationInformationLine(ref info,
                "GlobalThreadCount",
                FormatConverter.IntToString(GlobalThreadCount));
			AppendConfigurationInformationLine(ref info,
				"ScriptExecutionTimeLimit",
				FormatConverter.IntToString(ScriptExecutionTimeLimit));
			AppendConfigurationInformationLine(ref info,
				"WriteOutputToConsole",
				WriteOutputToConsole.ToString());
			AppendConfigurationInformationLine(ref info,
				"WriteOutputToLogFile",
				WriteOutputToLogFile.ToString());
			AppendConfigurationInformationLine(ref info,
				"LogFilePath",
				LogFilePath);
			AppendConfigurationInformationLine(ref info,
				"LogFileMode",
				LogFileMode.ToString());
			AppendConfigurationInformationLine(ref info,
				"MemoryUnits",
				MemoryUnits.ToString());
			AppendConfigurationInformationLine(ref info,
				"CollectPerformanceData",
				CollectPerformanceData.ToString());

			return info.ToString();
		}

        /// <summary>
        /// Checks the Controller configuration for completeness and sanity, throwing exceptions if issues are found.
        /// </summary>
        public void CheckRequiredValues()
		{
			// The checks run in a fixed order and the first one that fails throws, so each call
			// reports at most one problem. The three path checks compare against the empty string
			// only.
			if(InputConfigFilePath == "")
			{
				throw new ArgumentException("A valid path to an input configuration file was not specified.");
			}
			if(ProcessingConfigFilePath == "")
			{
				throw new ArgumentException("A valid path to a processing configuration file was not specified.");
			}
			if(OutputConfigFilePath == "")
			{
				throw new ArgumentException("A valid path to an output configuration file was not specified.");
			}
			// The rule is at least one entry. The entries themselves are not checked for existence
			// here.
			if(InputDirectories.Length < 1)
			{
				throw new ArgumentException("No input directories were specified.");
			}
			if(MinimumSourceBandsInInputDirectory < 1)
			{
				throw new ArgumentOutOfRangeException("The value specified for the minimum number of input files (" + _MinimumSourceBandsInInputDirectory.ToString() + ") is invalid. It must be at least 1, and values less than 3 are unlikely to produce useful output.");
			}
			// The command is required and must exist only when scripts are to be executed; when
			// ExecuteScripts is false, the command and its arguments are not checked at all.
			if(ExecuteScripts)
			{
				if(DaVinciCommand == "")
				{
					throw new ArgumentException("The option to execute generated DaVinci scripts was specified, but no DaVinci command (for example, 'C:\\Program Files\\Davinci\\Davinci.bat' on Windows, or '/usr/local/bin/davinci -f' on Unix/Linux) was specified.");
				}
				// The whole DaVinciCommand string is passed to File.Exists as a single path, so it
				// must name the file alone. File.Exists also returns false for a directory path,
				// which therefore fails this check.
				if(!File.Exists(DaVinciCommand))
				{
					throw new ArgumentException("The path to the DaVinci command processor does not appear to represent a file that exists on this system. Please verify that '" + DaVinciCommand + "' is the correct location of the executable, and that it is the correct executable for the operating system this system is running.");
				}
			}
		}

		#region Utilities for converting settings to/from strings
		/// <summary>
		/// Trims and lowercases the input before matching, so " Above Normal " becomes "above
		/// normal" and maps to AboveNormal. "low" is an extra alias for Idle, and the two-word
		/// forms are accepted beside the compact ones. A null argument throws
		/// NullReferenceException from Trim.
		/// </summary>
		public static ProcessPriorityClass ProcessPriorityClassFromString(string priorityName)
		{
			switch(priorityName.Trim().ToLower())
			{
				case "idle": return ProcessPriorityClass.Idle;
				case "low": return ProcessPriorityClass.Idle;
				case "belownormal": return ProcessPriorityClass.BelowNormal;
				case "below normal": return ProcessPriorityClass.BelowNormal;
				case "normal": return ProcessPriorityClass.Normal;
				case "abovenormal": return ProcessPriorityClass.AboveNormal;
				case "above normal": return ProcessPriorityClass.AboveNormal;
				case "high": return ProcessPriorityClass.High;
				case "realtime": return ProcessPriorityClass.RealTime;
				default:
					throw new ArgumentException("Unable to convert the string '" + priorityName + "' into a recognized ProcessPriorityClass.");
			}
		}

		/// <summary>
		/// Produces the compact names, which all parse back to the same value through
		/// ProcessPriorityClassFromString. The alias "low" is never produced.
		/// </summary>
		public static string ProcessPriorityClassToString(ProcessPriorityClass priority)
		{
			switch(priority)
			{
				case ProcessPriorityClass.Idle: return "Idle";
				case ProcessPriorityClass.BelowNormal: return "BelowNormal";
				case ProcessPriorityClass.Normal: return "Normal";
				case ProcessPriorityClass.AboveNormal: return "AboveNormal";
				case ProcessPriorityClass.High: return "High";
				case ProcessPriorityClass.RealTime: return "RealTime";
				default:
					throw new ArgumentException("Unable to convert the string '" + priority + "' into a recognized ProcessPriorityClass.");
			}
		}

		/// <summary>
		/// Case- and whitespace-insensitive: "  VERBOSE " maps to OutputLevel.Verbose. Anything
		/// other than the five listed names throws ArgumentException.
		/// </summary>
		public static OutputLevel OutputLevelFromString(string outputLevel)
		{
			switch(outputLevel.Trim().ToLower())
			{
				case "none": return OutputLevel.None;
				case "minimal": return OutputLevel.Minimal;
				case "standard": return OutputLevel.Standard;
				case "verbose": return OutputLevel.Verbose;
				case "debug": return OutputLevel.Debug;
				default:
					throw new ArgumentException("Unable to convert the string '" + outputLevel + "' into a recognized OutputLevel.");
			}
		}

		/// <summary>
		/// Each returned name lowercases to a case in OutputLevelFromString, so the two form a
		/// round trip.
		/// </summary>
		public static string OutputLevelToString(OutputLevel outputLevel)
		{
			switch(outputLevel)
			{
				case OutputLevel.None: return "None";
				case OutputLevel.Minimal: return "Minimal";
				case OutputLevel.Standard: return "Standard";
				case OutputLevel.Verbose: return "Verbose";
				case OutputLevel.Debug: return "Debug";
				default:
					throw new ArgumentException("Unable to convert the OutputLevel '" + outputLevel.ToString() + "' into a string.");
			}
		}

		/// <summary>
		/// Maps 0 through 4 in order from None to Debug. For example, 3 gives Verbose, while 5 or
		/// -1 throws ArgumentOutOfRangeException.
		/// </summary>
		public static OutputLevel OutputLevelFromInt(int outputLevel)
		{
			switch(outputLevel)
			{
				case 0: return OutputLevel.None;
				case 1: return OutputLevel.Minimal;
				case 2: return OutputLevel.Standard;
				case 3: return OutputLevel.Verbose;
				case 4: return OutputLevel.Debug;
				default:
					throw new ArgumentOutOfRangeException("The integer " + outputLevel.ToString() + " could not be converted to a recognized OutputLevel.");
			}
		}

		/// <summary>
		/// Accepts both the compact "IfNotAlreadyPresent" and the spaced "If Not Already Present"
		/// once lowercased, so either output form of ScriptGenerationModeToString parses back.
		/// </summary>
		public static ScriptGenerationMode ScriptGenerationModeFromString(string generationMode)
		{
			switch(generationMode.Trim().ToLower())
			{
				case "never": return ScriptGenerationMode.Never;
				case "always": return ScriptGenerationMode.Always;
				case "ifnotalreadypresent": return ScriptGenerationMode.IfNotAlreadyPresent;
				case "if not already present": return ScriptGenerationMode.IfNotAlreadyPresent;
				default:
					throw new ArgumentException("Unable to convert the string '" + generationMode + "' into a recognized ScriptGenerationMode.");
			}
		}

		/// <summary>
		/// Delegates with returnUIFriendlyString false, giving the compact form.
		/// </summary>
		public static string ScriptGenerationModeToString(ScriptGenerationMode generationMode)
		{
			return ScriptGenerationModeToString(generationMode, false);
		}

		/// <summary>
		/// Only IfNotAlreadyPresent has a separate UI-friendly spelling. Never and Always read the
		/// same either way.
		/// </summary>
		public static string ScriptGenerationModeToString(ScriptGenerationMode generationMode, bool returnUIFriendlyString)
		{
			switch(generationMode)
			{
				case ScriptGenerationMode.Never: return "Never";
				case ScriptGenerationMode.Always: return "Always";
				case ScriptGenerationMode.IfNotAlreadyPresent:
					if(returnUIFriendlyString)
					{
						return "If Not Already Present";
					}
					else
					{
						return "IfNotAlreadyPresent";
					}
				default:
					throw new ArgumentException("Unable to convert the ScriptGenerationMode '" + generationMode.ToString() + "' into a string.");
			}
		}

		/// <summary>
		/// Only "overwrite" and "append" are recognised, after trimming and lowercasing. Any other
		/// text throws.
		/// </summary>
		public static LogMode LogModeFromString(string logMode)
		{
			switch(logMode.Trim().ToLower())
			{
				case "overwrite": return LogMode.Overwrite;
				case "append": return LogMode.Append;
				default:
					throw new ArgumentException("Unable to convert the string '" + logMode + "' into a recognized LogMode.");
			}
		}

		/// <summary>
		/// The returned names parse back through LogModeFromString.
		/// </summary>
		public static string LogModeToString(LogMode logMode)
		{
			switch(logMode)
			{
				case LogMode.Overwrite: return "Overwrite";
				case LogMode.Append: return "Append";
				default:
					throw new ArgumentException("Unable to convert the LogMode '" + logMode.ToString() + "' into a string.");
			}
		}

		/// <summary>
		/// Both the compact and the spaced spellings are accepted, matching the two output forms of
		/// MemoryRepresentationToString.
		/// </summary>
		public static MemoryRepresentation MemoryRepresentationFromString(string memRep)
		{
			switch(memRep.Trim().ToLower())
			{
				case "poweroftwo": return MemoryRepresentation.PowerOfTwo;
				case "power of two": return MemoryRepresentation.PowerOfTwo;
				case "poweroften": return MemoryRepresentation.PowerOfTen;
				case "power of ten": return MemoryRepresentation.PowerOfTen;
				default:
					throw new ArgumentException("Unable to convert the string '" + memRep + "' into a recognized MemoryRepresentation.");
			}
		}

		/// <summary>
		/// Delegates with returnUIFriendlyString false, giving the compact form.
		/// </summary>
		public static string MemoryRepresentationToString(MemoryRepresentation memRep)
		{
			return MemoryRepresentationToString(memRep, false);
		}

		/// <summary>
		/// Both values have a compact and a spaced form, and every form returned here is accepted
		/// by MemoryRepresentationFromString.
		/// </summary>
		public static string MemoryRepresentationToString(MemoryRepresentation memRep, bool returnUIFriendlyString)
		{
			switch(memRep)
			{
				case MemoryRepresentation.PowerOfTwo:
					if(returnUIFriendlyString)
					{
						return "Power Of Two";
					}
					else
					{
						return "PowerOfTwo";
					}
				case MemoryRepresentation.PowerOfTen:
					if(returnUIFriendlyString)
					{
						return "Power Of Ten";
					}
					else
					{
						return "PowerOfTen";
					}
				default:
					throw new ArgumentException("Unable to convert the MemoryRepresentation '" + memRep.ToString() + "' into a string.");
			}
		}

	    /// <summary>
	    /// Unlike the other parsers, this one has no spaced variants, so "force windows" throws
	    /// while "ForceWindows" or " forcewindows " succeed.
	    /// </summary>
	    public static ExecutionPlatformMode ExecutionPlatformModeFromString(string executionPlatformMode)
	    {
	        switch (executionPlatformMode.Trim().ToLower())
	        {
	            case "automatic":
	                return ExecutionPlatformMode.Automatic;
	            case "forcewindows":
	                return ExecutionPlatformMode.ForceWindows;
	            case "forceunixlike":
	                return ExecutionPlatformMode.ForceUnixLike;
	            default:
	                throw new ArgumentException("Unable to convert the string '" + executionPlatformMode + "' into a recognized ExecutionPlatformMode.");
	        }
	    }

	    /// <summary>
	    /// Each returned name lowercases to a case in ExecutionPlatformModeFromString, so the two
	    /// form a round trip.
	    /// </summary>
	    public static string ExecutionPlatformModeToString(ExecutionPlatformMode executionPlatformMode)
	    {
	        switch (executionPlatformMode)
	        {
	            case ExecutionPlatformMode.Automatic:
	                return "Automatic";
	            case ExecutionPlatformMode.ForceWindows:
	                return "ForceWindows";
			    case ExecutionPlatformMode.ForceUnixLike:
	                return "ForceUnixLike";
	            default:
	                throw new ArgumentException("Unable to convert the ExecutionPlatformMode '" + executionPlatformMode.ToString() + "' into a string.");
	        }
	    }

        /// <summary>
        /// This maps the GarvoVo.Utility platform enum to the ExecutionPlatform enum used in this
        /// namespace. The two share member names, so the types are spelled out in full.
        /// </summary>
        public static ExecutionPlatform BLDVExecutionPlatformFromBLUExecutionPlatform(GarvoVo.Utility.ExecutionPlatform platform)
        {
            // Only Windows and UnixLike are mapped. Any other value of the utility enum throws a
            // plain Exception rather than ArgumentException.
            switch (platform)
            {
            	case GarvoVo.Utility.ExecutionPlatform.Windows:
            		return ExecutionPlatform.Windows;
            	case GarvoVo.Utility.ExecutionPlatform.UnixLike:
            		return ExecutionPlatform.UnixLike;
            	default:
            		throw new Exception("Unsupported platform: " + platform.ToString());
            }
        }

        /// <summary>
        /// The inverse of the mapping above. For Windows and UnixLike, converting one way and then
        /// back returns the original value.
        /// </summary>
        public static GarvoVo.Utility.ExecutionPlatform BLUExecutionPlatformFromBLDVExecutionPlatform(ExecutionPlatform platform)
        {
            switch (platform)
            {
            	case ExecutionPlatform.Windows:
            		return GarvoVo.Utility.ExecutionPlatform.Windows;
            	case ExecutionPlatform.UnixLike:
            		return GarvoVo.Utility.ExecutionPlatform.UnixLike;
            	default:
            		throw new Exception("Unsupported platform: " + platform.ToString());
            }
        }

		#endregion
	}
}
