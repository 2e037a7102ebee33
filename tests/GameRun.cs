using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests {
    /// <summary>
    /// Runs the game as a player would: the program with host commands on standard input, in its
    /// own save folder.
    /// </summary>
    public class GameRun : IDisposable {
        // Boot, title, map select, "この駅ではじめる": the new game's GameForm.
        public const string NEW_GAME = "frames 700;tap 120 258;frames 30;tap 118 226;frames 30;key select;frames 100;";
        public readonly string saveDir_ = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        // The folder of the program run (Game.dll and res/); a test may point it at a copy.
        public string programDir_ = AppContext.BaseDirectory;

        public string Run(string commands, bool debug = false) {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(programDir_, "Game.dll")) {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            info.Environment["GAME_SAVE_DIR"] = saveDir_;
            info.Environment["GAME_DEBUG"] = debug ? "1" : "0";
            using (Process p = Process.Start(info)) {
                p.StandardInput.Write(commands.Replace(";", "\n") + "\nquit\n");
                p.StandardInput.Close();
                // what the program logs (its exceptions too) follows the output
                System.Text.StringBuilder log = new System.Text.StringBuilder();
                p.ErrorDataReceived += (s, e) => { lock (log) { log.Append(e.Data).Append('\n'); } };
                p.BeginErrorReadLine();
                string output = p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(120000)) {
                    p.Kill();
                }
                p.WaitForExit();
                lock (log) {
                    return output + log;
                }
            }
        }

        public void Dispose() {
            if (Directory.Exists(saveDir_)) {
                Directory.Delete(saveDir_, true);
            }
        }
    }
}
