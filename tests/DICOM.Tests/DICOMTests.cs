/*
 * Two end-to-end tests that run against external dcmtk tools. The first builds DICOM files with
 * dump2dcm and points a copied DICOMMapper configuration and SQLite database at a temp folder. It
 * queues DICOM_FILES rows and lets a DICOMMapperThread map them. The second sends C-ECHO through
 * Echo.SendEcho, first to a running storescp and then to a port where nothing listens. FreePort
 * and Run are the shared helpers, and the assembly attribute makes the tests in this assembly run
 * one at a time.
 */
using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DAL;
using DICOMHandler;
using HL7Service;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DICOM.Tests
{
    public class DICOMTests
    {
        /// <summary>
        /// Binding port 0 lets the OS pick an unused loopback port, which is read back and
        /// released. The port is free when returned but not reserved, so another process could
        /// still take it before it is used.
        /// </summary>
        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Starts the tool directly, without a shell, so it is found through PATH. It blocks until
        /// the tool exits and fails the test on any nonzero exit code.
        /// </summary>
        static void Run(string file, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false }))
            {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        // A DICOM file made by dcmtk's dump2dcm from text (+ti: implicit VR little endian).
        static void MakeDicom(string path, string sopClass, bool implicitVR)
        {
            // The text input for dump2dcm goes next to the target. It holds the SOP class,
            // instance UID, modality, patient name, ID, birth date and sex, plus an
            // undefined-length sequence with one item holding a single element, closed by item and
            // sequence delimiters.
            File.WriteAllText(path + ".txt",
                "(0008,0016) UI [" + sopClass + "]\n(0008,0018) UI [1.2.3.4]\n" +
                "(0008,0060) CS [OT]\n(0010,0010) PN [Doe^John]\n(0010,0020) LO [P123]\n(0010,0030) DA [19700215]\n(0010,0040) CS [M]\n" +
                "(0040,0275) SQ (Sequence with undefined length)\n(fffe,e000) na (Item with undefined length)\n" +
                "(0040,1001) SH [RP1]\n(fffe,e00d) na (ItemDelimitationItem)\n(fffe,e0dd) na (SequenceDelimitationItem)\n");
            // Both paths are quoted so a temp path with spaces stays one argument. +ti is added
            // only when implicitVR is true; otherwise dump2dcm's default encoding is used.
            Run("dump2dcm", (implicitVR ? "+ti " : "") + "\"" + path + ".txt\" \"" + path + "\"");
        }

        // S5: the service's DICOM thread, made as OnStart makes it, maps the new DICOM_FILES rows:
        // a file its definition matches into ADT_PATIENT (success), a missing file (file-not-exist),
        // a file no definition matches (rule-not-exists).
        [Fact]
        public void DicomMapperThreadMapsNewFiles()
        {
            // The trailing separator is needed because the lines below build paths by plain
            // concatenation, such as dir + "store" and dir + "DICOMMapper.exe".
            string dir = Path.Combine(Path.GetTempPath(), "dcm" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir + "store");
            // Copies the contents of the programs folder next to the test binaries, so the
            // configuration edits below change only this private copy.
            foreach (string f in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "programs")))
                File.Copy(f, dir + Path.GetFileName(f));
            // The connection string and the mapping file path are both redirected into the temp
            // folder, and Save writes them to disk so a later OpenExeConfiguration sees them.
            Configuration conf = ConfigurationManager.OpenExeConfiguration(dir + "DICOMMapper.exe");
            conf.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ConnectionString = "Data Source=" + dir + "DicomServer.db; Version=3;";
            conf.AppSettings.Settings["MappingXMLName"].Value = dir + "built_in_mapping.HL7KIT";
            conf.Save();

            // Two files that differ in SOP class UID and in VR encoding; the first is explicit VR
            // and the second implicit.
            MakeDicom(dir + "store/sc.dcm", "1.2.840.10008.5.1.4.1.1.7", false);
            MakeDicom(dir + "store/ct.dcm", "1.2.840.10008.5.1.4.1.1.2", true);
            // The test opens the same SQLite file the thread will use. root_dir is where rel_path
            // values are looked up, and mapping_state 0 marks a row as not yet mapped, which the
            // loop below waits on.
            DBService.LoadCurrentDBService("Data Source=" + dir + "DicomServer.db; Version=3;", "SQLite", false);
            DBService.UpdateCONFIGURATIONValue("root_dir", dir + "store", "");
            DBService.ExecuteQuery("INSERT INTO DICOM_FILES (mapping_state, rel_path) VALUES (0, 'sc.dcm'), (0, 'gone.dcm'), (0, 'ct.dcm')", false);

            // The thread gets a freshly opened Configuration, so it reads the saved edits, and dir
            // as its folder.
            DICOMMapperThread thread = new DICOMMapperThread(ConfigurationManager.OpenExeConfiguration(dir + "DICOMMapper.exe"), dir);
            thread.Start();
            DataTable files = null;
            // Polls every 200 ms for at most 100 rounds, about 20 seconds, until no row has
            // mapping_state 0. On timeout, files keeps the last snapshot and the assertion shows
            // what was left.
            for (int i = 0; i < 100; i++)
            {
                Thread.Sleep(200);
                files = DBService.GetAllDataFromTable("DICOM_FILES");
                if (files.Select("mapping_state = 0").Length == 0)
                    break;
            }
            // The thread is stopped before the assertions, so it does no more work while the
            // results are read.
            thread.Stop();

            // Sorted by file_id, the rows come back in insertion order. So "1", "4", "3" reads:
            // sc.dcm mapped, gone.dcm (never created) missing, ct.dcm matched by no definition.
            Assert.Equal(new[] { "1", "4", "3" }, Array.ConvertAll(files.Select("", "file_id"), r => r["mapping_state"].ToString()));
            // Only the matched file yields a patient row. Its PN value is split on ^ into family
            // and given name, giving "P123 Doe John M".
            DataRow patient = Assert.Single(DBService.GetAllDataFromTable("ADT_PATIENT").Select());
            Assert.Equal("P123 Doe John M", patient["patient_id"] + " " + patient["family_name"] + " " + patient["given_name"] + " " + patient["sex"]);
            // A value of 3 shows the mapper recorded the last file_id it handled, including the
            // two rows that failed.
            Assert.Equal("3", DBService.GetCONFIGURATIONValue("DM_DICOM_FILES_last_id", false));
        }

        // C5: C-ECHO to dcmtk's storescp answers "" and leaves the exchange in the log; a port where
        // nothing listens gives "Echo failed: ...".
        [Fact]
        public void EchoToStorescpAndToClosedPort()
        {
            // The same log path is passed to both SendEcho calls; each assertion reads it right
            // after its call.
            string log = Path.GetTempFileName();
            int port = FreePort();
            // The AE title given with -aet must match the called AE title passed to SendEcho
            // below.
            using (Process scp = Process.Start(new ProcessStartInfo("storescp", "-aet STORESCP " + port) { UseShellExecute = false }))
            {
                try
                {
                    // Waits up to 50 tries, 100 ms apart, for storescp to accept a TCP connection.
                    // A refused connect throws SocketException and is retried, and the first
                    // success breaks out.
                    for (int i = 0; i < 50; i++)
                    {
                        try { new TcpClient("127.0.0.1", port).Close(); break; }
                        catch (SocketException) { Thread.Sleep(100); }
                    }
                    // An empty string is the success result. The port fits in ushort because TCP
                    // ports never exceed 65535.
                    Assert.Equal("", Echo.SendEcho(log, "HL7", "STORESCP", "127.0.0.1", (ushort)port, 10));
                    Assert.Contains("Association released", File.ReadAllText(log));
                }
                finally
                {
                    // Kill sits in finally so a failed assertion does not leave storescp running.
                    scp.Kill();
                }
            }
            // A newly picked free port has no listener, so the association cannot be opened and
            // the log must record the error.
            string ret = Echo.SendEcho(log, "HL7", "STORESCP", "127.0.0.1", (ushort)FreePort(), 10);
            Assert.StartsWith("Echo failed: ", ret);
            Assert.Contains("Error", File.ReadAllText(log));
        }
    }
}
