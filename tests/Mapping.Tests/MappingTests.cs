/*
 * Tests HL7Rules against a private copy of DicomServer.db. Each test instance copies the database
 * into a GUID-named temp folder and makes it DBService's current database, then loads either the
 * shipped built_in_mapping.HL7KIT or a small rules file written by the test. Inbound tests parse a
 * message, select the inbound rules for its event and let ProceedMessage write rows. Outbound
 * tests select outbound rules and let BuildMessage compose text from rows, which is parsed again
 * to check fields. Tests that create tables call LoadCurrentDBService again after the CREATE
 * TABLE, and the assembly attribute makes the tests run one at a time.
 */
using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using DAL;
using HL7Library;
using HL7MAPPING;
using IHL7;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mapping.Tests
{
    // HL7Rules as HL7Service calls it, on a copy of the built-in database and the shipped rules file.
    public class MappingTests
    {
        /// <summary>
        /// The test output folder, which provides the database, the shipped rules file and the
        /// flavor data for parsing.
        /// </summary>
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        const string Adt =
            "MSH|^~\\&|SENDER|SFAC|RECEIVER|RFAC|20240101120000||ADT^A01|MSG00001|P|2.5.1\r" +
            "EVN|A01|20240101120000\r" +
            "PID|1||12345^^^HOSP^MR||DOE^JOHN||19700102|M\r" +
            "PV1|1|I|WARD^101||||SMITH^ANN\r";

        readonly string _conn;

        public MappingTests()
        {
            // A fresh copy per test instance, so rows written by one test never reach another.
            string dir = Path.Combine(Path.GetTempPath(), "map" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string db = Path.Combine(dir, "DicomServer.db");
            File.Copy(Path.Combine(Folder, "DicomServer.db"), db);
            _conn = "Data Source=" + db + "; Version=3;";
            // Every later DBService call in the test goes to this copy.
            DBService.LoadCurrentDBService(_conn, "SQLite", true);
        }

        static IMessage Read(string text)
        {
            // Passes the output folder as the flavor folder, so parsing and
            // WriteMessageStructureToXML use the same definitions.
            IMessage msg = FlavorFactory.CreateFlavor(Folder, ".251", "\r").CreateMessage();
            msg.Read(text);
            return msg;
        }

        /// <summary>
        /// err is passed by ref and must come back empty, so a rules file that fails to load stops
        /// the test here and not in a later mapping step.
        /// </summary>
        HL7Rules LoadRules(string path)
        {
            HL7Rules rules = new HL7Rules(_conn);
            string err = "";
            rules.ReloadRulesFromXML(path, ref err);
            Assert.Equal("", err);
            return rules;
        }

        // As MappingMessageProcessor.Process maps one inbound message with the default rules.
        static bool MapInbound(HL7Rules rules, string text, ref string err)
        {
            IMessage msg = Read(text);
            // The event key is the message type without ^; for example ADT^A01 becomes ADTA01, the
            // element name under Inbound in the rules file.
            string ett = msg.GetMessageType().Replace("^", "");
            rules.ReadRulesFromLoadedXML(RulesDirection.Inbound, ett);
            Assert.True(rules.IsRulesDefined() && rules.Enabled);
            // Passes the XML form, the original text and the key; the text is what ends up in
            // message_text. It returns false and fills err when mapping fails.
            return rules.ProceedMessage(msg.WriteXML(), false, text, ett, "\r", false, ref err);
        }

        [Fact]
        public void AdtA01IsMappedIntoPatientAndVisitRowsAndQueued()
        {
            string err = "";
            Assert.True(MapInbound(LoadRules(Path.Combine(Folder, "built_in_mapping.HL7KIT")), Adt, ref err), err);

            DataRow pat = DBService.GetAllDataFromTable("ADT_PATIENT").Rows[0];
            Assert.Equal("12345", pat["patient_id"]);
            Assert.Equal("DOE", pat["family_name"]);
            Assert.Equal("JOHN", pat["given_name"]);
            // The eight-digit PID-7 value is stored as a date that converts back to the same day.
            Assert.Equal(new DateTime(1970, 1, 2), Convert.ToDateTime(pat["birth_date"]));
            Assert.Equal("M", pat["sex"]);
            Assert.Equal(Adt, pat["message_text"]);

            DataTable visits = DBService.GetAllDataFromTable("ADT_VISIT");
            Assert.Single(visits.Rows);
            // The visit row points at the patient row through patient_uid.
            Assert.Equal(pat["patient_uid"].ToString(), visits.Rows[0]["patient_uid"].ToString());
            Assert.Equal("I", visits.Rows[0]["patient_class"]);
            // Components stay joined with ^ in a single column: PV1-3 and PV1-7 are stored whole.
            Assert.Equal("WARD^101", visits.Rows[0]["assigned_location"]);
            Assert.Equal("SMITH^ANN", visits.Rows[0]["attending_doctor"]);

            DataRow que = DBService.GetAllDataFromTable("HL7_QUEUE").Rows[0];
            // Trimmed before comparing, so trailing spaces in the stored event type do not matter.
            Assert.Equal("ADTA01", que["que_event_type"].ToString().Trim());
            // The queue row's start value is the new patient_uid, which the outbound test passes
            // to BuildMessage.
            Assert.Equal(pat["patient_uid"].ToString(), que["que_start_value"].ToString());
        }

        [Fact]
        public void OutboundAdtA01IsBuiltFromTheRows()
        {
            HL7Rules rules = LoadRules(Path.Combine(Folder, "built_in_mapping.HL7KIT"));
            string text = "", err = "";
            Assert.True(MapInbound(rules, Adt, ref err), err);
            DataRow que = DBService.GetAllDataFromTable("HL7_QUEUE").Rows[0];

            // As MappingMessageCreator.Create builds the message of a queue row.
            rules.ReadRulesFromLoadedXML(RulesDirection.Outbound, "ADTA01");
            // ADT_PATIENT as the start table means BuildMessage's key is a patient_uid.
            Assert.Equal("ADT_PATIENT", rules.StartTable);
            // Of these header values only Q1 is checked later, where it appears as the control id
            // in MSH field 10.
            ExecuteConfiguration conf = new ExecuteConfiguration("^~\\&", "HL7SERVICE", "FAC", "RECV", "RFAC",
                "False", "ADT^A01", "Q1", "", "2.5.1", "", "");
            // The message structure for ADTA01 gives BuildMessage the segment layout to fill.
            string structure = FlavorFactory.CreateFlavor(Folder, ".251", "\r").CreateMessage().WriteMessageStructureToXML("ADTA01");
            Assert.True(rules.BuildMessage(Convert.ToInt64(que["que_start_value"]), structure, "\r", ref text, conf, ref err), err);

            IMessage msg = Read(text);
            Assert.Equal("ADT^A01", msg.GetMessageType());
            Assert.Equal("MSH", msg.ReadFirstSegm());
            // ReadFieldValue reads fields of the segment most recently returned by ReadFirstSegm
            // or ReadNextSegment.
            Assert.Equal("Q1", msg.ReadFieldValue(10));
            Assert.Equal("EVN", msg.ReadNextSegment());
            Assert.Equal("A01", msg.ReadFieldValue(1));
            Assert.Equal("PID", msg.ReadNextSegment());
            Assert.Equal("12345", msg.ReadFieldValue(3));
            Assert.Equal("DOE^JOHN", msg.ReadFieldValue(5));
            // StartsWith allows the built date to carry a time part after the eight date digits.
            Assert.StartsWith("19700102", msg.ReadFieldValue(7));
            Assert.Equal("PV1", msg.ReadNextSegment());
            Assert.Equal("WARD^101", msg.ReadFieldValue(3));
            Assert.Equal("SMITH^ANN", msg.ReadFieldValue(7));
        }

        [Fact]
        public void RulesInsideAGroupWriteARowPerSegmentInOneTransaction()
        {
            // The CHECK constraint makes the database refuse a row whose value is BAD, so the
            // rollback case below fails on its second insert only.
            DBService.ExecuteQuery("CREATE TABLE ORU_RESULT(id INTEGER PRIMARY KEY AUTOINCREMENT, code varchar(20), value varchar(20) CHECK (value <> 'BAD'))", false);
            DBService.LoadCurrentDBService(_conn, "SQLite", true);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".HL7KIT");
            // Both rules are under the RESULTS alias on OBX, so each OBX occurrence gives one
            // ORU_RESULT row with OBX-3 in code and OBX-5 in value.
            File.WriteAllText(path, "<RULES><Inbound><ORUR01>" +
                "<Rule MsgAlias='RESULTS' MsgSegment='OBX' MsgField='ObservationIdentifier' SeqNum='3' TblName='ORU_RESULT' TblField='code' />" +
                "<Rule MsgAlias='RESULTS' MsgSegment='OBX' MsgField='ObservationValue' SeqNum='5' TblName='ORU_RESULT' TblField='value' />" +
                "</ORUR01></Inbound><Outbound /></RULES>");
            HL7Rules rules = LoadRules(path);
            const string Oru = "MSH|^~\\&|LAB|LFAC|HIS|HFAC|20240101120000||ORU^R01|MSG2|P|2.5.1\rPID|1||12345\rOBR|1||A1\r";
            string err = "";

            // Two OBX segments give two rows, stored in segment order.
            Assert.True(MapInbound(rules, Oru + "OBX|1|ST|GLU||5.5\rOBX|2|ST|NA||140\r", ref err), err);
            DataTable res = DBService.GetAllDataFromTable("ORU_RESULT");
            Assert.Equal(2, res.Rows.Count);
            // Rows[0] is the first OBX (GLU, 5.5) and Rows[1] the second (NA, 140).
            Assert.Equal("GLU", res.Rows[0]["code"]);
            Assert.Equal("5.5", res.Rows[0]["value"]);
            Assert.Equal("NA", res.Rows[1]["code"]);
            Assert.Equal("140", res.Rows[1]["value"]);

            // A row that the database refuses rolls back the rows of the same message before it.
            Assert.False(MapInbound(rules, Oru + "OBX|1|ST|GLU||6.1\rOBX|2|ST|NA||BAD\r", ref err));
            // err names the statement the database refused.
            Assert.Contains("INSERT INTO ORU_RESULT", err);
            // Still only the two rows from the first message; the accepted GLU 6.1 row of the
            // failed message was not kept.
            Assert.Equal(2, DBService.GetAllDataFromTable("ORU_RESULT").Rows.Count);
        }

        [Fact]
        public void ReloadEventsListsAnAddedEventOnce()
        {
            HL7Rules rules = LoadRules(Path.Combine(Folder, "built_in_mapping.HL7KIT"));
            // Adds an inbound ADTA04 entry to the loaded XML without touching the file. After
            // ReloadEvents, the expected list holds it once, between two ADTA01 entries.
            rules.SaveRulesToLoadedXML(RulesDirection.Inbound, "ADTA04", false);
            rules.ReloadEvents();
            Assert.Equal(new[] { "ADTA01", "ADTA04", "ADTA01" }, rules.Events.ConvertAll(e => e.EventType));
        }

        [Fact]
        public void BirthDateOfOnlyAYearIsMapped()
        {
            string err = "";
            // A year-only birth date maps to the first day of that year.
            Assert.True(MapInbound(LoadRules(Path.Combine(Folder, "built_in_mapping.HL7KIT")), Adt.Replace("19700102", "1970"), ref err), err);
            Assert.Equal(new DateTime(1970, 1, 1), Convert.ToDateTime(DBService.GetAllDataFromTable("ADT_PATIENT").Rows[0]["birth_date"]));
        }

        [Fact]
        public async Task ATableReferencingItselfIsMapped()
        {
            // prev_id refers back to ADT_NOTE itself; the rule fills only sex, from PID-8.
            DBService.ExecuteQuery("CREATE TABLE ADT_NOTE(id INTEGER PRIMARY KEY AUTOINCREMENT, prev_id INTEGER REFERENCES ADT_NOTE(id), sex varchar(1))", false);
            DBService.LoadCurrentDBService(_conn, "SQLite", true);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".HL7KIT");
            File.WriteAllText(path, "<RULES><Inbound><ADTA01>" +
                "<Rule MsgAlias='' MsgSegment='PID' MsgField='AdministrativeSex' SeqNum='8' TblName='ADT_NOTE' TblField='sex' />" +
                "</ADTA01></Inbound><Outbound /></RULES>");
            HL7Rules rules = LoadRules(path);
            string err = "";
            // The mapping runs on a worker task and races a 30-second delay, so a mapping that
            // never returns fails the test instead of hanging the run.
            Task<bool> map = Task.Run(() => MapInbound(rules, Adt, ref err));
            // WhenAny returns the task that finished first; it must be the mapping, not the delay.
            Assert.Same(map, await Task.WhenAny(map, Task.Delay(30000)));
            Assert.True(await map, err);
            Assert.Equal("M", DBService.GetAllDataFromTable("ADT_NOTE").Rows[0]["sex"]);
        }

        [Fact]
        public void OutboundOruIsBuiltFromAnOrderAndItsResults()
        {
            // The varbinary columns are never filled, so they hold database nulls when the message
            // is built.
            DBService.ExecuteQuery("CREATE TABLE ORU_ORDER(id INTEGER PRIMARY KEY AUTOINCREMENT, placer varchar(20), scan varbinary(10))", false);
            DBService.ExecuteQuery("CREATE TABLE ORU_OBS(id INTEGER PRIMARY KEY AUTOINCREMENT, order_id INTEGER REFERENCES ORU_ORDER(id), code varchar(20), txt varchar(20), value varchar(20), chart varbinary(10))", false);
            DBService.ExecuteQuery("INSERT INTO ORU_ORDER(placer) VALUES ('P1')", false);
            // Both results belong to order 1, the only ORU_ORDER row.
            DBService.ExecuteQuery("INSERT INTO ORU_OBS(order_id, code, txt, value) VALUES (1, 'GLU', 'Glucose', '5.5'), (1, 'NA', 'Sodium', '140')", false);
            DBService.LoadCurrentDBService(_conn, "SQLite", true);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".HL7KIT");
            // Starting from ORU_ORDER by id, OBR-2 takes the placer. Components 1 and 2 of OBX-3
            // take code and txt, and OBX-5 takes value.
            File.WriteAllText(path, "<RULES><Inbound /><Outbound><ORUR01 StartTable='ORU_ORDER' StartField='id'>" +
                "<Rule MsgAlias='RESULTS' MsgSegment='OBR' MsgField='PlacerOrderNumber' SeqNum='2' TblName='ORU_ORDER' TblField='placer' />" +
                "<Rule MsgAlias='RESULTS' MsgSegment='OBX' MsgField='ObservationIdentifier' SeqNum='3' Component='1' TblName='ORU_OBS' TblField='code' />" +
                "<Rule MsgAlias='RESULTS' MsgSegment='OBX' MsgField='ObservationIdentifier' SeqNum='3' Component='2' TblName='ORU_OBS' TblField='txt' />" +
                "<Rule MsgAlias='RESULTS' MsgSegment='OBX' MsgField='ObservationValue' SeqNum='5' TblName='ORU_OBS' TblField='value' />" +
                "</ORUR01></Outbound></RULES>");
            HL7Rules rules = LoadRules(path);
            rules.ReadRulesFromLoadedXML(RulesDirection.Outbound, "ORUR01");
            ExecuteConfiguration conf = new ExecuteConfiguration("^~\\&", "HL7SERVICE", "FAC", "RECV", "RFAC",
                "False", "ORU^R01", "Q1", "", "2.5.1", "", "");
            string structure = FlavorFactory.CreateFlavor(Folder, ".251", "\r").CreateMessage().WriteMessageStructureToXML("ORUR01");
            string text = "", err = "";

            // The binary columns hold database nulls; the second result's composed OBX-3 goes
            // into a segment of its own.
            Assert.True(rules.BuildMessage(1, structure, "\r", ref text, conf, ref err), err);
            Assert.Contains("\rOBR||P1|", text);
            // Example: the GLU row builds OBX-3 as GLU^Glucose and OBX-5 as 5.5, with the fields
            // in between left empty.
            Assert.Contains("\rOBX|||GLU^Glucose||5.5|", text);
            Assert.Contains("\rOBX|||NA^Sodium||140|", text);
        }
    }
}
