/*
 * Builds HL7 acknowledgement messages, each made of an MSH header and an MSA segment, in reply to
 * an incoming message. The constructor creates the flavor that produces empty messages. The three
 * public build methods differ only in the acknowledgement code they pass to BuildSpecificMessage.
 * Header fields are copied or swapped from the incoming message when one is given. When msg is
 * null they are filled with "Parsing Error". ApplicationName, Facility and
 * GetSendingFromIncomingMessage feed MSH fields, so they should be set before building.
 */
using System;
using System.Collections.Generic;
using IHL7;
using HL7Library;

namespace HL7MSG
{
    public class AckBuilder
    {
        /// <summary>
        /// Flavor built once in the constructor; every acknowledgement is created from it.
        /// </summary>
        private IFlavor flv;
        private string _appName;
        private string _facility;
        private bool _GetSendingFromIncomingMessage;


        public enum AckCode
        {
            AppAck = 0,
            AppError = 1,
            AppReject = 2
        };

        public enum ErrorType
        {
            NoError = 0,
            MessageParseFailed = 1,
            MessageTypeNotSupported = 2,
            BasicSecurityCheckFailed = 3
        };

        public string ApplicationName
        {
            get { return _appName; }
            set { _appName = value; }
        }

        public string Facility
        {
            get { return _facility; }
            set { _facility = value; }
        }

        public bool GetSendingFromIncomingMessage
        {
            get { return _GetSendingFromIncomingMessage; }
            set { _GetSendingFromIncomingMessage = value; }
        }

        public AckBuilder(string MsgVersion, string SegmentSeparator)
        {
            // The path of the running executable is cut after its last backslash, so
            // "C:\app\svc.exe" becomes "C:\app\"; with no backslash, LastIndexOf gives -1, so
            // Remove(0) leaves an empty string.
            string CurrentFolderLocation = System.Environment.GetCommandLineArgs()[0];
            CurrentFolderLocation = CurrentFolderLocation.Remove(CurrentFolderLocation.LastIndexOf("\\") + 1);

            flv = FlavorFactory.CreateFlavor(CurrentFolderLocation, MsgVersion, SegmentSeparator);
        }

        /// <summary>
        /// Produces a 12-digit local timestamp, year to minute, with no seconds; it fills MSH-7.
        /// </summary>
        private string GetDateTimeStampString()
        {
            DateTime dt = System.DateTime.Now;
            return dt.Year.ToString("D4") + dt.Month.ToString("D2") + dt.Day.ToString("D2") + dt.Hour.ToString("D2") + dt.Minute.ToString("D2");
        }

        public IMessage BuildAckMessage(IMessage msg)
        {
            return BuildSpecificMessage(msg, AckCode.AppAck, ErrorType.NoError, "");
        }

        public IMessage BuildErrorMessage(IMessage msg, ErrorType errType, string explain)
        {
            return BuildSpecificMessage(msg, AckCode.AppError, errType, explain);
        }

        public IMessage BuildRejectMessage(IMessage msg, ErrorType errType, string explain)
        {
            return BuildSpecificMessage(msg, AckCode.AppReject, errType, explain);
        }

        private IMessage BuildSpecificMessage(IMessage msg, AckCode ackType, ErrorType errType, string explain)
        {
            // The new control ID is "ACK" followed by a 17-digit local time down to milliseconds.
            string sMsgControlID = "ACK" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
            string sOriginalMsgControlID = "Parsing Error";
            if (msg != null)
            {
                // Positions msg on its first segment; every later msg.ReadFieldValue call in this
                // method reads from that segment, with no repositioning.
                msg.ReadFirstSegm();
                sOriginalMsgControlID = msg.ReadFieldValue(10);
            }
            IMessage ack = flv.CreateMessage();

	        ack.InsertSegment("MSH");
            ack.PutField("|", 1, 0);											// field separator
            ack.PutField(@"^~\&", 2, 0);                                        // encoding characters
            ack.PutField(this.ApplicationName, 3, 0);
            // MSH-4 takes the configured Facility unless the flag is set and an incoming message
            // exists; in that case it echoes incoming MSH-6, the facility the sender addressed.
            if (!_GetSendingFromIncomingMessage || msg == null)
            {
                ack.PutField(this.Facility, 4, 0);
            }
            else
            {
                ack.PutField(msg.ReadFieldValue(6), 4, 0);
            }
            // Sender and receiver are swapped: incoming MSH-3 and MSH-4 become the
            // acknowledgement's MSH-5 and MSH-6.
            if (msg != null)
            {
                ack.PutField(msg.ReadFieldValue(3), 5, 0);                      //sending appl@application name saved
                ack.PutField(msg.ReadFieldValue(4), 6, 0);                      //sending facility@facility name saved
            }
            else
            {
                ack.PutField("Parsing Error", 5, 0);                      //sending appl@application name saved
                ack.PutField("Parsing Error", 6, 0);
            }
            
            ack.PutField(this.GetDateTimeStampString(), 7, 0);
			ack.PutComponent("ACK", 9, 0);                                  // message code
            if (msg != null)
            {
                ack.PutComponentN(msg.ReadComponentValue(9, 1, 2, 0), 9, 1);                        // original trigger event
            }
			ack.PutField(sMsgControlID, 10, 0);                             // message ID
            if (msg != null)
            {
                // MSH-11 and MSH-12 are copied unchanged from the incoming message.
                ack.PutField(msg.ReadFieldValue(11), 11, 0);
                ack.PutField(msg.ReadFieldValue(12), 12, 0);
            }
            else
            {
                ack.PutField("Parsing Error",11,0);
                ack.PutField("Parsing Error",12,0);
            }

	        ack.InsertSegment("MSA"); 
            // MSA-1 takes the HL7 acknowledgement code matching ackType.
            switch (ackType)
            {
                case AckCode.AppAck:
                    ack.PutField("AA", 1, 0);
                    break;
                case AckCode.AppError:
                    ack.PutField("AE", 1, 0);
                    break;
                case AckCode.AppReject:
                    ack.PutField("AR", 1, 0);
                    break;
            }
			ack.PutField(sOriginalMsgControlID, 2, 0);                      // original message ID
            // An empty explain leaves MSA-3 unset, which is what BuildAckMessage relies on.
            if (explain != "")
            {
                // A CR LF pair, or a lone CR or LF, inside the text would break the segment
                // structure, so each is replaced by a space.
                ack.PutField(explain.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' '), 3, 0);
            }
            return ack;

        }
    }
}
