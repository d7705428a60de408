/*
 * Command-line entry point that turns the argument list into an engine configuration, builds the
 * engine and a console monitor from it, and then runs processing. Parsing takes two passes. The
 * first pass consumes options that take a value, and the second reads flags and treats every other
 * leftover word as an input directory. Any bad or missing value ends the process through
 * ExitWithError with exit code 1. An empty argument list or a help flag prints the help text and
 * exits with code 0.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;
using GarvoVo.DaVinci;
namespace TMSB
{
    class Program
    {
        /// <summary>
        /// Parses the configuration first, because the parser can end the process before any engine
        /// or monitor exists. The monitor is given the engine and the chosen output level before
        /// ExecuteProcessing is called.
        /// </summary>
        static void Main(string[] args)
        {
            TMSBEngineControllerConfiguration config = GetEngineControllerConfigFromArguments(args);
            TMSBEngineController engine = new TMSBEngineController(config);
            GarvoVo.DaVinci.TMSBCommandLineEngineMonitor monitor = new TMSBCommandLineEngineMonitor(engine, config.OutputLevel);
            engine.ExecuteProcessing();
        }

        /// <summary>
        /// Returns only after CheckRequiredValues has passed; every failure path calls
        /// Environment.Exit instead of returning or throwing.
        /// </summary>
        protected static TMSBEngineControllerConfiguration GetEngineControllerConfigFromArguments(string[] args)
        {
            TMSBEngineControllerConfiguration config = new TMSBEngineControllerConfiguration();
            if (args.Length == 0)
            {
                DisplayHelpMessage();
                Environment.Exit(0);
            }
            // Collects every argument the first pass does not recognise, so the second pass sees
            // flags and directories with option values already removed.
            ArrayList strippedArgs = new ArrayList();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    // Each value option reads args[i + 1] and then skips past it with i++. When
                    // the option is the last argument, the index read throws and the catch exits
                    // with a message naming the setting.
                    case "-i":
                        try
                        {
                            config.InputConfigFilePath = args[i + 1];
                            i++;
                        }
                        catch (Exception e)
                        {
                            ExitDueToException("reading the input configuration file path", e);
                        }
                        break;
                    case "-p":
                        try
                        {
                            config.ProcessingConfigFilePath = args[i + 1];
                            i++;
                        }
                        catch (Exception e)
                        {
                            ExitDueToException("reading the processing configuration file path", e);
                        }
                        break;
                    case "-o":
                        try
                        {
                            config.OutputConfigFilePath = args[i + 1];
                            i++;
                        }
                        catch (Exception e)
                        {
                            ExitDueToException("reading the output configuration file path", e);
                        }
                        break;
                    case "-m":
                        try
                        {
                            // No range check is made here, so any integer the converter accepts is
                            // stored.
                            config.MinimumSourceBandsInInputDirectory = GarvoVo.Utility.FormatConverter.StringToInt(args[i + 1]);
                            i++;
                        }
                        catch (Exception e)
                        {
                            ExitDueToException("reading the minimum number of files required in an input directory", e);
                        }
                        break;
                    case "-d":
                        try
                        {
                            string tempPath = args[i + 1];
                            // Relative paths are resolved against the current working directory at
                            // parse time, so "bin/tool" run from /home/x becomes /home/x/bin/tool.
                            // The -i, -p and -o paths are stored exactly as given.
                            if (!Path.IsPathRooted(tempPath))
                            {
                                tempPath = Path.GetFullPath(tempPath);
                            }
                            config.DaVinciCommand = tempPath;
                            i++;
                        }
                        catch (Exception e)
                        {
                            ExitDueToException("reading the script processor path", e);
                        }
                        break;
                    case "-da":
                        try
                        {
                            config.DaVinciCommandArgs = args[i + 1];
                            i++;
                        }
                        catch (Exception e)
                        {
                            ExitDueToException("reading the script processor arguments", e);
                        }
                        break;
                    case "-pri":
                        try
                        {
                            config.DaVinciProcessPriority = GarvoVo.DaVinci.TMSBEngineControllerConfiguration.ProcessPriorityClassFromString(args[i + 1]);
                            i++;
                        }
                        catch (Exception e)
                        {
                            ExitDueToException("reading the script processor priority setting", e);
                        }
                        break;
                    case "-td":
                        try
                        {
                            int dirThreads = GarvoVo.Utility.FormatConverter.StringToInt(args[i + 1]);
                            // Rejects values below 1 here; this count is later compared with the
                            // total thread count.
                            if (dirThreads < 1) { ExitWithError("The number of simultaneous directories to process cannot be less than 1.", 1); }
                            config.EngineThreadCount = dirThreads;
                            i++;
                        }
                        catch (Exception e)
                        {
                            ExitDueToException("reading the simultaneous directory processing setting", e);
                        }
                        break;
                    case "-tt":
                        try
                        {
                            int totalThreads = GarvoVo.Utility.FormatConverter.StringToInt(args[i + 1]);
                            if (totalThreads < 1) { ExitWithError("The number of simultaneous processing threads cannot be less than 1.", 1); }
                            config.GlobalThreadCount = totalThreads;
                            i++;
                        }
                        catch (Exception e)
                        {
                            ExitDueToException("reading the simultaneous processing thread count", e);
                        }
                        break;
                    case "-ol":
                        try
                        {
                            int ol = GarvoVo.Utility.FormatConverter.StringToInt(args[i + 1]);
                            // The accepted range is 0 to 4 inclusive; out-of-range values exit
                            // with code 1 before OutputLevelFromInt is called.
                            if (ol < 0) { ExitWithError("The output level cannot be less than 0.", 1); }
                            if (ol > 4) { ExitWithError("The output level cannot be greater than 4.", 1); }
                            config.OutputLevel = TMSBEngineControllerConfiguration.OutputLevelFromInt(ol);
                            i++;
                        }
                        catch (Exception e)
                        {
                            ExitDueToException("reading the output level setting", e);
                        }
                        break;
                    case "-tl":
                        try
                        {
                            // The time limit is stored without any range check.
                            int timeOut = GarvoVo.Utility.FormatConverter.StringToInt(args[i + 1]);
                            config.ScriptExecutionTimeLimit = timeOut;
                            i++;
                        }
                        catch (Exception e)
                        {
                            ExitDueToException("reading the subscript execution time limit", e);
                        }
                        break;
                    case "-log":
                        try
                        {
                            // The flag is set before the path is read; if the path is missing, the
                            // process exits anyway.
                            config.WriteOutputToLogFile = true;
                            string tempPath = args[i + 1];
                            if (!Path.IsPathRooted(tempPath))
                            {
                                tempPath = Path.GetFullPath(tempPath);
                            }
                            config.LogFilePath = tempPath;
                            i++;
                        }
                        catch (Exception e)
                        {
                            ExitDueToException("reading the output log file path", e);
                        }
                        break;
                    default:
                        // Unknown words are deferred here, including single-word flags such as -r,
                        // which the second pass handles.
                        strippedArgs.Add(args[i]);
                        break;
                }
            }
            // Help flags are checked only in this pass, so a help flag used as an option value is
            // not seen as a request for help: "-i -h" sets the input configuration path to "-h".
            ArrayList inputDirs = new ArrayList();
            foreach (string arg in strippedArgs)
            {
                if (arg == "-?" || arg == "-h" || arg == "--help")
                {
                    DisplayHelpMessage();
                    Environment.Exit(0);
                }
                switch (arg)
                {
                    case "-r":
                        config.ScanInputDirectoriesRecursively = true;
                        break;
                    case "-x":
                        config.ExecuteScripts = true;
                        break;
                    case "-ise":
                        config.HaltOnErrors = false;
                        break;
                    case "-gn":
                        // Both generation modes also turn on script execution, so -gn or -gi alone
                        // is enough to run scripts.
                        config.GenerateScripts = GarvoVo.DaVinci.ScriptGenerationMode.Never;
                        config.ExecuteScripts = true;
                        break;
                    case "-gi":
                        config.GenerateScripts = GarvoVo.DaVinci.ScriptGenerationMode.IfNotAlreadyPresent;
                        config.ExecuteScripts = true;
                        break;
                    case "-kt":
                        config.DeleteTemporaryFiles = false;
                        break;
                    case "-aw":
                        config.WriteScriptCodeWhenNoImagesWillBeGenerated = true;
                        break;
                    case "-al":
                        config.LogFileMode = GarvoVo.DaVinci.LogMode.Append;
                        break;
                    case "-nco":
                        config.WriteOutputToConsole = false;
                        break;
                    case "-dec":
                        config.MemoryUnits = GarvoVo.DaVinci.MemoryRepresentation.PowerOfTen;
                        break;
                    case "-npd":
                        config.CollectPerformanceData = false;
                        break;
                    case "-fow":
                        config.ExecutionPlatformMode = GarvoVo.DaVinci.ExecutionPlatformMode.ForceWindows;
                        break;
                    case "-fou":
                        config.ExecutionPlatformMode = GarvoVo.DaVinci.ExecutionPlatformMode.ForceUnixLike;
                        break;
                    // Anything unrecognised becomes an input directory, including a mistyped
                    // option such as "-z".
                    default:
                        inputDirs.Add(arg);
                        break;
                }
            }
            // The ArrayList is copied into a typed string array; with no leftover words this is an
            // empty array, and CheckRequiredValues decides whether that is acceptable.
            config.InputDirectories = (string[])inputDirs.ToArray(typeof(string));
            try
            {
                config.CheckRequiredValues();
            }
            catch (Exception e)
            {
                ExitDueToException("processing the specified command-line arguments", e);
            }
            // Runs after validation so that the directory count is never capped by a smaller
            // total. For example, "-td 4 -tt 2" ends with GlobalThreadCount raised to 4 after the
            // warning is printed.
            if (config.GlobalThreadCount < config.EngineThreadCount)
            {
                Console.WriteLine("Warning: the maximum number of simultaneous directories to process was specified as " + config.EngineThreadCount + ", but the total number of simultaneous processing threads was either not specified, or was specified as less than the number of simultaneous directories. The number of simultaneous processing threads has been increased to match the number of simultaneous directories.");
                config.GlobalThreadCount = config.EngineThreadCount;
            }
            return config;
        }

        /// <summary>
        /// Wraps the exception message in a sentence naming what was being parsed and always exits
        /// with code 1.
        /// </summary>
        protected static void ExitDueToException(string exceptionLocation, Exception ex)
        {
            ExitWithError("An error occurred while " + exceptionLocation + ". The error message was '" + ex.Message + "'.", 1);
        }

        /// <summary>
        /// Prints the message to standard output and ends the process with the given code, so no
        /// statement after a call to this method runs.
        /// </summary>
        protected static void ExitWithError(string message, int exitCode)
        {
            Console.WriteLine(message);
            Environment.ExitCode = exitCode;
            Environment.Exit(exitCode);
        }

        /// <summary>
        /// Prints the heading and version, then the text of the embedded resource
        /// "HelpMessage.txt". A failure to read that resource is reported but is not fatal, and the
        /// callers still exit with code 0.
        /// </summary>
        protected static void DisplayHelpMessage()
        {
            Console.WriteLine("The Mirror's Surface Breaks (Command-Line Interface)");
            Console.WriteLine("Version " + GetVersion());
            Console.WriteLine("Copyright 2010 Jordan Sample");
            Console.WriteLine(Environment.NewLine);
            try
            {
                // The resource is looked up in this executable's own assembly through the shared
                // configuration-file helper.
                Stream helpMessageStream = TMSBConfigurationFile.GetEmbeddedFileStream(Assembly.GetExecutingAssembly(), "HelpMessage.txt");
                StreamReader helpReader = new StreamReader(helpMessageStream);
                Console.Write(helpReader.ReadToEnd());
                helpReader.Close();
                helpMessageStream.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("An error occurred while trying to access the embedded help message. The error message was '" + e.Message + "'.");
            }
            Console.WriteLine();
        }

        protected static string GetVersion()
        {
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            AssemblyName currentName = currentAssembly.GetName();
            string versionString = currentName.Version.ToString();
            string[] versionStringParts = versionString.Split('.');
            return versionStringParts[0] + "." + versionStringParts[1] + "." + versionStringParts[2];
        }
    }
}
