/*
 * Builds arrays of PerformanceCounter objects from the Process counter category. The name-based
 * overload opens the named counter for each given instance name. The other overloads scan every
 * instance, keep those whose own process ID is among the given IDs, and return each one's counter
 * with the requested name; the Process overload only removes duplicate IDs before delegating. The
 * ID comes from the 'ID Process' counter on Windows and from the instance name on Unix-like
 * platforms.
 */
using System;
using System.Diagnostics;
using System.Collections;

namespace GarvoVo.Utility
{
	public class PerformanceGatherer
	{
		public static PerformanceCounter[] GetPerformanceCounterForProcesses(string[] processNames, string perfCounterName)
		{
			ArrayList perfCounterList = new ArrayList();

			foreach (string processName in processNames)
			{
				try
				{
					// Any exception from this constructor is swallowed and that name is skipped,
					// so the result can be shorter than processNames.
					PerformanceCounter tmpPerfCounter = new PerformanceCounter("Process",
					perfCounterName, processName);
					perfCounterList.Add(tmpPerfCounter);
				}
				catch (Exception)
				{
				}
			}

			// Created only to supply the element type for ToArray.
			PerformanceCounter perfCounterType = new PerformanceCounter();
			return (PerformanceCounter[])perfCounterList.ToArray(perfCounterType.GetType());
		}

		public static PerformanceCounter[] GetPerformanceCounterForProcesses(Process[] processes, string perfCounterName, ExecutionPlatform platform)
		{
			ArrayList uniquePIDs = new ArrayList();
			foreach (Process process in processes)
			{
				// Boxed IDs compare by value in Contains, so two Process objects with the same PID
				// add one entry.
				if (!uniquePIDs.Contains(process.Id))
					uniquePIDs.Add(process.Id);
			}
			int[] pidArray = (int[])uniquePIDs.ToArray((new int()).GetType());

			return GetPerformanceCounterForProcesses(pidArray, perfCounterName, platform);
		}

		public static PerformanceCounter[] GetPerformanceCounterForProcesses(int[] parentProcessIDs, 
            string perfCounterName, ExecutionPlatform platform)
		{
			// Lower-casing both sides makes the counter name match case-insensitive.
			string perfCounterNameLower = perfCounterName.ToLower();

			ArrayList perfCounterList = new ArrayList();
			PerformanceCounterCategory category = new PerformanceCounterCategory("Process");
			string[] instances = category.GetInstanceNames();

			foreach (string instance in instances)
			{
				PerformanceCounter instancePerfCounter = new PerformanceCounter();

				// match records that the requested counter was found and parentMatch that this
				// instance's PID is in parentProcessIDs; the counter is added only when both are
				// set.
				bool match = false;
				bool parentMatch = false;

                switch (platform)
                {
                    case ExecutionPlatform.Windows:
                        foreach (PerformanceCounter counter in category.GetCounters(instance))
                        {
                            string counterName = counter.CounterName.ToLower();
                            if (counterName == perfCounterNameLower)
                            {
                                instancePerfCounter = counter;
                                match = true;
                            }
                            
                            // The raw value of 'ID Process' is the instance's own PID; e.g. with
                            // IDs {100, 200}, an instance reading 200 matches.
                            if (counterName == "id process")
                            {
                                foreach (int parentPID in parentProcessIDs)
                                {
                                    if (counter.RawValue == (long)parentPID)
                                    {
                                        parentMatch = true;
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    case ExecutionPlatform.UnixLike:
                        // First, let's extract the PID of the instance from the instance name, 
                        // for future use.
                        string[] instanceParts = instance.Split('/');
                        int instanceParentProcessID = 0;
                        // The PID is read from the text before the first '/', so "1234/app" gives
                        // 1234; a non-numeric segment throws, both flags stay false and the
                        // instance is not added.
                        try
                        {
                            instanceParentProcessID = int.Parse(instanceParts[0]);
                            foreach (int parentPID in parentProcessIDs)
                            {
                                if (parentPID == instanceParentProcessID)
                                {
                                    parentMatch = true;
                                    break;
                                }
                            }
                            
                            foreach (PerformanceCounter counter in category.GetCounters(instance))
                            {
                                string counterName = counter.CounterName.ToLower();
                                if (counterName == perfCounterNameLower)
                                {
                                    instancePerfCounter = counter;
                                    match = true;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        foreach (PerformanceCounter counter in category.GetCounters(instance))
                        {
                            string counterName = counter.CounterName.ToLower();
                        }
                        break;
                }

                if (parentMatch)
                {
                    if (match)
                    {
                        perfCounterList.Add(instancePerfCounter);
                    }
                }
			}

			// Again only supplies the element type for ToArray.
			PerformanceCounter perfCounterType = new PerformanceCounter();
			return (PerformanceCounter[])perfCounterList.ToArray(perfCounterType.GetType());
		}
	}
}
