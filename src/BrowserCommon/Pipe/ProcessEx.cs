/*
 * Finds a process's parent through Windows performance counters. The process ID is first mapped to
 * its counter instance name, and that instance's creating-process counter then gives the parent's
 * ID.
 */
using System.Data.Odbc;
using System.Diagnostics;
using System.IO.Pipes;

using System.Timers;



namespace TelroNor.BrowserCommon.Pipe
{
    /// <summary>
    /// 查找父进程
    /// </summary>
    public static class ProcessEx
    {
        private static string FindIndexedProcessName(int pid)
        {
            var processName = Process.GetProcessById(pid).ProcessName;
            var processesByName = Process.GetProcessesByName(processName);
            string processIndexdName = null;

            for (var index = 0; index < processesByName.Length; index++)
            {
                // Counter instances for processes that share a name are called name, name#1,
                // name#2 and so on. With three notepad processes, the loop tries notepad,
                // notepad#1 and notepad#2 until one reports the wanted ID.
                processIndexdName = index == 0 ? processName : processName + "#" + index;
                using (var idCounter = new PerformanceCounter("Process", "ID Process", processIndexdName))
                {
                    if ((int)idCounter.NextValue() == pid)
                    {
                        return processIndexdName;
                    }
                }
            }

            // If no instance matches, the last candidate tried is returned.
            return processIndexdName;
        }

        private static Process FindParentFromIndexedProcessName(string indexedProcessName)
        {
            using (var parentIdCounter = new PerformanceCounter("Process", "Creating Process ID", indexedProcessName))
            {
                // Process.GetProcessById throws ArgumentException when the parent has already
                // exited.
                return Process.GetProcessById((int)parentIdCounter.NextValue());
            }
        }

        public static Process Parent(this Process process)
        {
            return FindParentFromIndexedProcessName(FindIndexedProcessName(process.Id));
        }

    }
}
