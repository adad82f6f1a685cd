/*
 * Writes outgoing messages as files into a hot folder, either as plain text or converted to XML V2
 * through an XMessage built at construction. File names come from the local time down to
 * milliseconds plus a counter of at least two digits. The last timestamp and counter persist
 * between calls, so several saves within one millisecond still get distinct names. SaveMessage
 * reports write failures as a MessageStatus instead of throwing.
 */
using System;
using System.Text;
using HL7Library;
using IHL7;
using System.IO;
using System.Xml;

namespace HL7MSG
{
    public class OutgoingHotFolderHandler
    {
        private string _OutPath;
        private string _CurrentTimeStamp;
        private int _CurrentCounterWithinTimeStamp;
        private XMessage _xMess;

        public OutgoingHotFolderHandler(ConfigurationHandler config)
        {
            _CurrentTimeStamp = string.Empty;
            _CurrentCounterWithinTimeStamp = 0;

            _OutPath = config.OutgoingHotFolderPath;
            // A trailing separator is added so file names can be appended directly.
            if (_OutPath.Length > 0 && _OutPath[_OutPath.Length - 1] != Path.DirectorySeparatorChar)
            {
                _OutPath = _OutPath + Path.DirectorySeparatorChar;
            }
            try
            {
                // If the parser cannot be built, the error is only logged and _xMess stays null.
                // XML saves then fail inside SaveMessage's try and return MessageNotSaved.
                _xMess = new XMessage(ConfigurationHandler.flavourLocation, config.MessagesVersion,
                    Path.Combine(ConfigurationHandler.flavourLocation, "hl7types.xml"), config.SegmentSeparator);
            }
            catch (Exception e)
            {
                Logger.Error("", e, (int)EventIDs.FailedToCreateXMLV2Parser);
            }

            // An empty or missing folder stops construction with an ApplicationException, after
            // the parser attempt.
            if (!Directory.Exists(_OutPath))
            {
                throw new ApplicationException("Outgoing hot-folder " + _OutPath + " doesn't exist! ");
            }
        }

        public MessageStatus SaveMessage(IMessage MessageToSave, bool saveAsXMLV2, string SpecificOutFolder)
        {
            string MsgStr = MessageToSave.ToString();
            DateTime st = DateTime.Now;
            // The year is left unpadded, followed by month, day, hour, minute and second padded to
            // two digits and milliseconds padded to three.
            string FileName = st.Year.ToString() +
                AddZeroToDateValues(st.Month.ToString(), 2) +
                AddZeroToDateValues(st.Day.ToString(), 2) +
                AddZeroToDateValues(st.Hour.ToString(), 2) +
                AddZeroToDateValues(st.Minute.ToString(), 2) +
                AddZeroToDateValues(st.Second.ToString(), 2) +
                AddZeroToDateValues(st.Millisecond.ToString(), 3);

            // The counter restarts at 00 for each new timestamp and increments within the same
            // one, so the third save in one millisecond ends in 02. Past 99 it grows to three
            // digits.
            if (_CurrentTimeStamp != FileName)
            {
                _CurrentCounterWithinTimeStamp = 0;
                _CurrentTimeStamp = FileName;
            }
            FileName = FileName + AddZeroToDateValues((_CurrentCounterWithinTimeStamp++).ToString(), 2);

            // SpecificOutFolder must not be null; an empty or non-existent folder falls back to
            // the configured hot folder.
            string OutPath = SpecificOutFolder;
            if (OutPath.Length > 0 && OutPath[OutPath.Length - 1] != Path.DirectorySeparatorChar)
            {
                OutPath = OutPath + Path.DirectorySeparatorChar;
            }
            if (OutPath.Length > 0 && !Directory.Exists(OutPath))
            {
                OutPath = "";
            }

            if (saveAsXMLV2)
            {
                FileName = ((OutPath != "") ? OutPath : _OutPath) + FileName + ".xml";
            }
            else
            {
                FileName = ((OutPath != "") ? OutPath : _OutPath) + FileName + ".hl7";
            }
            try
            {
                if (saveAsXMLV2)
                {
                    XmlDocument outMessageDoc = _xMess.HL7XMLV2(MessageToSave);
                    outMessageDoc.Save(FileName);
                }
                else
                {
                    // The text form overwrites any file of that name and uses the system default
                    // encoding.
                    System.IO.StreamWriter outFile = new System.IO.StreamWriter(FileName, false, Encoding.Default);
                    outFile.Write(MsgStr);
                    outFile.Close();
                }
            }
            catch (System.Exception e)
            {
                // The log entry includes the full message text, and the caller gets
                // MessageNotSaved rather than an exception.
                Logger.Error("Message was not saved: " + e.Message + System.Environment.NewLine +
                    System.Environment.NewLine + "Message text:" + System.Environment.NewLine + MsgStr
                    , null, (int)EventIDs.MessageWasNotSaved);
                return MessageStatus.MessageNotSaved;
            }
            return MessageStatus.MessageIsSaved;
        }

        /// <summary>
        /// Left-pads with zeros: month 7 with length 2 gives 07, and millisecond 5 with length 3
        /// gives 005. Values already long enough are returned unchanged.
        /// </summary>
        private string AddZeroToDateValues(string Val, int NeededLength)
        {
            if (Val.Length < NeededLength)
            {
                for (int ii = Val.Length; ii < NeededLength; ii++)
                {
                    Val = "0" + Val;
                }
            }
            return Val;
        }
    }
}
