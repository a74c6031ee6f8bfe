/*
 * Stops every running process with either of two fixed names and appends timestamped start, kill,
 * failure and end entries to one log file on the C: drive. Main runs once: it logs its own
 * location and arguments, then for each name kills each matching process still running and waits
 * for it to end before moving on. A process that can't be killed sets exit code 1.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace KillProcesses
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // The arguments are joined one per line, so an empty args array leaves the Arguments
            // section empty.
            var template = "{0} {1} {2} {3}\r\nArguments:\r\n{4}\r\n";
            var msg = string.Format(
                template,
                DateTime.Now.ToLongDateString(),
                DateTime.Now.ToLongTimeString(),
                "Starting",
                Assembly.GetExecutingAssembly().Location,             
                string.Join(Environment.NewLine, args)
            );
            File.AppendAllText(@"c:\CustomActionsLog.txt", msg);

            // GetProcessesByName matches these names without the ".exe" extension.
            string[] processNames = { "AppMonitor", "NavSuiteApplication" };

            foreach (var processName in processNames)
            {
                var processes = Process.GetProcessesByName(processName);
                foreach (var process in processes)
                {
                    try
                    {
                        // A process can end between enumeration and this check.
                        if (!process.HasExited)
                        {
                            msg = string.Format("{0} {1} Killing {2}\r\n", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString(), process.ProcessName);
                            File.AppendAllText(@"c:\CustomActionsLog.txt", msg);
                            process.Kill();
                            // Waiting makes sure the process is gone before the next one is
                            // handled and before the ending entry is written.
                            process.WaitForExit();
                        }
                    }
                    catch (Win32Exception e)
                    {
                        // The process could not be stopped (access denied, for example): log it
                        // and end the run with a failure code, but keep the rest going.
                        msg = string.Format("{0} {1} Failed to kill {2}: {3}\r\n", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString(), processName, e.Message);
                        File.AppendAllText(@"c:\CustomActionsLog.txt", msg);
                        // ExitCode is only set here, so the loop continues and later successful
                        // kills don't reset it to 0.
                        Environment.ExitCode = 1;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            var template2 = "{0} {1} {2} {3}\r\n";
            msg = string.Format(
                template2,
                DateTime.Now.ToLongDateString(),
                DateTime.Now.ToLongTimeString(),
                "Ending",
                Assembly.GetExecutingAssembly().Location
            );

            File.AppendAllText(@"c:\CustomActionsLog.txt", msg);
        }
    }
}
