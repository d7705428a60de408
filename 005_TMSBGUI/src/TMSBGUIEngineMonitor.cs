/*
 * Relays the engine controller's events to the status window and keeps the run's directory count
 * and error messages. The constructor sizes the base class's tracker from the controller's base
 * directories and subscribes nine handlers to the controller, and Dispose removes the same nine.
 * Each handler re-raises its event with this monitor as sender, some after updating shared state.
 * Directory starts advance the tracker, directory ends add their elapsed time, and script errors
 * or unhandled exceptions are filed under their directory in ErrorMessages.
 * GetTimeRemainingMultiplier combines the tracker with each running engine's image progress.
 */
using System;
using System.Collections;
using GarvoVo.Utility;
using GarvoVo.DaVinci;

namespace TMSBGUI
{
    /// <summary>
    /// Hands the controller's events on to the status window, and collects the error messages of
    /// the run, one KeyedMessageList per directory.
    /// </summary>
    public class TMSBGUIEngineMonitor : TMSBEngineMonitor
    {
        #region Delegates and Events

        /// <summary>
        /// Each handler keeps the controller's argument type, except that ScriptBeingGenerated is
        /// raised with a DirectoryProcessingArgs passed as its ThreadedEventArgs.
        /// </summary>
        public delegate void ScriptBeingGeneratedHandler(Object sender, ThreadedEventArgs d);
        public delegate void ScriptGeneratedHandler(Object sender, CubeScriptGeneratedEventArgs d);
        public delegate void ImageProcessingStartedHandler(Object sender, ImageEventArgs a);
        public delegate void ImageProcessingFinishedHandler(Object sender, ImageFinishedEventArgs a);
        public delegate void DirectoryProcessingStartedHandler(Object sender, DirectoryProcessingArgs d);
        public delegate void DirectoryProcessingFinishedHandler(Object sender, DirectoryProcessingArgs d);
        public delegate void EngineExecutionCompleteHandler(Object sender, DirectoryProcessingArgs d);
        public delegate void EngineControllerExecutionCompleteHandler(Object sender, EngineManagementEventArgs e);
        public delegate void WaitingForProcessingThreadHandler(Object sender, EngineManagementEventArgs e);
        public delegate void DirectoryProcessingErrorHandler(Object sender, DirectoryProcessingArgs d);

        public event ScriptBeingGeneratedHandler ScriptBeingGenerated;
        public event ScriptGeneratedHandler ScriptGenerated;
        public event ImageProcessingStartedHandler ImageProcessingStarted;
        public event ImageProcessingFinishedHandler ImageProcessingFinished;
        public event DirectoryProcessingStartedHandler DirectoryProcessingStarted;
        public event DirectoryProcessingFinishedHandler DirectoryProcessingFinished;
        /// <summary>
        /// Has no controller event of its own; OnDirectoryProcessingFinished raises it right after
        /// DirectoryProcessingFinished with the same arguments.
        /// </summary>
        public event EngineExecutionCompleteHandler EngineExecutionComplete;
        public event EngineControllerExecutionCompleteHandler EngineControllerExecutionComplete;
        public event WaitingForProcessingThreadHandler WaitingForProcessingThread;
        /// <summary>
        /// Raised for script errors and for unhandled exceptions inside an engine, always carrying
        /// TimeSpan.Zero as its elapsed time.
        /// </summary>
        public event DirectoryProcessingErrorHandler DirectoryProcessingError;

        #endregion

        /// <summary>
        /// Shared by the controller callbacks and by readers of ErrorMessages; AddErrorMessages
        /// locks it while searching and appending.
        /// </summary>
        protected ArrayList _ErrorMessages;

        public TMSBGUIEngineMonitor(TMSBEngineController controller, OutputLevel outputLevel) : base(controller, outputLevel)
        {
            _ErrorMessages = new ArrayList();
            // One element per base directory, so the tracker counts directories, not images; for
            // example, 5 queued directories give a total of 5.
            _MetaTracker.TotalElementCount = controller.BaseDirectories.Length;
            // Every subscription here needs a matching removal in Dispose, or the controller keeps
            // a reference to this monitor and keeps calling it.
            controller.CubeScriptGeneratedHandler += new TMSBEngine.CubeScriptGeneratedHandler(OnCubeScriptGenerated);
            controller.DirectoryProcessingStartedHandler += new TMSBEngine.DirectoryProcessingStartedHandler(OnDirectoryProcessingStarted);
            controller.DirectoryProcessingFinishedHandler += new TMSBEngine.DirectoryProcessingFinishedHandler(OnDirectoryProcessingFinished);
            controller.EngineImageStartedHandler += new TMSBEngine.ImageStartedHandler(OnImageStarted);
            controller.EngineImageFinishedHandler += new TMSBEngine.ImageFinishedHandler(OnImageFinished);
            controller.WaitingForProcessingThreadHandler += new TMSBEngine.WaitingForProcessingThreadHandler(OnWaitingForProcessingThread);
            controller.ScriptExecutionErrorHandler += new TMSBEngine.ScriptExecutionErrorHandler(OnScriptExecutionError);
            controller.UnhandledExceptionHandler += new TMSBEngine.UnhandledExceptionHandler(OnUnhandledException);
            controller.EngineControllerExecutionComplete += new TMSBEngineController.EngineControllerExecutionCompleteHandler(OnEngineControllerExecutionComplete);
        }

        protected override void Dispose(bool disposing)
        {
            // Removing a freshly created delegate works because delegates compare equal by target
            // and method; the _Disposed check skips the removals once the base class reports
            // disposal.
            if (_Disposed == false)
            {
                _Controller.CubeScriptGeneratedHandler -= new TMSBEngine.CubeScriptGeneratedHandler(OnCubeScriptGenerated);
                _Controller.DirectoryProcessingStartedHandler -= new TMSBEngine.DirectoryProcessingStartedHandler(OnDirectoryProcessingStarted);
                _Controller.DirectoryProcessingFinishedHandler -= new TMSBEngine.DirectoryProcessingFinishedHandler(OnDirectoryProcessingFinished);
                _Controller.EngineImageStartedHandler -= new TMSBEngine.ImageStartedHandler(OnImageStarted);
                _Controller.EngineImageFinishedHandler -= new TMSBEngine.ImageFinishedHandler(OnImageFinished);
                _Controller.WaitingForProcessingThreadHandler -= new TMSBEngine.WaitingForProcessingThreadHandler(OnWaitingForProcessingThread);
                _Controller.ScriptExecutionErrorHandler -= new TMSBEngine.ScriptExecutionErrorHandler(OnScriptExecutionError);
                _Controller.UnhandledExceptionHandler -= new TMSBEngine.UnhandledExceptionHandler(OnUnhandledException);
                _Controller.EngineControllerExecutionComplete -= new TMSBEngineController.EngineControllerExecutionCompleteHandler(OnEngineControllerExecutionComplete);
            }
            base.Dispose(disposing);
        }

        public TMSBEngineController Controller
        {
            get { return _Controller; }
        }

        /// <summary>
        /// The KeyedMessageList of each directory that reported errors, keyed by its path.
        /// </summary>
        public ArrayList ErrorMessages
        {
            get { return _ErrorMessages; }
        }

        /// <summary>
        /// Counts directories, one per element.
        /// </summary>
        public TimeTracker MetaTracker
        {
            get { return _MetaTracker; }
        }

        /// <summary>
        /// The number of directories still to process, counting the unfinished share of the images
        /// of each running engine. For example, 2 directories not yet started and one at 3 of 4
        /// images give 2.25.
        /// </summary>
        public double GetTimeRemainingMultiplier()
        {
            // Starts from the directories the tracker still counts as remaining, then adds each
            // running engine's unfinished fraction.
            double remaining = _MetaTracker.GetRemainingElementCount();
            foreach (EngineModule module in _Controller.Engines)
            {
                // Modules with no engine, committed modules and engines with no images are
                // skipped; the last test also keeps the division below from dividing by zero.
                if (module.Engine != null && !module.Committed && module.Engine.Tracker.TotalElementCount > 0)
                {
                    // The cast makes the division fractional; integer division would give 3 / 4 =
                    // 0 and add a whole directory instead of 0.25.
                    remaining += 1.0 - (double)module.Engine.Tracker.CurrentElementNumber / module.Engine.Tracker.TotalElementCount;
                }
            }
            return remaining;
        }

        protected void AddErrorMessages(string directoryPath, string[] messages)
        {
            // The lock makes find-or-create one step, so two errors for the same path that arrive
            // together cannot each add their own list.
            lock (_ErrorMessages)
            {
                KeyedMessageList list = null;
                foreach (KeyedMessageList existing in _ErrorMessages)
                {
                    // A list is only added when none matched, so each path has at most one list
                    // and the loop finds at most one.
                    if (existing.KeyName == directoryPath)
                    {
                        list = existing;
                    }
                }
                if (list == null)
                {
                    // A path seen for the first time gets a list even when messages is empty.
                    list = new KeyedMessageList();
                    list.KeyName = directoryPath;
                    _ErrorMessages.Add(list);
                }
                foreach (string message in messages)
                {
                    list.AddMessage(message);
                }
            }
        }

        #region Controller Event Handlers

        protected void OnCubeScriptGenerated(Object sender, CubeScriptGeneratedEventArgs c)
        {
            if (ScriptGenerated != null) ScriptGenerated(this, c);
        }

        protected void OnDirectoryProcessingStarted(Object sender, DirectoryProcessingArgs d)
        {
            // Guarded so that directory starts arriving together each advance the count by one.
            lock (_MetaTracker)
            {
                _MetaTracker.CurrentElementNumber++;
            }
            if (DirectoryProcessingStarted != null) DirectoryProcessingStarted(this, d);
            // The engine writes the script right after it starts the directory, unless the
            // options say never to.
            if (_Controller.EngineControllerConfiguration.GenerateScripts != ScriptGenerationMode.Never && ScriptBeingGenerated != null)
            {
                ScriptBeingGenerated(this, d);
            }
        }

        /// <summary>
        /// A directory's end is also its engine's end, so both events are raised.
        /// </summary>
        protected void OnDirectoryProcessingFinished(Object sender, DirectoryProcessingArgs d)
        {
            // Updated before either event is raised, so listeners that read MetaTracker already
            // see this directory's time.
            _MetaTracker.AddElapsedTime(d.ElapsedTime);
            if (DirectoryProcessingFinished != null) DirectoryProcessingFinished(this, d);
            if (EngineExecutionComplete != null) EngineExecutionComplete(this, d);
        }

        protected void OnImageStarted(Object sender, ImageEventArgs a)
        {
            if (ImageProcessingStarted != null) ImageProcessingStarted(this, a);
        }

        protected void OnImageFinished(Object sender, ImageFinishedEventArgs a)
        {
            if (ImageProcessingFinished != null) ImageProcessingFinished(this, a);
        }

        protected void OnWaitingForProcessingThread(Object sender, EngineManagementEventArgs e)
        {
            if (WaitingForProcessingThread != null) WaitingForProcessingThread(this, e);
        }

        protected void OnScriptExecutionError(Object sender, ScriptExecutionErrorArgs e)
        {
            // Recorded before the event is raised, so a listener that reads ErrorMessages in
            // response already finds these messages.
            AddErrorMessages(e.DirectoryPath, e.ErrorMessages);
            if (DirectoryProcessingError != null)
            {
                // Copies the engine, thread and directory from the error arguments, so error
                // events and directory events share one argument type.
                DirectoryProcessingError(this, new DirectoryProcessingArgs(e.EngineNumber, e.GlobalThreadNumber, e.DirectoryPath, TimeSpan.Zero));
            }
        }

        /// <summary>
        /// An exception outside any engine, such as an unreadable configuration, is listed under
        /// an empty directory name.
        /// </summary>
        protected void OnUnhandledException(Object sender, UnhandledExceptionArgs u)
        {
            string directoryPath = "";
            // A non-negative number indexes the controller's Engines to look up that engine's base
            // directory; otherwise the path stays empty and no DirectoryProcessingError is raised.
            if (u.EngineNumber >= 0)
            {
                directoryPath = _Controller.Engines[u.EngineNumber].Engine.BaseDirectory;
            }
            // For example, an exception with the message Access denied is stored as "Unhandled
            // exception: Access denied".
            AddErrorMessages(directoryPath, new string[] { "Unhandled exception: " + u.Exception.Message });
            if (u.EngineNumber >= 0 && DirectoryProcessingError != null)
            {
                DirectoryProcessingError(this, new DirectoryProcessingArgs(u.EngineNumber, u.GlobalThreadNumber, directoryPath, TimeSpan.Zero));
            }
        }

        protected void OnEngineControllerExecutionComplete(Object sender, EngineManagementEventArgs e)
        {
            // Passed on unchanged except for the sender, which becomes this monitor.
            if (EngineControllerExecutionComplete != null) EngineControllerExecutionComplete(this, e);
        }

        #endregion
    }
}
