using System;
using System.Collections;

namespace GarvoVo.Utility
{
	/// <summary>
	/// Collects every directory that directly holds files, down to a depth limit. Access problems
	/// are gathered as messages instead of being thrown.
	/// </summary>
	public class DirectoryLister
	{
		public DirectoryLister()
		{
			// Level 1 is the base directory, so 128 scans at most 128 levels.
			_MaximumDirectoryRecursion = 128;
			_Errors = new System.Collections.ArrayList();
		}
		
		public int MaximumDirectoryRecursion
		{
			get { return _MaximumDirectoryRecursion; }
			set { _MaximumDirectoryRecursion = value; }
		}

		/// <summary>
		/// Gets a list of all the subdirectories of the specified directory, recursively.
		/// </summary>
		/// <param name="baseDirectory">The directory for which to get the list of subdirectories.</param>
		/// <returns>A list of the subdirectories of the specified base directory.</returns>
		public string[] GetRecursiveDirectoryList(string baseDirectory, out string[] errorMessages)
		{
			return GetRecursiveDirectoryList(new string[] { baseDirectory }, out errorMessages);
		}

		public string[] GetRecursiveDirectoryList(string[] baseDirectories, out string[] errorMessages)
		{
			// Errors are reset on each public call, so one instance does not share error lists
			// between calls that run at the same time.
			_Errors = new System.Collections.ArrayList();

			string[] returnArray = GetRecursiveDirectoryList(baseDirectories, 1);
			if (_Errors.Count > 0)
				errorMessages = (string[])_Errors.ToArray("".GetType());
			else
				errorMessages = new string[0];
			return returnArray;
		}

		/// <summary>
		/// Gets a list of all the subdirectories of the specified directory, recursively.
		/// </summary>
		/// <param name="baseDirectory">The directory for which to get the list of subdirectories.</param>
		/// <returns>A list of the subdirectories of the specified base directory.</returns>
		protected string[] GetRecursiveDirectoryList(string baseDirectory, int currentRecursionLevel)
		{
			return GetRecursiveDirectoryList(new string[] { baseDirectory }, currentRecursionLevel);
		}

		protected string[] GetRecursiveDirectoryList(string[] baseDirectories, int currentRecursionLevel)
		{
			ArrayList directoryList = new ArrayList();
			foreach (string baseDirectory in baseDirectories)
			{
				// Only guards against a base directory repeated within one list. Directories found
				// in different branches are not de-duplicated.
				if (!directoryList.Contains(baseDirectory))
				{
					// Only add the dir if it has files in it. A directory that is missing or can't
					// be read is reported, and the next base directory is scanned.
					try
					{
						if (System.IO.Directory.GetFiles(baseDirectory).Length > 0)
							directoryList.Add(baseDirectory);
					}
					catch (Exception ex)
					{
						_Errors.Add("Unable to access the directory '" + baseDirectory + "'. The error message was '" + ex.Message + "'.");
						continue;
					}
                    
					// At the limit, that directory is still listed if it has files, but its
					// children are not scanned.
					if (currentRecursionLevel < _MaximumDirectoryRecursion)
					{
						try
						{
							string[] childDirectories = System.IO.Directory.GetDirectories(baseDirectory);

							foreach (string childDirectory in childDirectories)
							{
								try
								{
									// Each child starts a fresh list one level deeper. Its
									// failures are caught here per child, so one unreadable child
									// does not stop its siblings.
									string[] theseDirectories = GetRecursiveDirectoryList(childDirectory, currentRecursionLevel + 1);

									foreach (string directory in theseDirectories)
									{
										directoryList.Add(directory);
									}
								}
								catch (Exception ex)
								{
									_Errors.Add("Unable to access the directory '" + childDirectory + "'. The error message was '" + ex.Message + "'.");
								}
							}
						}
						catch (Exception ex)
						{
							_Errors.Add("Unable to scan the directory '" + baseDirectory + "' for subdirectories. The error message was '" + ex.Message + "'.");
						}
					}

					else
					{
						// This message is added once for every directory that hits the limit.
						_Errors.Add("The maximum depth of directory recursion was reached with the directory '" + baseDirectory + "'. Directories below this level will not be scanned.");
					}
				}
			}

			return (string[])directoryList.ToArray("".GetType());
		}

		protected int _MaximumDirectoryRecursion;

		protected ArrayList _Errors;
    }
}
