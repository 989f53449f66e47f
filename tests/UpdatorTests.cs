/*
 * Runs the built service under mono-service in a fresh temporary folder. The tests check its log,
 * its console output and the files it leaves behind. WriteInfo builds the XML files the service
 * reads. RunService starts the host, waits a fixed number of seconds, and then terminates it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using com.obrefen.mivatia.beautywall.core;
using Xunit;

namespace UpdatingUpdator.Tests
{
    public class UpdatorTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own empty folder.
        /// </summary>
        private readonly string mainFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        internal static void WriteInfo(string file, string version, string updateFolder = "")
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // The element names match UpdateInfo's properties, so XmlSerializer reads these files
            // back.
            File.WriteAllText(file, "<UpdateInfo><Version>" + version + "</Version><UpdateFolder>" + updateFolder + "</UpdateFolder></UpdateInfo>");
        }

        // Runs the built service under its host, mono-service, in the main folder (MainFolderPath is .\),
        // and ends it with SIGTERM. Returns what it printed.
        private string RunService(int seconds)
        {
            Directory.CreateDirectory(mainFolder);
            // --no-daemon keeps the host in the foreground so its output can be redirected.
            // -l:lock names a lock file inside the working folder.
            var start = new ProcessStartInfo("mono-service", "--no-daemon -l:lock " + typeof(Updator).Assembly.Location)
                {WorkingDirectory = mainFolder, UseShellExecute = false, RedirectStandardOutput = true};
            using (var service = Process.Start(start))
            {
                // Reading starts before the sleep, so a full output pipe cannot stall the service.
                var console = service.StandardOutput.ReadToEndAsync();
                Thread.Sleep(seconds * 1000);
                // SIGTERM lets the host stop the service normally, which is what produces the
                // "Service stopped" log line.
                Process.Start("kill", "-TERM " + service.Id).WaitForExit();
                return console.Result;
            }
        }

        [Theory]
        [InlineData(null, "The file doesn't exist")]
        [InlineData("x", "ERROR")]
        [InlineData("1.1", "Starting Service")]
        public void StartedServiceChecksEveryFiveSecondsAndStops(string version, string checkLog)
        {
            WriteInfo(Path.Combine(mainFolder, Standard.ServiceFolder, Standard.InfoFilename), "1.0");
            // With no UpdateAt.xml the service logs a missing file. A version of "x" leads to an
            // error, and "1.1" leads to a start.
            if (version != null)
                WriteInfo(Path.Combine(mainFolder, Standard.UpdateAtFilename), version, "update1");
            RunService(18);

            var log = File.ReadAllText(Path.Combine(mainFolder, Standard.LogEventLogName + ".log"));
            Assert.Contains(Standard.LogEventLogName + " started.", log);
            Assert.Contains(checkLog, log);
            // Within 18 seconds a five-second check runs several times, so more than one "Service
            // Updater" line is expected.
            Assert.True(log.Split('\n').Count(line => line.Contains("Service Updater")) > 1);
            Assert.Contains("Service stopped", log);
        }

        [Fact]
        public void NewerUpdateIsInstalledAroundAStopAndAStart()
        {
            var serviceFolder = Path.Combine(mainFolder, Standard.ServiceFolder);
            var updateServiceFolder = Path.Combine(mainFolder, "update1", Standard.ServiceFolder);
            WriteInfo(Path.Combine(serviceFolder, Standard.InfoFilename), "1.0");
            File.WriteAllText(Path.Combine(serviceFolder, "old.txt"), "");
            WriteInfo(Path.Combine(mainFolder, Standard.UpdateAtFilename), "1.1", "update1");
            // The nested file's content is irrelevant. WriteInfo is used here only because it
            // creates the folders.
            WriteInfo(Path.Combine(updateServiceFolder, "sub", "deep.txt"), "");
            WriteInfo(Path.Combine(updateServiceFolder, Standard.InfoFilename), "1.1");

            var console = RunService(14);

            // Paths are made relative and sorted ordinally, so the comparison does not depend on
            // directory enumeration order.
            var installed = Directory.GetFiles(serviceFolder, "*", SearchOption.AllDirectories)
                .Select(file => file.Substring(serviceFolder.Length + 1)).OrderBy(name => name, StringComparer.Ordinal);
            // old.txt must be gone, which shows the service folder was emptied before the copy.
            Assert.Equal(new[] {Standard.InfoFilename, Path.Combine("sub", "deep.txt")}, installed);
            Assert.False(Directory.Exists(Path.Combine(mainFolder, "update1")));
            // The stop must come before the start, and both must be the last lines printed.
            Assert.EndsWith("Service UpdateService stopped\nService UpdateService started\n", console);
        }
    }
}
