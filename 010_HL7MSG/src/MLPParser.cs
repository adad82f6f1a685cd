/*
 * Frames and unframes HL7 messages for stream transport, where each message travels between a
 * start envelope and an end envelope. ReadMessage reads bytes one at a time through ReadTo up to
 * the start marker, then again up to the end marker, and parses what lies between. Message2Wire
 * and XML2Wire build the reverse byte layout. Shared static state holds the version, the
 * separator, and a lazily built flavor and XML converter.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Net.Sockets;
using System.IO;

using IHL7;
using HL7Library;

namespace HL7MSG
{
    internal partial class MLPParser
    {
        #region Static variables

        /// <summary>
        /// This is read when flv is first built. ReadMessage later overwrites it from
        /// configuration, which changes the flavor only if that happens before the first flv read.
        /// </summary>
        static string _msgVers = ".251"; // Message version. MUST be like this: ".251"
        static string _SegmentSeparator = "\r";
        static IFlavor _flv = null;
        static XMessage _xMess = null;
        static IFlavor flv
        {
            get
            {
                // The flavor is built once. The program directory is the first command-line
                // argument cut after its last backslash, and both the flavor and the hl7types.xml
                // converter load from there; _xMess stays null until this getter has run.
                if (_flv == null) // init
                {
                    var path = System.Environment.GetCommandLineArgs()[0];
                    path = path.Remove(path.LastIndexOf("\\") + 1);
                    _flv = FlavorFactory.CreateFlavor(path, _msgVers, _SegmentSeparator);
                    string filename = Path.Combine(path, "hl7types.xml");
                    _xMess = new XMessage(path, _msgVers, filename, _SegmentSeparator);
                }
                return _flv;
            }
        }
        #endregion

        #region Static funcs
        /// <summary>
        /// Compares the first envelopStart.Length bytes of buffer, so buffer must be at least that
        /// long or indexing throws.
        /// </summary>
        public static bool IsEnvelopeStart(byte[] buffer, byte[] envelopStart)
        {
            for (int i = 0; i < envelopStart.Length; i++)
            {
                if (buffer[i] != envelopStart[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks whether the bytes just before len equal marker and returns the index where marker
        /// starts, else -1. Example: data "ABxy", len 4, marker "xy": data[3] matches 'y', data[2]
        /// matches 'x', i ends at 1, so 2 is returned. len must be at least marker.Length.
        /// </summary>
        public static int FindMarker(byte[] data, int len, byte[] marker)
        {
            int l = marker.Length - 1;
            int i = len -1;

            while (l >= 0)
            {
                if (data[i--] != marker[l--])
                {
                    return -1;
                }
            }
            
            return (i+1);
        }
        #endregion

        #region Message verternig
        public static byte[] Message2Wire(IMessage msg, byte[] _envelopStart, byte[] _envelopEnd, int MaxMessageLength, bool SendAsXML)
        {
            if (SendAsXML)
            {
                string xmlSTR = _xMess.HL7XMLV2(msg).OuterXml;
                return XML2Wire(xmlSTR, _envelopStart, _envelopEnd, MaxMessageLength);
            }
            
            // The scratch buffer holds both envelopes plus MaxMessageLength. The message is
            // written through a pointer just after the start envelope, and the call returns the
            // byte count written.
            byte[] buff = new byte[_envelopStart.Length + MaxMessageLength + _envelopEnd.Length];
            Array.Copy(_envelopStart, buff, _envelopStart.Length);
            int len = 0;
            unsafe
            {
                try
                {
                    fixed (byte* ptr = &buff[0])
                    {
                        len = msg.WriteHL7Message(ptr + _envelopStart.Length, MaxMessageLength);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Failed to write the message: " + ex.Message);
                }
            }
            Array.Copy(_envelopEnd, 0, buff, _envelopStart.Length + len, _envelopEnd.Length);
            // The result is trimmed to the real size: a 1-byte start, 100 message bytes and a
            // 2-byte end give 103 bytes.
            byte[] ret = new byte[_envelopStart.Length + len + _envelopEnd.Length];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = buff[i];
            }

            return ret;
        }

        public static byte[] XML2Wire(string XMLText, byte[] _envelopStart, byte[] _envelopEnd, int MaxMessageLength)
        {
            // The XML text goes out as UTF-8 between the two envelopes, and the result is exactly
            // their summed length.
            byte[] xmlBuffer = UTF8Encoding.UTF8.GetBytes(XMLText);

            byte[] buff = new byte[_envelopStart.Length + xmlBuffer.Length+ _envelopEnd.Length];

            _envelopStart.CopyTo(buff, 0);
            xmlBuffer.CopyTo(buff, _envelopStart.Length);
            _envelopEnd.CopyTo(buff, _envelopStart.Length + xmlBuffer.Length);
            return buff;
        }

        static int ReadTo(INetStream stream, byte[] bufferData, int maxLen, byte[] marker)
        {
            int pos = 0;
            int index = -1;
            while (index == -1)
            {
                // Reading one byte at a time means nothing past the marker is consumed; those
                // bytes belong to the next read.
                int read = stream.Read(bufferData, pos, 1);
                if (read <= 0)
                {
                    // connection closed before the marker arrived
                    return -1;
                }
                pos += read;
                if (pos >= marker.Length)
                {
                    index = FindMarker(bufferData, pos, marker);
                }
                // A marker found at index 0 skips this return; the while test then ends the loop
                // and 0 is returned.
                if (index > 0 )
                {
                    return index;
                }

                // This check comes after the marker test, so a marker ending on the last allowed
                // byte is still found.
                if (pos == maxLen)
                {
                    // maxMessage length exceeded! stop it
                    return -1;
                }
            }

            return index;
        }

        #endregion

        public static IMessage ReadMessage(INetStream stream, ConfigurationHandler config, byte[] envelopStart, byte[] envelopEnd, int MaxMessageLength, out string SendAppName, out string SendAppFacility, out bool XMLArrived, out string msgStr)
        {
            msgStr = "";
            SendAppName = null;
            SendAppFacility = null;

            XMLArrived = false;
            
            
            byte[] buffer = new byte[MaxMessageLength];
            // The return value is how many bytes came before the start marker; they are logged and
            // then overwritten.
            int bRead = ReadTo(stream, buffer, MaxMessageLength, envelopStart);

            if (bRead == -1)
            {
                Logger.Error("Failed to find envelope start when reading from stream. Got this: " +
                                     BitConverter.ToString(buffer, 0, MaxMessageLength), null, 11);
                return null;
            }
            if (bRead > 0)
            {
                Logger.Information("Got this on stream while searching for enevlope start: " +
                                            BitConverter.ToString(buffer, 0, bRead), 12);
            }

            // Reading starts again at position 0, so the buffer then holds only the payload, and
            // bRead is its length before the end marker.
            bRead = ReadTo(stream, buffer, MaxMessageLength, envelopEnd);
            
            if(bRead == -1)
            {
                Logger.Error("Failed to find envelope end when reading from stream. Got this: " +
                                     BitConverter.ToString(buffer, 0, MaxMessageLength), null, 13);
                return null;
            }

            if (bRead > 0)
            {
                _msgVers = config.MessagesVersion;
                _SegmentSeparator = config.SegmentSeparator;
                    msgStr = "";
                    // Passes the payload as buffer[0] through buffer[bRead - 1]; XMLArrived and
                    // msgStr come from this parse.
                    IMessage msg = Wire2Message2(buffer, 0, bRead - 1, out XMLArrived, out msgStr);

                    if (msg == null)
                        throw new ApplicationException("Failed to parse message: "+buffer);
                    config.ParseSendingApplicationData(msg.ToString(), out SendAppName, out SendAppFacility);

                    return msg;
                
            }
            else
            {
                // buffer >= maximal size and `length of message` = 0!
                Logger.Error("Empty envelope", null, 14);
                return null;
            }
        }
    }
}
