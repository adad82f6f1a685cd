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
            Assert.Equal("MSG00001", msg.ReadFieldValue(10));
            Assert.Equal("EVN", msg.ReadNextSegment());
            Assert.Equal("PID", msg.ReadNextSegment());
            Assert.Equal("DOE^JOHN^A", msg.ReadFieldValue(5));
            Assert.Equal("JOHN", msg.ReadComponentValue(5, 1, 2, 0));
            Assert.Equal("PV1", msg.ReadNextSegment());
            Assert.Equal("", msg.ReadNextSegment());
            Assert.Equal(Adt, msg.ToString());
            Assert.Contains("<PID", msg.WriteXML());
        }

        [Fact]
        public void SegmentsAfterABracketKeepTheirPlaceInTheStructure()
        {
            string xml = Read(Adt).WriteMessageStructureToXML("ADTA01");
            string[] order = { "<MSH", "<EVN", "<PID", "<NK1", "<PV1", "<PV2", "<AL1", "<DG1" };
            int at = -1;
            foreach (string seg in order)
            {
                Assert.True(xml.IndexOf(seg) > at, seg);
                at = xml.IndexOf(seg);
            }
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
            Assert.Equal(2, msg.WriteXML().Split(new[] { "<RESULTS" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void MessageTypeThatMsgRulesDoesNotHoldIsRefused()
        {
            ReadException ex = Assert.Throws<ReadException>(() =>
                Read("MSH|^~\\&|A|B|C|D|20240101||QRY^Q01|1|P|2.5.1\rQRD|1\r"));
            Assert.Equal(8452, ex.Code);
        }

        [Fact]
        public void SegmentOutsideTheStructureIsRefused()
        {
            Exception ex = Assert.ThrowsAny<Exception>(() => Read(Adt + "OBX|1|NM|X||1\r"));
            Assert.Contains("OBX", ex.Message);
        }
    }
}
