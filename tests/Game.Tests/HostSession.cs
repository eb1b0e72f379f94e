using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // One run of the host program (host/), driven line by line through its standard input as a player would.
    public sealed class HostSession : IDisposable
    {
        static int sentinel;
        readonly Process process;
        readonly StringBuilder all = new StringBuilder();
        public readonly string DataPath;

        public HostSession(string dataPath = null, int seed = 1, params string[] options)
        {
            DataPath = dataPath ?? NewDataPath();
            string hostDll = Path.Combine(RepoRoot(), "host", "bin", Configuration(), "net10.0", "host.dll");
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8,
            };
            foreach (string a in new[] { hostDll, "--data", DataPath, "--seed", seed.ToString() }.Concat(options))
                info.ArgumentList.Add(a);
            process = Process.Start(info);
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (all) all.AppendLine("stderr: " + e.Data); };
            process.BeginErrorReadLine();
        }

        public static string NewDataPath()
        {
            string path = Path.Combine(Path.GetTempPath(), "dino-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        // Sends the commands and returns what the host printed for them.
        public string Send(params string[] commands)
        {
            string mark = "frames 0 #" + System.Threading.Interlocked.Increment(ref sentinel);
            foreach (string c in commands) process.StandardInput.WriteLine(c);
            process.StandardInput.WriteLine(mark);
            process.StandardInput.Flush();
            var output = new StringBuilder();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                lock (all) all.AppendLine(line);
                if (line == "> " + mark) return output.ToString();
                output.AppendLine(line);
            }
            return output.ToString();
        }

        // Plays until the game reaches the lobby after loading.
        public string ToLobby()
        {
            string output = "";
            for (int i = 0; i < 20 && State("state") != "READY"; i++) output += Send("seconds 1");
            return output;
        }

        // The value of one `key: value` line of the `state` command.
        public string State(string key)
        {
            return Value(Send("state"), key);
        }

        public static string Value(string output, string key)
        {
            Match m = Regex.Match(output, "^" + Regex.Escape(key) + ": (.*)$", RegexOptions.Multiline);
            return m.Success ? m.Groups[1].Value.Trim() : null;
        }

        public long Number(string key) { return (long)Math.Round(double.Parse(State(key), System.Globalization.CultureInfo.InvariantCulture)); }

        public string Log { get { lock (all) return all.ToString(); } }

        public void Dispose()
        {
            try
            {
                process.StandardInput.Close();
                if (!process.WaitForExit(10000)) process.Kill(true);
            }
            catch (InvalidOperationException) { }
            process.Dispose();
        }

        static string Configuration()
        {
            string dir = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            return Path.GetFileName(Path.GetDirectoryName(dir));
        }

        static string RepoRoot()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
