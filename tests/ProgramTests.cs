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
        var log = File.ReadAllText(Path.Combine(dir, @"c:\CustomActionsLog.txt"));
        var lines = log.Replace("\r", "").Split('\n');
        Assert.Contains(lines, l => l.Contains(" Starting "));
        Assert.Contains("first", lines);
        Assert.Contains("second arg", lines);
        Assert.Equal(2, Array.FindAll(lines, l => l.EndsWith(" Killing AppMonitor")).Length);
        Assert.Single(lines, l => l.EndsWith(" Killing NavSuiteApplication"));
        Assert.Contains(lines, l => l.Contains(" Ending "));
    }
}
