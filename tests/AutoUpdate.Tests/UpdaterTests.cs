/*
 * Checks the helpers an update uses: ending the main program in a folder, reading config.ini,
 * starting a program, unpacking the update zip and writing Startup back to 1. All tests share
 * config.ini in Constant.AppDir, which Dispose deletes after each test, and each test gets its own
 * temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using AutoUpdate.helper;
using Xunit;

namespace AutoUpdate.Tests
{
    // config.ini lives in Constant.AppDir, so these tests share it and run one after another.
    public class UpdaterTests : IDisposable
    {
        private readonly string configFile = Constant.AppDir + "config.ini";
        /// <summary>
        /// The folder ends with a separator because KillProcess.Clear joins it to the file name by
        /// plain concatenation.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public UpdaterTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            File.Delete(configFile);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Start_EndsTheMainAppInTheFolderAndReadsConfig()
        {
            // A copy of /bin/sleep named Main.exe has a main module path of exactly dir +
            // Main.exe, which is what Clear matches; left alone it would run for 60 seconds.
            File.Copy("/bin/sleep", dir + UseUpdating.MainApp_Val);
            using Process main = Process.Start(dir + UseUpdating.MainApp_Val, "60");
            File.WriteAllText(configFile, "Startup=2\nMainApp=Other.exe\n");

            KillProcess.Clear(dir, new string[] { UseUpdating.MainApp_Val, UseUpdating.JellyApp_Val });
            Dictionary<string, string> config = ConfigIni.GetConfig();

            // Clear already waited for the kill, so this returns at once unless the process was
            // not matched.
            Assert.True(main.WaitForExit(5000));
            Assert.Equal("2", config[UseUpdating.Startup_Key]);
            Assert.Equal("Other.exe", config[UseUpdating.MainApp_Key]);
        }

        [Fact]
        public void Start_WithoutConfigIni_GetConfigIsNull()
        {
            File.Delete(configFile);

            Assert.Null(ConfigIni.GetConfig());
        }

        [Fact]
        public void Launch_RunExeStartsTheProgram()
        {
            string script = dir + UseUpdating.MainApp_Val;
            File.WriteAllText(script, "#!/bin/sh\necho started > \"" + dir + "ran.txt\"\n");
            // Process.Start runs the file directly, so the script needs its shebang line and the
            // execute bit.
            File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            Tools.RunExe(script);

            // The script runs apart from the test, so the marker file is polled for up to 50 × 100
            // ms, five seconds in all.
            for (int i = 0; i < 50 && !File.Exists(dir + "ran.txt"); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(dir + "ran.txt"));
        }

        [Fact]
        public void Update_UnpacksTheZipAndSetsStartupBackToOne()
        {
            string zip = dir + "main.zip";
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry("data/level.txt").Open()))
                {
                    writer.Write("new level");
                }
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry("Main.exe").Open()))
                {
                    writer.Write("new main");
                }
            }
            string outDir = dir + "update/main";
            // The section header and note line have no '=', so GetConfig skips them and SetINI
            // must leave them in place, as the final line list asserts.
            File.WriteAllText(configFile, "[App]\nStartup=2\n; keep me\nMainApp=Main.exe\n");

            // outDir does not exist yet, and the nested entry data/level.txt checks that folders
            // inside the zip are kept.
            ZipClass.UnRarOrZipFile(zip, outDir);
            Dictionary<string, string> config = ConfigIni.GetConfig();
            config[UseUpdating.Startup_Key] = "1";
            ConfigIni.SetINI(config);

            Assert.Equal(2, FSO.GetAllFilesInDirectory(outDir).Count);
            Assert.Equal("new level", File.ReadAllText(outDir + "/data/level.txt"));
            Assert.Equal("new main", File.ReadAllText(outDir + "/Main.exe"));
            Assert.Equal(new[] { "[App]", "Startup=1", "; keep me", "MainApp=Main.exe" }, File.ReadAllLines(configFile));
            Assert.Equal("1", ConfigIni.GetConfig()[UseUpdating.Startup_Key]);
        }
    }
}
