using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Updater.Tests
{
    public class UpdaterTests
    {
        static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../"));
        static readonly string[] Files = { "BingoEXV.Win.exe.config", "DNQUtilities.dll", "BingoEXV.Win.exe", "Main.Module.dll", "BingoEXV.Module.Win.dll", "Model.xafml", "ModelAssembly.dll", "ModulesVersionInfo" };

        // Runs Updater.exe in a new folder of old files against a served folder of new ones, with a key on its input.
        static string Update(string missing, out string install, out string server)
        {
            install = Directory.CreateTempSubdirectory().FullName;
            server = Directory.CreateTempSubdirectory().FullName;
            foreach (string file in Files)
            {
                File.WriteAllText(Path.Combine(install, file), "old " + file);
                if (file != missing)
                    File.WriteAllText(Path.Combine(server, file), "new " + file);
            }
            File.Copy(Root + "stubs/BingoEXV.Win/bin/Debug/net48/BingoEXV.Win.exe", Path.Combine(server, "BingoEXV.Win.exe"), true);
            Process http = Process.Start(new ProcessStartInfo("python3", "-u -m http.server --bind 127.0.0.1 0") { WorkingDirectory = server, RedirectStandardOutput = true });
            var start = new ProcessStartInfo("mono", Root + "src/bin/Debug/net48/Updater.exe " + http.StandardOutput.ReadLine().Split('(', ')')[1]) { WorkingDirectory = install, RedirectStandardOutput = true, RedirectStandardInput = true };
            start.Environment["MONO_IOMAP"] = "all";
            Process updater = Process.Start(start);
            updater.StandardInput.Write("\n");
            updater.StandardInput.Close();
            string output = updater.StandardOutput.ReadToEnd();
            updater.WaitForExit();
            http.Kill();
            Assert.Equal(0, updater.ExitCode);
            Assert.Contains("BingoEXV.Win started in " + install, output);
            return output;
        }

        [Fact]
        public void UpdateKillsTheApplicationReplacesEachFileAndStartsIt()
        {
            string sleeper = Path.Combine(Directory.CreateTempSubdirectory().FullName, "BingoEXV.Win");
            File.Copy("/bin/sleep", sleeper);
            Process running = Process.Start(sleeper, "60");
            Update(null, out string install, out string server);
            Assert.True(running.WaitForExit(5000));
            foreach (string file in Files)
                Assert.Equal(File.ReadAllBytes(Path.Combine(server, file)), File.ReadAllBytes(Path.Combine(install, file)));
        }

        [Fact]
        public void FileMissingOnServerIsReportedAndTheUpdateGoesOn()
        {
            string output = Update("Model.xafml", out string install, out _);
            Assert.Contains("Phat sinh loi", output.Substring(output.IndexOf("Bat dau tai file Model.xafml")));
            Assert.Equal("new ModelAssembly.dll", File.ReadAllText(Path.Combine(install, "ModelAssembly.dll")));
            Assert.Equal("new ModulesVersionInfo", File.ReadAllText(Path.Combine(install, "ModulesVersionInfo")));
        }
    }
}
