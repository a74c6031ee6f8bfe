/*
 * Runs the built KillProcesses.dll under dotnet against copies of /bin/sleep named as target
 * processes, then reads the log it writes in its working directory. One test expects every
 * instance killed and logged; the other runs it unprivileged so a kill fails, expecting exit code
 * 1.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void LogsArgumentsAndKillsEveryInstance()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        // AppMonitor appears twice so the test proves each matching instance is killed and logged,
        // not only the first.
        var procs = new[] { "AppMonitor", "AppMonitor", "NavSuiteApplication" };
        foreach (var name in new[] { "AppMonitor", "NavSuiteApplication" })
            File.Copy("/bin/sleep", Path.Combine(dir, name));
        var running = Array.ConvertAll(procs, name => Process.Start(Path.Combine(dir, name), "600"));

        var run = new ProcessStartInfo("dotnet") { WorkingDirectory = dir };
        run.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "KillProcesses.dll"));
        run.ArgumentList.Add("first");
        run.ArgumentList.Add("second arg");
        Assert.True(Process.Start(run).WaitForExit(60000));

        foreach (var p in running)
            Assert.True(p.WaitForExit(5000));
        // On Unix this backslash name is not rooted, so Path.Combine yields a file literally named
        // so inside the temp directory.
        var log = File.ReadAllText(Path.Combine(dir, @"c:\CustomActionsLog.txt"));
        var lines = log.Replace("\r", "").Split('\n');
        Assert.Contains(lines, l => l.Contains(" Starting "));
        Assert.Contains("first", lines);
        Assert.Contains("second arg", lines);
        Assert.Equal(2, Array.FindAll(lines, l => l.EndsWith(" Killing AppMonitor")).Length);
        Assert.Single(lines, l => l.EndsWith(" Killing NavSuiteApplication"));
        Assert.Contains(lines, l => l.Contains(" Ending "));
    }

    [Fact]
    public void LogsAndFailsWhenAProcessCannotBeKilled()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        // Mode 511 (octal 777) lets the unprivileged user create the log file here.
        File.SetUnixFileMode(dir, (UnixFileMode)511);
        File.Copy("/bin/sleep", Path.Combine(dir, "AppMonitor"));
        var rootOwned = Process.Start(Path.Combine(dir, "AppMonitor"), "600");

        // Run as nobody, who may not stop a process of root.
        var run = new ProcessStartInfo("setpriv") { WorkingDirectory = dir };
        foreach (var arg in new[] { "--reuid=65534", "--regid=65534", "--clear-groups", "dotnet", Path.Combine(AppContext.BaseDirectory, "KillProcesses.dll") })
            run.ArgumentList.Add(arg);
        var program = Process.Start(run);
        Assert.True(program.WaitForExit(60000));
        // Read before Kill so the assertion reflects the program's effect, while the sleep is
        // still stopped if an assertion fails.
        var stillRunning = !rootOwned.HasExited;
        rootOwned.Kill();

        Assert.True(stillRunning);
        Assert.Equal(1, program.ExitCode);
        Assert.Contains(" Failed to kill AppMonitor: ", File.ReadAllText(Path.Combine(dir, @"c:\CustomActionsLog.txt")));
    }
}
