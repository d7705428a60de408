/*
 * Event arguments that report a failed script run. The engine and global thread numbers go to
 * ThreadedEventArgs, and the directory, script path and error messages are kept here.
 */
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	public class ScriptExecutionErrorArgs : ThreadedEventArgs
	{
		protected string _DirectoryPath;
		protected string _ScriptPath;
		protected string[] _ErrorMessages;

		public string DirectoryPath
		{
			get
			{
				return (this._DirectoryPath);
			}
		}

		public string ScriptPath
		{
			get
			{
				return (this._ScriptPath);
			}
		}

		public string[] ErrorMessages
		{
			get
			{
				return (this._ErrorMessages);
			}
		}

		public ScriptExecutionErrorArgs(int engineNumber, int globalThreadNumber, string directoryPath, string scriptPath, string[] errorMessages)
			: base(engineNumber, globalThreadNumber)
		{
			this._DirectoryPath = directoryPath;
			this._ScriptPath = scriptPath;
			this._ErrorMessages = errorMessages;
		}

		/// <summary>
		/// Wraps a single message in a one-element array, so ErrorMessages is never null when this
		/// overload is used.
		/// </summary>
		public ScriptExecutionErrorArgs(int engineNumber, int globalThreadNumber, string directoryPath, string scriptPath, string errorMessage)
			: this(engineNumber, globalThreadNumber, directoryPath, scriptPath, new string[]{errorMessage})
		{
		}
	}
}
