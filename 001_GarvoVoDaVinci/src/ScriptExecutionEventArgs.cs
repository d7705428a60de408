/*
 * Carries a directory path and a message alongside the engine and thread numbers handed to the
 * ThreadedEventArgs base; both strings are set once by a constructor and can only be read
 * afterwards.
 */
namespace GarvoVo.DaVinci
{
    /// <summary>
    /// Event arguments object to pass with ScriptExecutionStarted/Failed/Finished events.
    /// </summary>
    public class ScriptExecutionEventArgs : ThreadedEventArgs
    {
        protected string _DirectoryPath;
        protected string _Message;

        public string DirectoryPath
        {
            get { return _DirectoryPath; }
        }

        public string Message
        {
            get { return _Message; }
        }

        public ScriptExecutionEventArgs(int engineNumber, int globalThreadNumber,
            string directoryPath, string message)
            : base(engineNumber, globalThreadNumber)
        {
            _DirectoryPath = directoryPath;
            _Message = message;
        }

        /// <summary>
        /// Sets both the directory path and the message to empty strings rather than null.
        /// </summary>
        public ScriptExecutionEventArgs(int engineNumber, int globalThreadNumber)
            : this(engineNumber, globalThreadNumber, "", "")
        {
        }
    }
}
