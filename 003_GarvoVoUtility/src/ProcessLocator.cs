using System;
using System.Collections;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace GarvoVo.Utility
{
	public class ProcessLocator
	{
		/// <summary>
		/// Gets the tree of processes that began execution with the specified 
		/// parent process.
		/// </summary>
		/// <param name="parentProcessID">The ID of the parent process for which 
		/// the process tree should be returned.</param>
		/// <returns>An array of the descendent processes of the specified 
		/// parent process.</returns>
		public static Process[] GetProcessTree(int parentProcessID)
		{
			ArrayList processArray = new ArrayList();
			try
			{
				// First, add the parent process to the list.
				Process parentProcess = Process.GetProcessById(parentProcessID);
				processArray.Add(parentProcess);

				// Next, add all of the child processes of the parent.
				ArrayList oldProcessArray = processArray;		// Back up the list.
				try
				{
					Process[] childProcesses = GetProcesses(parentProcessID,
						System.IO.Path.DirectorySeparatorChar == '\\' ? ExecutionPlatform.Windows : ExecutionPlatform.UnixLike);

					foreach (Process process in childProcesses)
					{
						// The parent is listed with its children and is already in the list.
						if (process.Id == parentProcessID)
							continue;

						ArrayList backupProcessArray = processArray;	// Back up the list.
						try
						{
							processArray.Add(process);
						}
						catch (Exception ex)
						{
							processArray = backupProcessArray;			// Restore the backup.
						}
					}
				}
				catch (Exception ex)
				{
					processArray = oldProcessArray;							// Restore the backup.
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to build the process tree. The error description " +
					"was '" + ex.Message + "'.", ex);
			}

			return (Process[])processArray.ToArray(Process.GetCurrentProcess().GetType());
		}

        public static Process[] GetProcesses(int parentProcessID, ExecutionPlatform platform)
        {
            return GetProcesses(parentProcessID, "", platform);
        }

        public static Process[] GetProcesses(int parentProcessID, string instanceNameRegex, ExecutionPlatform platform)
        {
            return GetProcesses(parentProcessID, instanceNameRegex, true, platform);
        }

        public static Process[] GetProcesses(string instanceNameRegex, bool ignoreCase, ExecutionPlatform platform)
        {
            return GetProcesses(-1, instanceNameRegex, ignoreCase, platform);
        }

		/// <summary>
		/// Reads the Process counter category and returns the processes whose instance name
		/// matches. When parentProcessID is not -1, only the parent and the processes whose creator
		/// is already in the descendant set are returned. A process that ends before it is looked
		/// up is left out.
		/// </summary>
		public static Process[] GetProcesses(int parentProcessID, string instanceNameRegex, bool ignoreCase, ExecutionPlatform platform)
		{
            ArrayList processIDs = new ArrayList();
            // On Windows, instance names repeat with a suffix for processes that share a name. The
            // real IDs come from counters, not from the name.
            PerformanceCounterCategory category = new PerformanceCounterCategory("Process");

            string[] instances = category.GetInstanceNames();
			
			// Built case-insensitive, then rebuilt case-sensitive when ignoreCase is false. An
			// invalid pattern throws here, before any instance is read.
			Regex instanceRx = new Regex(instanceNameRegex, RegexOptions.IgnoreCase);
			if (!ignoreCase) instanceRx = new Regex(instanceNameRegex);

			ArrayList descendantIDs = new ArrayList();
			// Seeding with the parent lets its direct children match first. A child is only found
			// when its instance is listed after an instance already in the set, so grandchildren
			// listed earlier are missed.
			descendantIDs.Add(parentProcessID);

            foreach (string instance in instances)
            {
				// An empty pattern matches every instance.
				if (instanceNameRegex == "" || instanceRx.IsMatch(instance))
				{
					int creatingProcessID = 0, processID = 0;

                    switch (platform)
                    {
                        case ExecutionPlatform.Windows:
                            foreach (PerformanceCounter counter in category.GetCounters(instance))
                            {
                                string counterName = counter.CounterName.ToLower();
                                // RawValue is a long, and the cast keeps only the low 32 bits of
                                // it.
                                if (counterName == "creating process id") creatingProcessID = (int)counter.RawValue;
                                if (counterName == "id process") processID = (int)counter.RawValue;
                                counter.Dispose();
                            }
                            break;
                        case ExecutionPlatform.UnixLike:
                            // Parse the instance to get the path and PID for the actual process ID.
                            string[] instanceParts = instance.Split('/');
                            int previousCreatingPID = creatingProcessID,
                                previousPID = processID;
                            try
                            {
                                int tmpPID = int.Parse(instanceParts[0]);
                                // The creator is the fourth field of /proc/<pid>/stat, after the
                                // command name in parentheses.
                                string stat = System.IO.File.ReadAllText("/proc/" + tmpPID + "/stat");
                                creatingProcessID = int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
                                processID = tmpPID;
                            }
                            catch (Exception ex)
                            {
                                // When the leading segment is not a number, or the process has
                                // ended, the instance is skipped.
                                processID = previousPID;
                                creatingProcessID = previousCreatingPID;
                                continue;
                            }

                            foreach (PerformanceCounter counter in category.GetCounters(instance))
                            {
                                string counterName = counter.CounterName.ToLower();
                            }
                            break;
                    }
					
                    // -1 means no parent filter, so every matching instance is kept.
                    if (parentProcessID == -1 || processID == parentProcessID || descendantIDs.Contains(creatingProcessID))
                    {
						// Duplicate IDs from repeated instances are added only once.
						if (!processIDs.Contains(processID))
						{
							processIDs.Add(processID);	// This process is a child of the parent process

							if (!descendantIDs.Contains(processID))
								descendantIDs.Add(processID);		// So all of *its* children 
																	// are also considered to be 
																	// descendants.
						}
                    }
                }
			}

            // Every PID is resolved with GetProcessById. A process that exits after the scan makes
            // this throw ArgumentException, and it is left out.
            int[] pidArray = (int[])processIDs.ToArray((new int()).GetType());
			if (pidArray.Length == 0)
				return new Process[0];
			else if (pidArray.Length == 1)
			{
				try
				{
					return new Process[1] { Process.GetProcessById(pidArray[0]) };
				}
				catch (ArgumentException)
				{
					return new Process[0];
				}
			}
			else
			{
				ArrayList processArray = new ArrayList();
				foreach (int pid in pidArray)
				{
					try
					{
						Process tmpProcess = Process.GetProcessById(pid);
						processArray.Add(tmpProcess);
					}
					catch (ArgumentException)
					{
					}
				}
				return (Process[])processArray.ToArray(Process.GetCurrentProcess().GetType());
			}
        }
	}
}
