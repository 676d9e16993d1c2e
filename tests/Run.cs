/*
 * Tests run one at a time, because they share static game state and redirect Console.Error. Run
 * starts the built player with dotnet, its data folder passed in PERSISTENT_DATA_PATH. It sends
 * the commands on standard input and returns stdout followed by stderr. A nonzero exit fails the
 * calling test.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the built console player on a data folder, types the commands, and returns what it printed.</summary>
public static class Run
{
    public static string NewFolder()
    {
        // Each call gets a new, unique temporary folder, so runs never share saved files.
        string dir = Path.Combine(Path.GetTempPath(), "cakegame-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Player(string commands, string folder = null)
    {
        string root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs", "Player"))) root = Path.GetDirectoryName(root);
        // The build configuration name is the parent of the output folder
        // (bin/<config>/<framework>).
        string config = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(root, "stubs", "Player", "bin", config, "net10.0", "Player.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["PERSISTENT_DATA_PATH"] = folder ?? NewFolder();
        using Process process = Process.Start(start);
        // Stderr is read asynchronously while stdout is read, so a full pipe on either cannot
        // block the player.
        var stderr = process.StandardError.ReadToEndAsync();
        // Semicolons separate commands; each becomes its own input line, and closing input ends
        // the session.
        process.StandardInput.Write(commands.Replace(";", "\n") + "\n");
        process.StandardInput.Close();
        string stdout = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        return stdout + stderr.Result;
    }
}
