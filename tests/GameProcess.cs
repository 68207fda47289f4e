/*
 * Runs the game as a child dotnet process with redirected standard input and output, so a test can
 * type commands and read what it prints. A background reader appends every output line to a shared
 * buffer under a lock. The wait methods poll that buffer until the text appears or a deadline
 * passes, then throw with everything written so far.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

/// <summary>A program of the README started as a process, typed to and read from.</summary>
sealed class GameProcess : IDisposable {
    readonly Process process;
    /// <summary>
    /// Written from the process's output callback while test code reads it, so both sides lock on
    /// it.
    /// </summary>
    readonly StringBuilder output = new StringBuilder();

    public GameProcess(string program, string masterServerDir) {
        var start = new ProcessStartInfo("dotnet") {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "MinefieldVS.dll"));
        start.ArgumentList.Add(program);
        // Server and clients given the same directory find each other through it, which
        // MultiplayerTests relies on.
        start.Environment["UNITY_MASTER_SERVER_DIR"] = masterServerDir;
        process = Process.Start(start);
        process.OutputDataReceived += (s, e) => {
            lock (output)
                output.AppendLine(e.Data);
        };
        // Without this call the output event never fires and Output stays empty.
        process.BeginOutputReadLine();
    }

    public string Output {
        get {
            lock (output)
                return output.ToString();
        }
    }

    public void Type(string command) {
        process.StandardInput.WriteLine(command);
    }

    /// <summary>Types "screen" until the printed screen holds the text; returns that screen.</summary>
    public string WaitForScreen(string text, int seconds = 30) {
        for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end;) {
            // The length taken before typing marks where the output of this request can start.
            int from = Output.Length;
            Type("screen");
            Thread.Sleep(400);
            string all = Output;
            int at = all.LastIndexOf("==== screen", StringComparison.Ordinal);
            // The header must sit at or after that mark, and the clickable list must follow it, so
            // an older screen or one still being written is rejected and requested again.
            if (at >= from && all.IndexOf("clickable:", at, StringComparison.Ordinal) > 0 && all.IndexOf(text, at, StringComparison.Ordinal) > 0)
                return all.Substring(at);
        }
        throw new TimeoutException("no screen with \"" + text + "\"; the program wrote:\n" + Output);
    }

    public void WaitForLog(string text, int seconds = 30) {
        for (DateTime end = DateTime.Now.AddSeconds(seconds); !Output.Contains(text); Thread.Sleep(100))
            if (DateTime.Now > end)
                throw new TimeoutException("no \"" + text + "\"; the program wrote:\n" + Output);
    }

    public void Dispose() {
        if (!process.HasExited)
            process.Kill();
        process.Dispose();
    }
}
