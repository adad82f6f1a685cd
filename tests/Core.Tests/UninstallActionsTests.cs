/*
 * Runs the uninstall program under mono, as a separate process, in a temporary folder that holds a
 * copy of it and some stamped installed files. The test then checks that each file reaches the
 * shared backup folder with the same contents.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Core.Tests
{
    public class UninstallActionsTests
    {
        [Fact]
        public void ConfigsDefinitionsAndTemplatesAreBackedUp()
        {
            // An installed folder with some of the files; no service and no program of the suite runs.
            string folder = Path.Combine(Path.GetTempPath(), "u1-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "DICOMTemplates"));
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UninstallActions.exe");
            File.Copy(exe, Path.Combine(folder, Path.GetFileName(exe)));
            string stamp = Guid.NewGuid().ToString();
            // Each file holds a fresh GUID plus its name, so a match shows it was copied in this
            // run and not left by an earlier one.
            string[] files = { "HL7Service.exe.config", "hl7types.xml", "msgRules.251", "segDefs.251", "DicomServer.db", Path.Combine("DICOMTemplates", "MR.xml") };
            foreach (string f in files)
                File.WriteAllText(Path.Combine(folder, f), stamp + f);

            Process p = Process.Start(new ProcessStartInfo("mono", "UninstallActions.exe") { WorkingDirectory = folder, UseShellExecute = false });
            // The wait is capped at 60 seconds so a hung process fails the test.
            Assert.True(p.WaitForExit(60000));
            Assert.Equal(0, p.ExitCode);

            // The backup folder is shared under the common application data folder, and the test
            // leaves it in place.
            string backup = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DALVONEX", "HL7Backup");
            foreach (string f in files)
                Assert.Equal(stamp + f, File.ReadAllText(Path.Combine(backup, f)));
            Directory.Delete(folder, true);
        }
    }
}
