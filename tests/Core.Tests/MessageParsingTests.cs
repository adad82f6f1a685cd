/*
 * Tests for the HL7 message library. Each test builds a flavor from definition files (".251"
 * suffix, carriage return as segment separator), reads message text into an IMessage and checks
 * segment walking, field and component access, round-trip output, XML output, and the errors
 * raised for text the rules refuse. Reading is stateful: ReadFirstSegm and ReadNextSegment move a
 * current segment, and ReadFieldValue, ReadComponentValue and the Put calls act on it, so the
 * order of calls in each test matters. Read creates a fresh flavor on every call.
 */
using System;
using System.IO;
using HL7Library;
using IHL7;
using Xunit;

namespace Core.Tests
{
    public class MessageParsingTests
    {
        // The shipped definition files are copied next to the test assembly.
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Each segment ends in \r, and several tests compare ToString against this exact text, so
        /// editing it changes those round-trip expectations.
        /// </summary>
        const string Adt =
            "MSH|^~\\&|SENDER|SFAC|RECEIVER|RFAC|20240101120000||ADT^A01|MSG00001|P|2.5.1\r" +
            "EVN|A01|20240101120000\r" +
            "PID|1||12345^^^HOSP^MR||DOE^JOHN^A||19700101|M|||1 MAIN ST^^TOWN^ST^12345\r" +
            "PV1|1|I|WARD^101^1\r";

        static IMessage Read(string text)
        {
            IMessage msg = FlavorFactory.CreateFlavor(Folder, ".251", "\r").CreateMessage();
            msg.Read(text);
            return msg;
        }

        [Fact]
        public void AdtA01IsParsedReadBackAndWrittenOut()
        {
            IMessage msg = Read(Adt);

            Assert.Equal("ADT^A01", msg.GetMessageType());
            Assert.Equal("MSH", msg.ReadFirstSegm());
            // MSH counts the field separator as field 1, so here field 9 is ADT^A01 and field 10
            // is MSG00001.
            Assert.Equal("MSG00001", msg.ReadFieldValue(10));
            Assert.Equal("EVN", msg.ReadNextSegment());
            Assert.Equal("PID", msg.ReadNextSegment());
            Assert.Equal("DOE^JOHN^A", msg.ReadFieldValue(5));
            // The third argument picks the component counted from 1: the second component of
            // DOE^JOHN^A is JOHN.
            Assert.Equal("JOHN", msg.ReadComponentValue(5, 1, 2, 0));
            Assert.Equal("PV1", msg.ReadNextSegment());
            // After the last segment the cursor gives an empty string instead of throwing.
            Assert.Equal("", msg.ReadNextSegment());
            Assert.Equal(Adt, msg.ToString());
            Assert.Contains("<PID", msg.WriteXML());
        }

        [Fact]
        public void SegmentsAfterABracketKeepTheirPlaceInTheStructure()
        {
            // The structure is written from the ADTA01 rule, so segments the message lacks (NK1,
            // PV2, AL1, DG1) appear too.
            string xml = Read(Adt).WriteMessageStructureToXML("ADTA01");
            string[] order = { "<MSH", "<EVN", "<PID", "<NK1", "<PV1", "<PV2", "<AL1", "<DG1" };
            int at = -1;
            foreach (string seg in order)
            {
                // Each segment must come after the one before it in rule order; the name is passed
                // so a failure shows which one.
                Assert.True(xml.IndexOf(seg) > at, seg);
                at = xml.IndexOf(seg);
            }
            // PV1 follows a bracket in the rule and must be written exactly once.
            Assert.Equal(xml.IndexOf("<PV1"), xml.LastIndexOf("<PV1"));
        }

        [Fact]
        public void GroupOfOruR01IsParsed()
        {
            string oru = "MSH|^~\\&|LAB|F|HIS|F|20240101||ORU^R01|M2|P|2.5.1\r" +
                         "PID|1||777^^^HOSP^MR||ROE^ANN\r" +
                         "OBR|1||F1|GLU^Glucose\rOBX|1|NM|GLU^Glucose||5.5|mmol/l\r" +
                         "OBR|2||F2|NA^Sodium\rOBX|1|NM|NA^Sodium||140|mmol/l\r";
            IMessage msg = Read(oru);

            Assert.Equal(oru, msg.ToString());
            // Splitting on "<RESULTS" gives one more piece than there are matches, so two OBR/OBX
            // pairs must give two groups.
            Assert.Equal(2, msg.WriteXML().Split(new[] { "<RESULTS" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void MessageTypeThatMsgRulesDoesNotHoldIsRefused()
        {
            ReadException ex = Assert.Throws<ReadException>(() =>
                Read("MSH|^~\\&|A|B|C|D|20240101||QRY^Q01|1|P|2.5.1\rQRD|1\r"));
            // 8452 is the code this test expects for a message type with no rule.
            Assert.Equal(8452, ex.Code);
        }

        [Fact]
        public void SegmentOutsideTheStructureIsRefused()
        {
            Exception ex = Assert.ThrowsAny<Exception>(() => Read(Adt + "OBX|1|NM|X||1\r"));
            // The message must name the offending segment.
            Assert.Contains("OBX", ex.Message);
        }

        [Fact]
        public void LastSegmentWithoutSeparatorIsReadOrRefused()
        {
            // A final segment without \r is accepted, and the output still ends with \r.
            Assert.Equal(Adt, Read(Adt.TrimEnd('\r')).ToString());
            // A segment outside the structure is still refused when it is the unterminated last
            // one.
            Assert.ThrowsAny<Exception>(() => Read(Adt + "OBX|1|NM|X||1"));
        }

        [Fact]
        public void ComponentsKeepTheirPlace()
        {
            IMessage msg = Read(Adt);
            msg.ReadFirstSegm();
            // Unlike ReadComponentValue, the index here counts from 0, so 2 adds a third
            // component: ADT^A01 becomes ADT^A01^ADT_A01.
            msg.PutComponentN("ADT_A01", 9, 2);
            Assert.Equal("ADT^A01^ADT_A01", msg.ReadFieldValue(9));
            // The next field must not shift when a component is added.
            Assert.Equal("MSG00001", msg.ReadFieldValue(10));
            msg.ReadNextSegment();
            msg.ReadNextSegment();
            // Two moves from MSH reach PID, where the fourth component of 12345^^^HOSP^MR is HOSP.
            Assert.Equal("HOSP", msg.ReadComponentValue(3, 1, 4, 0));
        }

        [Fact]
        public void BuiltMessageKeepsItsSegmentsWhenTypeAndXmlAreAsked()
        {
            IMessage ack = FlavorFactory.CreateFlavor(Folder, ".251", "\r").CreateMessage();
            ack.InsertSegment("MSH");
            // MSH-1 and MSH-2 are filled as they would be in a read message.
            ack.PutField("|", 1, 0);
            ack.PutField(@"^~\&", 2, 0);
            ack.PutComponent("ACK", 9, 0);
            // PutComponent at index 0 and PutComponentN at index 1 give ACK^A01.
            ack.PutComponentN("A01", 9, 1);
            ack.InsertSegment("MSA");
            ack.PutField("AA", 1, 0);
            string text = ack.ToString();

            Assert.Equal("ACK^A01", ack.GetMessageType());
            Assert.Contains("<MSA", ack.WriteXML());
            // Asking for the type and the XML must leave the built text unchanged.
            Assert.Equal(text, ack.ToString());
        }

        [Fact]
        public void FlavorKeepsItsOwnSegmentSeparator()
        {
            // A flavor with \r for the same folder and suffix is made first, and the \n flavor
            // must still read with its own separator.
            FlavorFactory.CreateFlavor(Folder, ".251", "\r");
            IMessage msg = FlavorFactory.CreateFlavor(Folder, ".251", "\n").CreateMessage();
            msg.Read(Adt.Replace("\r", "\n"));
            // The output is compared with the \r text.
            Assert.Equal(Adt, msg.ToString());
        }

        [Fact]
        public unsafe void NonAsciiMessageIsWrittenWhole()
        {
            string text = Adt.Replace("DOE^JOHN", "M\u00dcLLER^J\u00d6RG");
            byte[] buf = new byte[1000];
            int n;
            fixed (byte* p = buf)
                n = Read(text).WriteHL7Message(p, buf.Length);
            // n must count every byte the non-ASCII letters take in Encoding.Default, or the
            // decoded text comes out short.
            Assert.Equal(text, System.Text.Encoding.Default.GetString(buf, 0, n));
        }

        [Fact]
        public void RulesWithBracketsAreReadOrTheirErrorReported()
        {
            // A private temporary folder, so that the rules written here do not touch the shipped
            // files.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.Copy(Path.Combine(Folder, "segDefs.251"), Path.Combine(dir, "segDefs.251"));
            // A bracket of plain segments at the end, a group name holding the next bracket's
            // segment, and a bracket left open.
            File.WriteAllText(Path.Combine(dir, "msgRules.251"),
                "ADTA01:MSH EVN PID [PV1 PV2]\nORUR01:MSH PID {OBR OBX} OBR_OBX [OBX]\nADTA02:MSH [PID\n");
            // The folder is deleted right after, so the flavor must read both files when it is
            // created.
            IFlavor flavor = FlavorFactory.CreateFlavor(dir, ".251", "\r");
            Directory.Delete(dir, true);

            IMessage msg = flavor.CreateMessage();
            msg.Read(Adt + "PV2|1\r");
            // PV2, inside the closing bracket of ADTA01, is accepted and written back.
            Assert.Equal(Adt + "PV2|1\r", msg.ToString());
            // A group name written after a bracket becomes an element that holds that bracket's
            // OBR.
            Assert.Contains("<OBR_OBX IndexPath=\"OBR_OBX\"><OBR", msg.WriteMessageStructureToXML("ORUR01"));
            // The ADTA02 rule leaves its bracket open, and reading an ADT^A02 must raise
            // ReadException.
            Assert.Throws<ReadException>(() => flavor.CreateMessage().Read(Adt.Replace("ADT^A01", "ADT^A02")));
        }
    }
}
