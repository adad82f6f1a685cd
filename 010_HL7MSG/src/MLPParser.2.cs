using System;
using System.Text;

using IHL7;

namespace HL7MSG
{
    internal partial class MLPParser
    {
        /// <summary>
        /// Turns the body buffer[start..end] (end is the last byte of the body) into a message.
        /// A body that starts with '&lt;' is XML V2 (UTF-8); any other is HL7 text. A body that
        /// does not parse throws ReadMessageException with what was read of the message, or null
        /// when not even its MSH was read; it is then answered in HL7, as XMLArrived is false.
        /// </summary>
        static IMessage Wire2Message2(byte[] buffer, int start, int end, out bool XMLArrived, out string msgStr)
        {
            XMLArrived = buffer[start] == (byte)'<';
            msgStr = (XMLArrived ? Encoding.UTF8 : Encoding.Default).GetString(buffer, start, end - start + 1);

            IMessage msg = null;
            try
            {
                // The flv getter also creates _xMess.
                IFlavor flavor = flv;
                if (XMLArrived)
                {
                    return _xMess.XMLV2HL7(msgStr, false);
                }
                msg = flavor.CreateMessage();
                msg.Read(XMessage.FixMessageTextFromGUIOrFile(msgStr, _SegmentSeparator)[0]);
                return msg;
            }
            catch (Exception ex)
            {
                XMLArrived = false;
                if (msg != null && msg.ReadFirstSegm() != "MSH")
                {
                    msg = null;
                }
                throw new ReadMessageException(msg, ex.Message);
            }
        }
    }
}
