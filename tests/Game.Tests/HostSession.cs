using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Game.Tests
{
    // One run of the host program (host/), driven line by line through its standard input as a player would.
    public sealed class HostSession : IDisposable
    {
        /// <summary>
        /// The limit applies to each line read, not to a whole Send, so a long command is fine as
        /// long as the host keeps printing.
        /// </summary>
        static readonly TimeSpan Silence = TimeSpan.FromSeconds(120);
        /// <summary>
        /// Shared by all sessions and bumped with Interlocked, so each mark is unique even when
        /// tests run in parallel.
        /// </summary>
        static int sentinel;
        readonly Process process;
        readonly StringBuilder all = new StringBuilder();
        public readonly string DataPath;

        public HostSession(string dataPath = null, int seed = 1, params string[] options)
        {
            DataPath = dataPath ?? NewDataPath();
            // The host must be built in the same configuration as this test assembly, since the
            // folder name is taken from it.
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
            // Stderr goes only into the log, never into what Send returns. The lock is needed
            // because this handler runs on another thread than Send.
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (all) all.AppendLine("stderr: " + e.Data); };
            process.BeginErrorReadLine();
        }

        public static string NewDataPath()
        {
            string path = Path.Combine(Path.GetTempPath(), "dino-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        // Sends the commands and returns what the host printed for them; a host silent for 120 s is killed and fails the test.
        public string Send(params string[] commands)
        {
            // The host is expected to echo every input line as "> " plus the line. The echo of
            // this mark ends the read, and the counter keeps an echo from an earlier Send from
            // matching.
            string mark = "frames 0 #" + System.Threading.Interlocked.Increment(ref sentinel);
            foreach (string c in commands) process.StandardInput.WriteLine(c);
            process.StandardInput.WriteLine(mark);
            process.StandardInput.Flush();
            var output = new StringBuilder();
            string line;
            while ((line = ReadLine()) != null)
            {
                lock (all) all.AppendLine(line);
                if (line == "> " + mark) return output.ToString();
                output.AppendLine(line);
            }
            // A null line means the host closed its output. Whatever was read so far is returned
            // without the mark.
            return output.ToString();
        }

        string ReadLine()
        {
            Task<string> read = process.StandardOutput.ReadLineAsync();
            if (read.Wait(Silence)) return read.Result;
            // Kill(true) takes down the whole process tree started by dotnet. The pending read is
            // then abandoned.
            process.Kill(true);
            string[] log = Log.Split('\n');
            throw new Xunit.Sdk.XunitException("the host printed nothing for " + Silence.TotalSeconds + " s; its last lines:\n" + string.Join("\n", log.Skip(Math.Max(0, log.Length - 200))));
        }

        // Plays until the game reaches the lobby after loading.
        public string ToLobby()
        {
            string output = "";
            // At most 20 steps of one second. Each check sends an extra "state" whose output is
            // not returned. Reaching the limit does not fail; callers assert the state themselves.
            for (int i = 0; i < 20 && State("state") != "READY"; i++) output += Send("seconds 1");
            return output;
        }

        // From the lobby (closing an update notice) into play.
        public void ToPlay()
        {
            ToLobby();
            if (State("popup") == "EVENT") Send("call GameManager GameManager.Close_PopEvent");
            Send("call UI Canvas/Page_Start StartManager.Button_Start");
            for (int i = 0; i < 100 && State("state") != "PLAY"; i++) Send("frames 3");
            Assert.Equal("PLAY", State("state"));
        }

        // Presses the move stick towards (x, z) from the `state` output: up is where the camera looks (yaw 360 - camera angle).
        public void Steer(string state, float x, float z)
        {
            Vec p = V(Value(state, "position"));
            // The bearing is clockwise from +z towards +x, plus the camera angle, minus 360.
            // Target straight along +z with camera 90: 0 + 90 − 360 = −270°, so the stick is "60.0
            // 0.0".
            double a = (Math.Atan2(x - p.X, z - p.Z) * 180 / Math.PI + F(Value(state, "camera")) - 360) * Math.PI / 180;
            // The invariant culture keeps the decimal point a dot whatever the machine's locale.
            Send(string.Format(CultureInfo.InvariantCulture, "stick {0:0.0} {1:0.0}", 60 * Math.Sin(a), 60 * Math.Cos(a)));
        }

        // The value of one `key: value` line of the `state` command.
        public string State(string key)
        {
            return Value(Send("state"), key);
        }

        public static string Value(string output, string key)
        {
            // Multiline makes ^ and $ match per line, and the first match wins. Trim drops the \r
            // that a "\r\n" line ending leaves before $.
            Match m = Regex.Match(output, "^" + Regex.Escape(key) + ": (.*)$", RegexOptions.Multiline);
            return m.Success ? m.Groups[1].Value.Trim() : null;
        }

        // A number from the output: a `key: value` line, or the text of a UI path ending in key ("1,234" reads 1234).
        public static double Num(string output, string key)
        {
            // (^|/) also matches the end of a UI path, as in "Panel_Currency/Txt_Coin: 1,000".
            // Commas are taken as thousands separators and removed.
            Match m = Regex.Match(output, "(^|/)" + Regex.Escape(key) + @": ([-\d,.]+)", RegexOptions.Multiline);
            Assert.True(m.Success, "no " + key + " in:\n" + output);
            return double.Parse(m.Groups[2].Value.Replace(",", ""), CultureInfo.InvariantCulture);
        }

        public long Number(string key) { return (long)Math.Round(Num(Send("state"), key)); }

        public static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        public sealed class Vec { public float X, Y, Z; }

        // "(x, y, z)" or "(x, y)"
        public static Vec V(string s)
        {
            // Parts are split on ", ", so a value with fewer than two parts throws.
            string[] p = s.Trim('(', ')').Split(", ");
            return new Vec { X = F(p[0]), Y = F(p[1]), Z = p.Length > 2 ? F(p[2]) : 0f };
        }

        // The distance on the ground (x, z).
        public static float Dist(Vec a, Vec b) { return (float)Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Z - b.Z) * (a.Z - b.Z)); }

        // A data folder from a first run whose PlayerPrefs "VersionString" is then made older, as after an update:
        // the next run's update notice gives 100 jewels.
        public static string OlderVersion()
        {
            string data = NewDataPath();
            // Disposing closes the first run and waits for it to exit before its PlayerPrefs are
            // edited.
            using (var first = new HostSession(data)) first.ToLobby();
            SetVersion(data, "0.0.9");
            return data;
        }

        // Writes the version string into the data folder's PlayerPrefs; returns the one it held.
        public static string SetVersion(string data, string version)
        {
            string file = Path.Combine(data, "playerprefs.json");
            // This throws if the file or its "Strings" object is missing.
            JsonNode prefs = JsonNode.Parse(File.ReadAllText(file));
            string old = (string)prefs["Strings"]["VersionString"];
            prefs["Strings"]["VersionString"] = version;
            File.WriteAllText(file, prefs.ToJsonString());
            return old;
        }

        public string Log { get { lock (all) return all.ToString(); } }

        public void Dispose()
        {
            try
            {
                process.StandardInput.Close();
                // Closing stdin lets the host end by itself. It is killed after 10 s, and an
                // InvalidOperationException from these calls is ignored so the process is always
                // disposed.
                if (!process.WaitForExit(10000)) process.Kill(true);
            }
            catch (InvalidOperationException) { }
            process.Dispose();
        }

        static string Configuration()
        {
            // "…/bin/Debug/net10.0/" becomes "…/bin/Debug/net10.0", whose parent's name is
            // "Debug".
            string dir = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            return Path.GetFileName(Path.GetDirectoryName(dir));
        }

        static string RepoRoot()
        {
            // Walks up from the test output folder to the folder that holds Game.sln. Without one,
            // GetDirectoryName reaches null and Path.Combine throws.
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
