using System;
using System.Threading;
using System.IO;
using System.Text;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Monitors the execution of one or more TMSBEngine objects on
	/// behalf of a TMSBEngineController object and logs any information
	/// obtained during this process to the standard output stream and/or
	/// a log file.
	/// </summary>
	public class TMSBCommandLineEngineMonitor : TMSBEngineMonitor, IDisposable
	{
		#region fields

		/// <summary>
		/// The amount of time to sleep if the executable encounters error while
		/// outputting to the log file or standard output stream, before trying
		/// again.
		/// </summary>
		/// <value>
		/// The amount of time to sleep if the executable encounters error while
		/// outputting to the log file or standard output stream, before trying
		/// again.
		/// </value>
		protected const int _SleepLengthOutputErrorRetry = 5000;

		/// <summary>
		/// The amount of time to sleep if the executable encounters error 
		/// while waiting for a write lock on the output stream, before trying
		/// again..
		/// </summary>
		/// <value>
		/// The amount of time to sleep if the executable encounters error 
		/// while waiting for a write lock on the output stream, before trying
		/// again.
		/// </value>
		protected const int _SleepLengthWaitingForWriteLock = 10;

		/// <summary>
		/// The maximum number of times the Executable should try to output
		/// a message to the log file or standard output stream.
		/// </summary>
		/// <value>
		/// The maximum number of times the Executable should try to output
		/// a message to the log file or standard output stream.
		/// </value>
		protected const int _MaxOutputErrorRetries = 4;

		/// <summary>
		/// The maximum number of failed output attempts the Executable should
		/// allow before disabling output to the log file or standard output 
		/// stream for the remainder of this execution.
		/// </summary>
		/// <value>
		/// The maximum number of failed output attempts the Executable should
		/// allow before disabling output to the log file or standard output 
		/// stream for the remainder of this execution.
		/// </value>
		protected const int _MaxOutputErrorCount = 16;

		/// <summary>
		/// Indicates whether or not this class should output status and debug
		/// information to the Console.
		/// </summary>
		/// <value>
		/// Indicates whether or not this class should output status and debug
		/// information to the Console.
		/// </value>
		protected bool _LogToConsole;

		/// <summary>
		/// Indicates whether or not this class should output status and debug
		/// information to a log file.
		/// </summary>
		/// <value>
		/// Indicates whether or not this class should output status and debug
		/// information to a log file.
		/// </value>
		protected bool _LogToFile;

		/// <summary>
		/// Indicates whether or not this class should overwrite any existing
		/// logfile when logging begins.
		/// </summary>
		/// <value>
		/// Indicates whether or not this class should overwrite any existing
		/// logfile when logging begins.
		/// </value>
		protected bool _OverwriteExistingFile;

		/// <summary>
		/// The local file system path to the log file to which output should be
		/// logged, if _LogToFile is true.
		/// </summary>
		/// <value>
		/// The local file system path to the log file to which output should be
		/// logged, if _LogToFile is true.
		/// </value>
		protected string _LogFilePath;
      
		/// <summary>
		/// Indicates whether or not this class should output status and debug
		/// information to a file stream.
		/// </summary>
		/// <value>
		/// Indicates whether or not this class should output status and debug
		/// information to a file stream.
		/// </value>
		protected bool _LogToStream;

		/// <summary>
		/// A stream to which output should be logged, if _LogToStream is true.
		/// </summary>
		/// <value>
		/// A stream to which output should be logged, if _LogToStream is true.
		/// </value>
		protected Stream _LogStream;

		/// <summary>
		/// The number of time an IO error has occurred while attempting to 
		/// output errors messages to the logfile in the current execution 
		/// iteration.
		/// </summary>
		/// <value>
		/// The number of time an IO error has occurred while attempting to 
		/// output errors messages to the logfile in the current execution 
		/// iteration.
		/// </value>
		protected int _FileIOErrorCount;

		/// <summary>
		/// The number of time an IO error has occurred while attempting to 
		/// output errors messages to the stream in the current execution 
		/// iteration.
		/// </summary>
		/// <value>
		/// The number of time an IO error has occurred while attempting to 
		/// output errors messages to the file stream in the current execution 
		/// iteration.
		/// </value>
		protected int _StreamIOErrorCount;
		
		#endregion

		#region constructors

		public TMSBCommandLineEngineMonitor(TMSBEngineController controller, OutputLevel outputLevel) : base(controller, outputLevel)
		{
			// Setup runs under the global output lock so that no message can be written through
			// this monitor while its flags are half set.
			lock(GlobalLock.LockObject)
			{
				_LogToConsole = true;
				_LogToFile = false;
				_OverwriteExistingFile = false;
				_LogFilePath = "";
				_LogToStream = false;
				_FileIOErrorCount = 0;
				_StreamIOErrorCount = 0;

				// The configuration can veto console output, whatever else has been configured.
				if(controller.EngineControllerConfiguration.WriteOutputToConsole == false)
				{
					// We aren't allowed to write to the console, no matter what
					// else we may have been configured to do.
					_LogToConsole = false;
				}

				// File logging is turned on only when it is requested and the path is not empty.
				// Any mode other than Append truncates the existing file immediately through
				// EnableFileLogging.
				if(controller.EngineControllerConfiguration.WriteOutputToLogFile == true
					&& controller.EngineControllerConfiguration.LogFilePath != "")
				{
					bool overwrite = true;

					if(controller.EngineControllerConfiguration.LogFileMode == LogMode.Append)
					{
						// keep any existing file
						overwrite = false;
					}

					EnableFileLogging(controller.EngineControllerConfiguration.LogFilePath,
						overwrite);
				}

				// There is one element per base directory. The time-remaining estimate uses
				// TotalElementCount minus the number of directories already started.
				this._MetaTracker.TotalElementCount = controller.BaseDirectories.Length;

				// Attach local handlers to the request level events
				if(outputLevel > OutputLevel.Verbose)
				{
					// the most verbose + debug
					controller.EngineControllerDebugMessage += new TMSBEngineController.EngineControllerDebugMessageHandler(OnEngineControllerDebugMessageGenerated);
					controller.ScriptExecutionDebugMessageHandler += new TMSBEngine.ScriptExecutionDebugMessageHandler(OnScriptDebugMessageGenerated);
					controller.WaitingForEngineThread += new TMSBEngineController.WaitingForEngineThreadHandler(OnGeneralThreadManagementEvent);
					controller.ObtainedEngineThread += new TMSBEngineController.ObtainedEngineThreadHandler(OnGeneralThreadManagementEvent);
					controller.WaitingForProcessingThreadHandler += new TMSBEngine.WaitingForProcessingThreadHandler(OnGeneralThreadManagementEvent);
					controller.ObtainedProcessingThreadHandler += new TMSBEngine.ObtainedProcessingThreadHandler(OnGeneralThreadManagementEvent);
				}

				if(outputLevel > OutputLevel.Standard)
				{
					// Verbose, but not debugging
					controller.EngineControllerInformationalMessage += new TMSBEngineController.EngineControllerInformationalMessageHandler(OnGeneralThreadManagementEvent);
					// register to hear about informational script messages
					controller.ScriptExecutionInformationalMessageHandler += new TMSBEngine.ScriptExecutionInformationalMessageHandler(OnScriptInformationalMessageGenerated);
				}
			
				if(outputLevel > OutputLevel.Minimal)
				{
					// Natural, but not Verbose
					controller.CubeScriptGeneratedHandler += new TMSBEngine.CubeScriptGeneratedHandler(OnCubeScriptGenerated);
					controller.EngineImageStartedHandler += new TMSBEngine.ImageStartedHandler(OnImageStarted);
					controller.EngineImageFinishedHandler += new TMSBEngine.ImageFinishedHandler(OnImageFinished);
				}

				if(outputLevel > OutputLevel.None)
				{
					// Terse, but not Natural
					controller.DirectoryProcessingStartedHandler += new TMSBEngine.DirectoryProcessingStartedHandler(OnDirectoryProcessingStarted);
					controller.ScriptExecutionCompleteHandler += new TMSBEngine.ScriptExecutionCompleteHandler(OnScriptExecutionComplete);
					controller.DirectoryProcessingFinishedHandler += new TMSBEngine.DirectoryProcessingFinishedHandler(OnDirectoryProcessingFinished);
					controller.EngineControllerExecutionStarted += new TMSBEngineController.EngineControllerExecutionStartedHandler(OnEngineControllerExecutionStarted);
					controller.EngineControllerExecutionComplete += new TMSBEngineController.EngineControllerExecutionCompleteHandler(OnEngineControllerExecutionComplete);
				}

				// Attach local handlers for other important events
			
				// script execution was aborted
				controller.ScriptExecutionAbortedHandler += new TMSBEngine.ScriptExecutionAbortedHandler(OnScriptExecutionAborted);
				// a run-time error occurred, but execution can continue
				controller.ScriptExecutionErrorHandler += new TMSBEngine.ScriptExecutionErrorHandler(OnScriptExecutionError);
				controller.UnhandledExceptionHandler+= new TMSBEngine.UnhandledExceptionHandler(OnUnhandledExceptionThrown);
			}

		}

		#endregion

		#region properties

		/// <summary>
		/// Gets a flag that determines whether or not this class should output
		/// all status and error messages returned during the execution of
		/// the engines under this engine controller's control.
		/// </summary>
		/// <value>
		/// Gets a flag that determines whether or not this class should output
		/// all status and error messages returned during the execution of
		/// the engines under this engine controller's control.
		/// </value>
		public bool LogToConsole
		{
			get
			{
				return _LogToConsole;
			}
			set
			{
				_LogToConsole = value;
			}
		}

		/// <summary>
		/// Gets a flag that determines whether or not this class should output
		/// all status and error messages returned during the execution of
		/// the engines under this engine controller's control to a log file.
		/// </summary>
		/// <value>
		/// Gets a flag that determines whether or not this class should output
		/// all status and error messages returned during the execution of
		/// the engines under this engine controller's control to a log file.
		/// </value>
		public bool LogToFile
		{
			get
			{
				return(_LogToFile);
			}
		}

		/// <summary>
		/// Gets whether or not this class should overwrite any existing
		/// logfile when logging.
		/// </summary>
		/// <value>
		/// Gets whether or not this class should overwrite any existing
		/// logfile when logging.
		/// </value>
		public bool OverwriteExistingFile
		{
			get
			{
				return(_OverwriteExistingFile);
			}
		}

		/// <summary>
		/// Gets the local file system path to the log file to which output
		/// should be logged, if _LogToFile is true.
		/// </summary>
		/// <value>
		/// Gets the local file system path to the log file to which output
		/// should be logged, if _LogToFile is true.
		/// </value>
		public string LogFilePath
		{
			get
			{
				return(_LogFilePath);
			}
		}

		/// <summary>
		/// Gets a flag that determines whether or not this class should 
		/// output all status and error messages returned during the 
		/// execution of the engines under this engine controller's control
		/// to a file stream.
		/// </summary>
		/// <value>
		/// Gets a flag that determines whether or not this class should 
		/// output all status and error messages returned during the 
		/// execution of the engines under this engine controller's control
		/// to a file stream.
		/// </value>
		public bool LogToStream
		{
			get
			{
				return(_LogToStream);
			}
		}

		/// <summary>
		/// Gets the file stream to which output should be logged, if 
		/// _LogToStream is true.
		/// </summary>
		/// <value>
		/// Gets the file stream to which output should be logged, if 
		/// _LogToStream is true.
		/// </value>
		public Stream LogStream
		{
			get
			{
				return(_LogStream);
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Handlers are detached with newly built delegates. Removal succeeds because delegate
		/// equality compares the target and the method, not the instance. The level checks must
		/// match the constructor's.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(_Disposed == false)
			{
				// Detach local handlers from the request level events
				if(_OutputLevel > OutputLevel.Verbose)
				{
					// the most verbose + debug
					_Controller.EngineControllerDebugMessage -= new TMSBEngineController.EngineControllerDebugMessageHandler(OnEngineControllerDebugMessageGenerated);
					_Controller.ScriptExecutionDebugMessageHandler -= new TMSBEngine.ScriptExecutionDebugMessageHandler(OnScriptDebugMessageGenerated);
					_Controller.WaitingForEngineThread -= new TMSBEngineController.WaitingForEngineThreadHandler(OnGeneralThreadManagementEvent);
					_Controller.ObtainedEngineThread -= new TMSBEngineController.ObtainedEngineThreadHandler(OnGeneralThreadManagementEvent);
					_Controller.WaitingForProcessingThreadHandler -= new TMSBEngine.WaitingForProcessingThreadHandler(OnGeneralThreadManagementEvent);
					_Controller.ObtainedProcessingThreadHandler -= new TMSBEngine.ObtainedProcessingThreadHandler(OnGeneralThreadManagementEvent);
				}

				if(_OutputLevel > OutputLevel.Standard)
				{
					// Verbose, but not debugging
					_Controller.EngineControllerInformationalMessage -= new TMSBEngineController.EngineControllerInformationalMessageHandler(OnGeneralThreadManagementEvent);
					// stop listening to informational script messages
					_Controller.ScriptExecutionInformationalMessageHandler -= new TMSBEngine.ScriptExecutionInformationalMessageHandler(OnScriptInformationalMessageGenerated);
				}
			
				if(_OutputLevel > OutputLevel.Minimal)
				{
					// Natural, but not Verbose
					_Controller.CubeScriptGeneratedHandler -= new TMSBEngine.CubeScriptGeneratedHandler(OnCubeScriptGenerated);
					_Controller.EngineImageStartedHandler -= new TMSBEngine.ImageStartedHandler(OnImageStarted);
					_Controller.EngineImageFinishedHandler -= new TMSBEngine.ImageFinishedHandler(OnImageFinished);
				}

				if(_OutputLevel > OutputLevel.None)
				{
					// Terse, but not Natural
					_Controller.DirectoryProcessingStartedHandler -= new TMSBEngine.DirectoryProcessingStartedHandler(OnDirectoryProcessingStarted);
					_Controller.ScriptExecutionCompleteHandler -= new TMSBEngine.ScriptExecutionCompleteHandler(OnScriptExecutionComplete);
					_Controller.DirectoryProcessingFinishedHandler -= new TMSBEngine.DirectoryProcessingFinishedHandler(OnDirectoryProcessingFinished);
					_Controller.EngineControllerExecutionStarted -= new TMSBEngineController.EngineControllerExecutionStartedHandler(OnEngineControllerExecutionStarted);
					_Controller.EngineControllerExecutionComplete -= new TMSBEngineController.EngineControllerExecutionCompleteHandler(OnEngineControllerExecutionComplete);
				}

				// Detach local handlers for other important events
			
				// script execution was aborted
				_Controller.ScriptExecutionAbortedHandler -= new TMSBEngine.ScriptExecutionAbortedHandler(OnScriptExecutionAborted);
				// a run-time error occurred, but execution can continue
				_Controller.ScriptExecutionErrorHandler -= new TMSBEngine.ScriptExecutionErrorHandler(OnScriptExecutionError);
				_Controller.UnhandledExceptionHandler -= new TMSBEngine.UnhandledExceptionHandler(OnUnhandledExceptionThrown);
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Turns on logging to the specified file for this object.
		/// </summary>
		/// <param name="logFilePath">
		/// The local file system path to the log file to which output should 
		/// be logged.
		/// </param>
		/// <param name="overwriteExistingFile">
		/// Indicates whether or not this class should overwrite any existing
		/// file with the content of the specified log file.
		/// </param>
		public void EnableFileLogging(string logFilePath, bool overwriteExistingFile)
		{
			// Turning logging on again clears the failure count, giving a previously disabled file
			// a fresh budget.
			_LogToFile = true;
			_LogFilePath = logFilePath;
			_OverwriteExistingFile = overwriteExistingFile;
			_FileIOErrorCount = 0;

			// In append mode nothing is created now. The file is created lazily by WriteOutput the
			// first time it is found to be missing.
			if(overwriteExistingFile)
			{
				CreateLogFile(logFilePath);
			}
		}

		/// <summary>
		/// Creates the specified log file and throws an exception if anything
		/// goes wrong.
		/// </summary>
		/// <param name="logFilePath">
		/// The file system path to the file to create.
		/// </param>
		protected static void CreateLogFile(string logFilePath)
		{
			// Any failure is rethrown through ThrowFileIOException. A bad path in overwrite mode
			// therefore makes the constructor throw.
			try
			{
				// open the log file in create mode (this will overwrite
				// any existing logfiles)
				FileStream fs = new FileStream(logFilePath, FileMode.Create, FileAccess.Write);
				StreamWriter sw = new StreamWriter(fs);

				// write an empty character so that the StreamWriter
				// Appends the File Header. Can't just call Flush because it
				// doesn't seem to commit the header to the stream
				sw.Write("");

				// close all of the streams
				sw.Close();
				fs.Close();
			}
			catch(Exception ex)
			{
				ThrowFileIOException(logFilePath, "create the log file", ex);
			}
		
		}

		/// <summary>
		/// Turns off logging to file.
		/// </summary>
		public void DisableFileLogging()
		{
			_LogToFile = false;
			_LogFilePath = "";
			_OverwriteExistingFile = false;
		}

		/// <summary>
		/// Turns on logging to the specified stream for this object.
		/// </summary>
		/// <param name="logStream">
		/// The stream to which output should be logged.
		/// </param>
		public void EnableStreamLogging(ref Stream logStream)
		{
			_LogToStream = true;
			_LogStream = logStream;
			_StreamIOErrorCount = 0;
		}

		/// <summary>
		/// Turns off logging to stream.
		/// </summary>
		public void DisableStreamLogging()
		{
			_LogToStream = false;
			_LogStream = null;
		}

		/// <summary>
		/// Determines whether to output the specified message to the Console and/or the log file and
		/// outputs the message accordingly.
		/// </summary>
		/// <param name="engineNumber">
		/// The index of the engine that returned the message.
		/// </param>
		/// <param name="globalThreadNumber">
		/// The global thread number number of the thread that returned the message.
		/// </param>
		/// <param name="message">
		/// The message to be logged.
		/// </param>
		protected void WriteOutput(int engineNumber, int globalThreadNumber, string message)
		{
			// The shared static writer reports through out parameters whether a target should be
			// turned off. Those results are applied to this instance only after the write has
			// returned.
			bool fileLoggingDisabled = false;
			bool streamLoggingDisabled = false;

			// The error counts are passed by ref so the running totals stay with this monitor
			// across calls. They are reset only by EnableFileLogging or EnableStreamLogging.
			WriteOutput(_Controller, engineNumber,globalThreadNumber, message, 
				_LogToConsole, _LogToFile, this._LogToStream, _LogFilePath, this._LogStream, 
				out fileLoggingDisabled, out streamLoggingDisabled,
				ref _FileIOErrorCount, ref _StreamIOErrorCount);
			
			if(fileLoggingDisabled)
			{
				DisableFileLogging();
			}

			if(streamLoggingDisabled)
			{
				DisableStreamLogging();
			}
		}

		/// <summary>
		/// Writes the specified message to the console and/or
		/// log file outputs the message accordingly.
		/// </summary>
		/// <param name="ec">
		/// The TMSBEngineController to which a thread issuing output belongs.
		/// </param>
		///<param name="engineNumber">
		/// The index of the engine that returned the message.
		/// </param>
		/// <param name="globalThreadNumber">
		/// The global thread number of the thread that returned the message.
		/// </param>
		/// <param name="message">
		/// The message to be logged.
		/// </param>
		/// <param name="logToConsole">
		/// Flag that determines whether or not the message should be
		/// output to the <see cref="System.Console"/> device.
		/// </param>
		/// <param name="logToFile">
		/// Flag that determines whether or not the message should be
		/// output to the log file..
		/// </param>
		/// <param name="logToStream">
		/// Flag that determines whether or not the message should be
		/// output to the log stream.
		/// </param>
		/// <param name="logFilePath">
		/// The local file system path to the log file to which the message 
		/// should appended.
		/// </param>
		/// <param name="logStream">
		/// The stream to which the message should be written.
		/// </param>
		/// <param name="disableFileLogging">
		/// Output parameter which indicates whether or not loggingto 
		/// logFilePath should be disabled by the calling TMSBEngineMonitor object.
		/// </param>
		/// <param name="disableStreamLogging">
		/// Output parameter which indicates whether or not output to 
		/// logStream should be disabled by the calling TMSBEngineMonitor object.
		/// </param>
		///<param name="fileIOErrorCount">
		/// The number of time an IO error has occurred while attempting to 
		/// output this message to the logfile in the current execution 
		/// iteration.
		/// </param>
		/// <param name="streamIOErrorCount">
		/// The number of time an IO error has occurred while attempting to 
		/// output this message to the stream in the current execution 
		/// iteration.
		/// </param>
		protected static void WriteOutput(TMSBEngineController ec, int engineNumber, int globalThreadNumber, string message, 
			bool logToConsole, bool logToFile, bool logToStream, string logFilePath, Stream logStream, 
			out bool disableFileLogging, out bool disableStreamLogging,
			ref int fileIOErrorCount, ref int streamIOErrorCount)
		{
			// The whole write, including retries, runs under GlobalLock.LockObject, so messages
			// from all engine threads come out one at a time and never interleave. A failing file
			// or stream blocks every other thread's output for the full retry period. With four
			// retries at 5000 ms that is about 20 seconds per message.
			lock(GlobalLock.LockObject)
			{
				disableFileLogging = false;
				disableStreamLogging = false;	
				
				StringBuilder sb = new StringBuilder();
				// add the date and time
				sb.Append(GetCurrentDateTimeString());
				sb.Append("\t");
				
				// An engine number of -1 marks a message with no engine context. With only one
				// engine thread the column is left out, because every line would carry the same
				// number. For example, engine 3 of 4 gives "Engine 03\t".
				if(
					(engineNumber != -1)
					&& (ec.EngineControllerConfiguration.EngineThreadCount > 1)
				)
				{
					// we've been running more than one engine at any given
					// point in time, so lets add the thread number.
					sb.Append(string.Format("Engine {0:00}\t", engineNumber));
				}

				// The thread column follows the same rule as the engine column, keyed on
				// GlobalThreadCount. A thread number of -1 suppresses it.
				if(
					(globalThreadNumber != -1)
					&& (ec.EngineControllerConfiguration.GlobalThreadCount > 1)
				)
				{
					// we've been running more than one thread at any given
					// point in time, so lets add the thread number.
					sb.Append(string.Format("Thread {0:00}\t", globalThreadNumber));
				}
			
				sb.Append(message);

				string outputMessage = sb.ToString();

				if(logToConsole)
				{
					Console.WriteLine(outputMessage);
				}

				// whether or not we die trying, we're only going to retry
				// a limited number of times per message.
				int currentRetryCount = 0;

				if(logToFile && logFilePath != "")
				{
					// allow for retries if we get an exception because someone
					// else may be using the file...
					bool written = false;

					currentRetryCount = 0;

					// A message gets one first try plus _MaxOutputErrorRetries retries, five
					// attempts in all, each failure but the last followed by a 5 second sleep. When
					// the retries run out, fileIOErrorCount is incremented and the message is
					// dropped.
					while(!written)
					{
						try
						{
							// The file is recreated if something deleted it between messages.
							// CreateLogFile throws on failure, and that lands in the catch below
							// as an ordinary retry.
							if(!File.Exists(logFilePath))
							{
								CreateLogFile(logFilePath);
							}

							FileStream fs = new FileStream(logFilePath, FileMode.Append, FileAccess.Write);
							StreamWriter sw = new StreamWriter(fs);
							sw.WriteLine(outputMessage);
							sw.Close();
							fs.Close();

							// The writer and stream are already closed. This second Dispose is
							// wrapped so that an exception from it cannot be counted as a failed
							// write and cause the message to be appended twice.
							try
							{
								sw.Dispose();
								fs.Dispose();
							}
								// some resource exceptions don't matter,
								// since we don't intend to use them.
							catch(Exception)	{}
							written = true;
						}
						catch (Exception)
						{
							currentRetryCount++;

							// The failure count is bumped once per message whose retries run out;
							// file output is disabled once more than 16 messages have been lost.
							if(currentRetryCount > _MaxOutputErrorRetries)
							{
								fileIOErrorCount++;

								// Disabling is only reported back through disableFileLogging. The
								// caller has to clear its own flags, because this method is static
								// and does not touch instance state.
								if(fileIOErrorCount > _MaxOutputErrorCount)
								{
									// disable logging to the file.
									disableFileLogging = true;
									Console.WriteLine("File IO Error: Unable to write to the log file '" 
										+ logFilePath + "'. Retried " 
										+ fileIOErrorCount.ToString() + " messages " 
										+ _MaxOutputErrorRetries.ToString() + " times. Log file output has been disabled.");
								}
								break;
							}

							// let someone else run their code
							// otherwise we may get into a bad situation where
							// our thread has an overly aggressive retry policy.
							Thread.Sleep(_SleepLengthOutputErrorRetry);
						}
					}
				}

				if(logToStream && logStream != null)
				{
					// An unwritable stream is given up on at once, without retries. Seeding
					// written from disableStreamLogging skips the loop entirely in that case.
					if(!logStream.CanWrite)
					{
						disableStreamLogging = true;
						Console.WriteLine("Stream IO Error: Unable to write to the output stream. Stream output has been disabled.");
					}

					// allow for retries if we get an exception because someone
					// else may be using the stream...
					bool written = disableStreamLogging;
					currentRetryCount = 0;

					while(!written)
					{
						try
						{
							// A new StreamWriter is wrapped around the shared stream for every
							// message and is never closed or disposed. Closing it would also close
							// logStream, which the caller owns and which later messages still
							// need. Flush pushes the text out instead.
							StreamWriter sw = new StreamWriter(logStream);
							sw.WriteLine(outputMessage);
							sw.Flush();
							written = true;
						}
						catch (Exception)
						{
							currentRetryCount++;

							// The same rule applies as for the file: the count grows once per
							// message whose retries run out. Writing stops when
							// streamIOErrorCount goes past _MaxOutputErrorCount.
							if(currentRetryCount > _MaxOutputErrorRetries)
							{
								streamIOErrorCount++;

								if(streamIOErrorCount > _MaxOutputErrorCount)
								{
									// disable logging to the stream.
									disableStreamLogging = true;
									Console.WriteLine("Stream IO Error: Unable to write to the output stream ." 
										+ "Retried " 
										+ streamIOErrorCount.ToString() + " messages " 
										+ _MaxOutputErrorRetries.ToString() + " times. Stream output has been disabled.");
								}
								break;
							}

							// let someone else run their code
							// otherwise we may get into a bad situation where
							// our thread has an overly aggressive retry policy.
							Thread.Sleep(_SleepLengthOutputErrorRetry);
						}
					}
				}
			}
		}

		#endregion

		#region Event handling

		/// <summary>
		/// Called whenever a general thread management event occurs.
		/// </summary>
		/// <param name="sender">The object that triggered the event.</param>
		/// <param name="e">The arguments associated with the event.</param>
		public void OnGeneralThreadManagementEvent(object sender, 
			EngineManagementEventArgs e)
		{
			WriteOutput(e.EngineNumber, e.GlobalThreadNumber, e.Message);
		}

		/// <summary>
		/// Called whenever a high-level error occurs while executing.
		/// </summary>    
		/// <param name="sender">The object that triggered the event.</param>
		/// <param name="e">The arguments associated with the event.</param>
		/// <remarks>
		/// High-level errors that have the potential to enter a
		/// Fatal or Aborted State may occur at any point during
		/// startup or while executing a specific script/object 
		/// combination.  The Fatal and Aborted events 
		/// (<see cref="ScriptExecutionAbortedHandler"/>
		/// even though these events also indicate that something
		/// went wrong.  They are raised in cases where
		/// there is no specific context to the error (i.e. Execution has
		/// just begun OR Execution has just ended) and/or there is no
		/// hope for recovery for the current engine's execution
		/// sequence.
		/// By contrast, Errors indicate that something went wrong when
		/// attempting to a specific script/object combination.  It
		/// indicates that the engine was unable to complete execution
		/// of the specific script/object combination, but that execution
		/// may continue for other script/objects.  Only those script/object
		/// combinations were specifically affected by the error.  Note that
		/// it is possible (and even likely) that this event may be raised
		/// multiple times per script/object combination, since each script
		/// may be affected by multiple errors.
		/// </remarks>
		public void OnEngineControllerExecutionError(Object sender, 
			EngineManagementEventArgs e)
		{
			WriteOutput(e.EngineNumber, e.GlobalThreadNumber, e.Message);
		}

		public void OnEngineControllerDebugMessageGenerated(object sender, 
			EngineManagementEventArgs e)
		{
			WriteOutput(e.EngineNumber, e.GlobalThreadNumber,
				"Debug: " + e.Message);
		}        

		public void OnScriptDebugMessageGenerated(object sender, 
			ScriptExecutionEventArgs s)
		{
			WriteOutput(s.EngineNumber, s.GlobalThreadNumber, 
				"Debug: " + s.Message);
		}

		public void OnScriptInformationalMessageGenerated(object sender, 
			ScriptExecutionEventArgs s)
		{
			WriteOutput(s.EngineNumber, s.GlobalThreadNumber, s.Message);
		}

		public void OnUnhandledExceptionThrown(object sender, UnhandledExceptionArgs u)
		{
			WriteOutput(u.EngineNumber, u.GlobalThreadNumber, 
				"Unhandled exception: " + u.Exception.Message);
		}

		/// <summary>
		/// Called whenever an error occurs while executing.
		/// </summary>
		/// <param name="sender">The object that triggered the event.</param>
		/// <param name="e">The arguments associated with the event.</param>
		/// <remarks>
		/// Execution errors are errors that indicate that something went wrong
		/// when attempting to a specific script/object combination.  It
		/// indicates that the engine was unable to complete execution
		/// of the specific script/object combination, but that execution
		/// may continue for other script/objects.    Only those script/object
		/// combinations were specifically affected by the error.  Note that
		/// it is possible (and even likely) that this event may be raised
		/// multiple times per script/object combination, since each script
		/// may be affected by multiple errors.
		///
		/// High-level errors that have the potential to enter a
		/// Fatal or Aborted State may occur at any point during
		/// startup or while executing a specific script/object 
		/// combination.  It is raised in cases where there is no specific 
		/// context to the error (i.e. Execution has just begun OR Execution
		/// has just ended) and/or there is no hope for recovery for the 
		/// current engine's execution sequence (see 
		/// <see cref="ScriptExecutionAbortedHandler"/>.
		/// By contrast, Errors indicate that something went wrong when
		/// attempting to a specific script/object combination.  It
		/// indicates that the engine was unable to complete execution
		/// of the specific script/object combination, but that execution
		/// may continue for other script/objects.  Only those script/object
		/// combinations were specifically affected by the error.  Note that
		/// it is possible (and even likely) that this event may be raised
		/// multiple times per script/object combination, since each script
		/// may be affected by multiple errors.
		/// </remarks>
		public void OnScriptExecutionError(Object sender, 
			ScriptExecutionErrorArgs e)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Error: Script '");
			sb.Append(e.ScriptPath);
			sb.Append("' (execution directory: '");
			sb.Append(e.DirectoryPath);
			sb.Append("') generated ");
			sb.Append(String.Format("{0}", e.ErrorMessages.Length));

			// This chooses "error" or "errors" to match the count. For zero messages it gives "0
			// errors."
			if(e.ErrorMessages.Length == 1)
			{
				sb.Append(" error. ");
			}
			else
			{
				sb.Append(" errors. ");
			}

			if(_Controller.EngineControllerConfiguration.HaltOnErrors)
			{
				sb.Append("Execution of the script was halted due to the errors. Output for this directory will be incomplete.");
			}
			else
			{
				sb.Append("Execution of the script continued, despite the errors. Output for this directory is likely to be incomplete and/or corrupt.");
			}

			WriteOutput(e.EngineNumber, e.GlobalThreadNumber, sb.ToString());

			// The individual error lines appear only at exactly Verbose level, which is compared
			// for equality, not as a minimum.
			if(_Controller.EngineControllerConfiguration.OutputLevel == OutputLevel.Verbose)
			{
				WriteOutput(e.EngineNumber, e.GlobalThreadNumber, "Error messages returned: ");
				foreach(String errorMessage in e.ErrorMessages)
				{
					WriteOutput(e.EngineNumber, e.GlobalThreadNumber, errorMessage);
				}
			}
		}

		/// <summary>
		/// Called whenever DaVinci begins processing of a series of files in a given
		/// directory.
		/// </summary>
		/// <param name="sender">The object that triggered the event.</param>
		/// <param name="d">The arguments associated with the event.</param>
		public void OnDirectoryProcessingStarted(Object sender, 
			DirectoryProcessingArgs d)
		{
			lock(_MetaTracker)
			{
				// The counter is locked because directories start on several engine threads at
				// once. The count is raised on start, so during the finish handler the remaining
				// value already excludes every directory in progress.
				_MetaTracker.CurrentElementNumber++;
			}

			WriteOutput(d.EngineNumber, d.GlobalThreadNumber, "Processing " + 
				GetDirectoryInfoString(d));
		}

		/// <summary>
		/// Called whenever DaVinci has completed processing of a series of files in a given
		/// directory and finishes processing that directory.
		/// </summary>
		/// <param name="sender">The object that triggered the event.</param>
		/// <param name="d">The arguments associated with the event.</param>
		public void OnDirectoryProcessingFinished(Object sender, 
			DirectoryProcessingArgs d)
		{
			WriteOutput(d.EngineNumber, d.GlobalThreadNumber, 
				"Finished processing " + GetDirectoryInfoString(d));

			// Elapsed time is recorded before the estimate is taken, so the statistics include the
			// directory that just finished.
			_MetaTracker.AddElapsedTime(d.ElapsedTime);
			TimeRemainingInformation tri = _MetaTracker.GetTimeRemainingInformation();
			WriteOutput(d.EngineNumber, d.GlobalThreadNumber, "Total elapsed time for this batch: " + tri.TotalElapsedTimeLongString);
			WriteOutput(d.EngineNumber, d.GlobalThreadNumber, "Average time per directory: " + tri.AverageTimePerElementLongString);
			WriteOutput(d.EngineNumber, d.GlobalThreadNumber, "Median time per directory: " + tri.MedianTimePerElementLongString);
			WritePerformanceStatistics(
				d.EngineNumber, d.GlobalThreadNumber, 
				"While Processing This Directory", 
				this._Controller.Engines[d.EngineNumber].Engine.MemoryUseTracker,
				this._Controller.Engines[d.EngineNumber].Engine.ProcessorTimeTracker);
			
			if(DisplayEstimatedTimeRemaining(tri, (_MetaTracker.TotalElementCount - _MetaTracker.CurrentElementNumber)))
			{
				WriteOutput(d.EngineNumber, d.GlobalThreadNumber,
					"Estimated time remaining for all directories: " + tri.EstimatedTimeRemainingLongString);
			}
		}  

		/// <summary>
		/// Called when a Cube script has been generated.
		/// </summary>
		/// <param name="sender">
		/// The object that triggered the event.
		/// </param>
		/// <param name="c">
		/// The arguments associated with the event.
		/// </param>
		public void OnCubeScriptGenerated(object sender, CubeScriptGeneratedEventArgs c)
		{	
			WriteOutput(c.EngineNumber, c.GlobalThreadNumber, "Script execution beginning on "
				+ this._Controller.Engines[c.EngineNumber].Engine.Tracker.StartTime.ToLongDateString() + " at "
				+ this._Controller.Engines[c.EngineNumber].Engine.Tracker.StartTime.ToLongTimeString());
		}

		/// <summary>
		/// Called whenever a TMSBEngine object has finished executing a script.
		/// </summary>
		/// <param name="sender">
		/// The object that triggered the event.
		/// </param>
		/// <param name="s">
		/// The arguments associated with the event.
		/// </param>
		public void OnScriptExecutionComplete(object sender, ScriptExecutionEventArgs s)
		{
            TimeRemainingInformation tri = this._Controller.Engines[s.EngineNumber].Engine.Tracker.GetTimeRemainingInformation();
			WriteOutput(s.EngineNumber, s.GlobalThreadNumber, "Script execution ('" +s.Message + "') complete on "
				+ this._Controller.Engines[s.EngineNumber].Engine.Tracker.EndTime.ToLongDateString() + " at "
				+ this._Controller.Engines[s.EngineNumber].Engine.Tracker.EndTime.ToLongTimeString());
			WriteOutput(s.EngineNumber, s.GlobalThreadNumber, 
				"Total execution time: " + tri.TotalElapsedTimeLongString);
		}
		
		/// <summary>
		/// Called whenever a TMSBEngine object has aborted execution of a script.
		/// </summary>
		/// <param name="sender">
		/// The object that triggered the event.
		/// </param>
		/// <param name="s">
		/// The arguments associated with the event.
		/// </param>
		public void OnScriptExecutionAborted(object sender, 
			ScriptExecutionEventArgs s)
		{
			WriteOutput(s.EngineNumber, s.GlobalThreadNumber, "Script execution aborted on "
				+ this._Controller.Engines[s.EngineNumber].Engine.Tracker.EndTime.ToLongDateString() + " at "
				+ this._Controller.Engines[s.EngineNumber].Engine.Tracker.EndTime.ToLongTimeString() + " Reason: '" 
				+ s.Message + "'.");		
		}

		/// <summary>
		/// Called whenever a TMSBEngine object has begun generating an image.
		/// </summary>
		/// <param name="sender">
		/// The object that triggered the event.
		/// </param>
		/// <param name="a">
		/// The arguments associated with the event.
		/// </param>
		public void OnImageStarted(object sender, ImageEventArgs a)
		{
			// Only images numbered above zero are reported. Zero or below is treated as a
			// temporary page or section, not a counted image.
			if(a.FirstImageNumber > 0)
			{
				// this image is part of a section, so let's write out info about it.
				if(this._CurrentSection != a.SectionName)
				{
					_CurrentSection = a.SectionName;
					if(this._OutputLevel == OutputLevel.Verbose)
					{
						WriteOutput(a.EngineNumber, a.GlobalThreadNumber, "Beginning section '" + this._CurrentSection + "'");
					}
				}				
			
				if(this._OutputLevel == OutputLevel.Verbose)
				{
					WriteOutput(a.EngineNumber, a.GlobalThreadNumber, GetImageStatusLine(a));
				}
			}
		}

		/// <summary>
		/// Called whenever a TMSBEngine object has finished generating an image.
		/// </summary>
		/// <param name="sender">
		/// The object that triggered the event.
		/// </param>
		/// <param name="a">
		/// The arguments associated with the event.
		/// </param>
		public void OnImageFinished(object sender, 
			ImageFinishedEventArgs a)
		{
			if(a.FirstImageNumber > 0)
			{
                WriteOutput(a.EngineNumber, a.GlobalThreadNumber, GetImageStatusLine(a));

				// this image was not a temporary page OR section, so let's write out info about it.
				WriteOutput(
					a.EngineNumber, 
					a.GlobalThreadNumber, 
					"\tElapsed Time For This Image: " + TimeTracker.GetLongFormattedTimeSpanString(a.ElapsedTime));
				
				TimeRemainingInformation tri = this._Controller.Engines[a.EngineNumber].Engine.Tracker.GetTimeRemainingInformation();
				if(this._OutputLevel > OutputLevel.Standard)
				{
					// Average and median are skipped until the engine tracker holds at least one
					// value. Without that guard there would be nothing to average.
					if(this._Controller.Engines[a.EngineNumber].Engine.Tracker.Values.Length > 0)
					{
						WriteOutput(a.EngineNumber, a.GlobalThreadNumber, "Average Time Per Image: " + tri.AverageTimePerElementLongString);
						WriteOutput(a.EngineNumber, a.GlobalThreadNumber, "Median Time Per Image: " + tri.MedianTimePerElementLongString);
					}
					
					WritePerformanceStatistics(
						a.EngineNumber, 
						a.GlobalThreadNumber, 
						"While Generating This Image", 
						a.MemoryUseTracker, 
						a.ProcessorTimeTracker);

					WriteOutput(a.EngineNumber, a.GlobalThreadNumber, "Current Elapsed Time: " + tri.TotalElapsedTimeLongString);
				}
				
				if(this.DisplayEstimatedTimeRemaining(
						tri, 
						(this._Controller.Engines[a.EngineNumber].Engine.Tracker.TotalElementCount - this._Controller.Engines[a.EngineNumber].Engine.Tracker.CurrentElementNumber)))
				{
					WriteOutput(a.EngineNumber, a.GlobalThreadNumber, "Estimated Remaining Time: " + tri.EstimatedTimeRemainingLongString);
				}
			}			
		}

		protected string  GetImageStatusLine(ImageEventArgs a)
		{  
			StringBuilder sb = new StringBuilder();
			sb.Append("\t");

			// A start line shows the engine tracker's current element number. A finish line uses
			// the image's own GlobalImageNumber instead.
			int imageNumber = this._Controller.Engines[a.EngineNumber].Engine.Tracker.CurrentElementNumber;

			if(a is ImageFinishedEventArgs)
			{
				sb.Append("Finished ");
				ImageFinishedEventArgs ifea = (ImageFinishedEventArgs)a;
				imageNumber = ifea.GlobalImageNumber;
			}
			else
			{
				sb.Append("Beginning ");
			}

			sb.Append(String.Format("image {0}", imageNumber));
			// " of N" is added only when a total is known. A total of zero gives, for example,
			// "image 5 - 'name'".
			if(this._Controller.Engines[a.EngineNumber].Engine.Tracker.TotalElementCount > 0)
			{
				sb.Append(String.Format(" of {0}", this._Controller.Engines[a.EngineNumber].Engine.Tracker.TotalElementCount));
			}
			sb.Append(" - '");
			sb.Append(a.ImageName);
			sb.Append("'");
			return sb.ToString();
		}

		
		/// <summary>
		/// Called when an EngineController object has begun execution.
		/// </summary>
		/// <param name="sender">The object that triggered the event.</param>
		/// <param name="e">The arguments associated with the event.</param>
		public void OnEngineControllerExecutionStarted(Object sender, 
			EngineManagementEventArgs e)
		{
			// An empty start message prints nothing. An empty completion message falls back to a
			// fixed text instead.
			if(e.Message != "")
			{
				// Passing -1 for both the engine and the thread suppresses the engine and thread
				// columns for these controller-level lines.
				WriteOutput(-1, -1, e.Message);
			}
		}

		/// <summary>
		/// Called when an EngineController object has finished execution.
		/// </summary>
		/// <param name="sender">The object that triggered the event.</param>
		/// <param name="e">The arguments associated with the event.</param>
		public void OnEngineControllerExecutionComplete(Object sender, 
			EngineManagementEventArgs e)
		{
			if(e.Message != "")
			{
				WriteOutput(-1, -1, e.Message);
			}
			else
			{
				WriteOutput(-1, -1, "All directories have been processed. Execution complete.");
			}
			WritePerformanceStatistics(
				e.EngineNumber, 
				e.GlobalThreadNumber, 
				"During Processing", 
				this._Controller.MemoryUseTracker,
				this._Controller.ProcessorTimeTracker);
		}

        public void WritePerformanceStatistics(int engineNumber, int globalThreadNumber, string activityDescription, NumericValueTracker memoryUseTracker, NumericValueTracker processorTimeTracker)
        {
            // No statistics are written unless performance collection is on and the output level
            // is above Natural. Empty trackers are skipped one at a time.
            if (this._Controller.EngineControllerConfiguration.CollectPerformanceData == false)
            {
                return;
            }

            if (this._Controller.EngineControllerConfiguration.OutputLevel > OutputLevel.Standard)
            {
                if (memoryUseTracker.Values.Length > 0)
                {
                    this.WriteOutput(engineNumber, globalThreadNumber, "Maximum System Memory Used " + activityDescription + ": " + this._Controller.GetMemoryUsageString(memoryUseTracker.Maximum));
                    this.WriteOutput(engineNumber, globalThreadNumber, "Average System Memory Used " + activityDescription + ": " + this._Controller.GetMemoryUsageString(memoryUseTracker.GetAverageValue()));
                    this.WriteOutput(engineNumber, globalThreadNumber, "Median System Memory Used " + activityDescription + ": " + this._Controller.GetMemoryUsageString(memoryUseTracker.GetMedianValue()));
                }

                if (processorTimeTracker.Values.Length > 0)
                {
                    this.WriteOutput(engineNumber, globalThreadNumber, "Maximum Percent Processor Time Used " + activityDescription + ": " + this._Controller.GetPercentProcessorTimeString(processorTimeTracker.Maximum));
                    this.WriteOutput(engineNumber, globalThreadNumber, "Average Percent Processor Time Used " + activityDescription + ": " + this._Controller.GetPercentProcessorTimeString(processorTimeTracker.GetAverageValue()));
                    this.WriteOutput(engineNumber, globalThreadNumber, "Median Percent Processor Time Used " + activityDescription + ": " + this._Controller.GetPercentProcessorTimeString(processorTimeTracker.GetMedianValue()));
                }   
            }
        }

		#endregion
	}
}
