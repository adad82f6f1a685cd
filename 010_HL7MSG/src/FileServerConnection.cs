/*
 * Wraps one message text, already read from a dropped file, as a server connection so it can be
 * read like a socket request. ReadRequest is one-shot: it clears the connected flag, then tries to
 * parse the text as XML and then as pipe-delimited HL7. It returns null when both fail. Nothing
 * goes back to the sender: one response overload does nothing and the other throws.
 */
using System;

using IHL7;


namespace HL7MSG
{
    public class FileServerConnection : IServerConnection
    {
        private string _filename;
        private bool _Connected;
        private string _messtext;


        private XMessage _xMess = null;

        public FileServerConnection(string filename, string messtext, XMessage xMess)
        {
            _filename = filename;
            _messtext = messtext;
            _Connected = true;

            _xMess = xMess;
        }

        #region IServerConnection Members

        public bool IsConnected()
        {
            return _Connected;
        }

        public int Available
        {
            // This is a fixed value because the whole text is already in memory and there is no
            // socket; SocketInfo returns null for the same reason.
            get { return 9999; }
        }

        public System.Net.Sockets.Socket SocketInfo
        {
            get { return null; }
        }
           

        
        public IMessage ReadRequest(ConfigurationHandler config, byte[] envelopStart, byte[] envelopEnd, out string SendAppName, out string SendAppFacility, out bool XMLArrived, out string msgStr)
        {
            msgStr = "";
            SendAppName = string.Empty;
            SendAppFacility = string.Empty;
            XMLArrived = false;

            IMessage msg = null;
            // The flag is cleared before parsing, so IsConnected reports false after the first
            // read whether or not parsing works.
            _Connected = false;

            try
            {
                // first try to parse the text as XML
                if (_xMess != null)
                {
                    try
                    {
                        // An XML parse failure is logged and falls through to the HL7 parse below;
                        // a null result also falls through.
                        msg = _xMess.XMLV2HL7(_messtext, false);
                    
                        if(msg != null)
                        {
                            config.ParseSendingApplicationData(msg.ToString(), out SendAppName, out SendAppFacility);
                            XMLArrived = true;
                            msgStr = _messtext;
                            return msg;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(_messtext, ex, 10);
                    }
                }
                else
                {
                    Logger.Error("XMessage is null", null, 9);
                }
               
                

                // The version taken from the message header and the configured separator are
                // stored in static ConfigurationHandler fields before ConfigurationHandler.flv
                // creates the message.
                ConfigurationHandler.MsgVersion = config.ParseSendingApplicationData(_messtext, out SendAppName, out SendAppFacility);
                ConfigurationHandler.StaticSegmentSeparator = config.SegmentSeparator;

                msg = ConfigurationHandler.flv.CreateMessage();
                // Windows line endings become single carriage returns, so "MSH|...\r\nPID|..." is
                // read as "MSH|...\rPID|...".
                msg.Read(_messtext.Replace("\r\n", "\r"));



                
            }
            catch (Exception ex)
            {
                string errMsg = ex.Message.ToString();
                // Pipe characters are stripped from the exception text, and the source file name
                // and full content are logged with it.
                Logger.Error("Incoming hot-folder error: " + System.Environment.NewLine + errMsg.Replace("|", "") + System.Environment.NewLine
                                                         + System.Environment.NewLine + "Source file name:" + System.Environment.NewLine + _filename 
                                                         + System.Environment.NewLine + System.Environment.NewLine + "Source file content:" + System.Environment.NewLine + _messtext, null, 3);
                // What was read of a message that does not parse is not passed on.
                msg = null;
            }
            // The raw text is returned in msgStr even when msg is null.
            msgStr = _messtext;

            return msg;
        }

        public void SendResponse(IMessage msg, byte[] envelopStart, byte[] envelopEnd, int MaxMessageLength, bool SendAsXML)
        {
        }

        public void SendResponse(byte[] respBuffer, byte[] envelopStart, byte[] envelopEnd, int MaxMessageLength)
        {
            throw new Exception("SendResponse function is not implemented in FileServerConnection");
        }

        void IDisposable.Dispose()
        {
        }
        #endregion
    }
}
