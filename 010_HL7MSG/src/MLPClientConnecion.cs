/*
 * Client side of a framed TCP exchange. MLPParser turns outgoing HL7 messages or XML text into
 * enveloped bytes, which are written to the TcpClient stream. Replies come back through
 * MLPParser.ReadMessage, which uses this object as its byte source. Send errors are rethrown as
 * the same exception type with extra text. Dispose closes the client and nulls the field, so a
 * second Dispose does nothing.
 */
using System;
using System.Net.Sockets;

using IHL7;

namespace HL7MSG
{
    public class MLPClientConnecion : IClientConnection, INetStream
    {
        private TcpClient _tcpClient = null;

        public MLPClientConnecion(TcpClient inTcpClient)
        {
            _tcpClient = inTcpClient;
        }

        int INetStream.Read(byte[] buffer, int pos, int len)
        {
            // MLPParser.ReadTo calls this one byte at a time; a return of 0 means the remote side
            // has closed.
            return _tcpClient.GetStream().Read(buffer, pos, len);
        }

        void IClientConnection.SendRequest(string XMLV2, byte[] _envelopStart, byte[] _envelopEnd,  int MaxMessageLength)
        {
            byte[] msgBytes = MLPParser.XML2Wire(XMLV2, _envelopStart, _envelopEnd, MaxMessageLength);

            try
            {
                // The whole envelope goes out in one Write. ObjectDisposedException and
                // InvalidOperationException are rewrapped with a longer message, and other
                // exceptions pass through unchanged.
                _tcpClient.GetStream().Write(msgBytes, 0, msgBytes.Length);
            }
            catch (ObjectDisposedException oe)
            {
                throw new ObjectDisposedException(oe.ObjectName, oe.ObjectName + "  has been closed: " + oe.Message.ToString());
            }
            catch (System.InvalidOperationException ioe)
            {
                throw new System.InvalidOperationException("The TCPClient is not connected to a remote host: " + ioe.Message.ToString());
            }
        }

        void IClientConnection.SendRequest(IMessage msg, byte[] _envelopStart, byte[] _envelopEnd, int MaxMessageLength)
        {
            byte[] msgBytes = null;

            if(_envelopStart==null)
                msgBytes = MLPParser.Message2Wire(msg, _envelopStart, _envelopEnd, MaxMessageLength, false);
            else
                msgBytes = MLPParser.Message2Wire(msg, _envelopStart, _envelopEnd, MaxMessageLength, false);

            try
            {
                _tcpClient.GetStream().Write(msgBytes, 0, msgBytes.Length);
            }
            catch (ObjectDisposedException oe)
            {
                throw new ObjectDisposedException(oe.ObjectName, oe.ObjectName + "  has been closed: " + oe.Message.ToString());
            }
            catch (System.InvalidOperationException ioe)
            {
                throw new System.InvalidOperationException("The TCPClient is not connected to a remote host: " + ioe.Message.ToString());
            }
        }

        IMessage IClientConnection.ReadResponse(ConfigurationHandler config, byte[] envelopStart, byte[] envelopEnd, out string msgStr)
        {
            string SendAppName = string.Empty;
            string SendAppFacility = string.Empty;
            bool XmlArrived = false;

            // The sending application name and facility found by the parser are dropped; only the
            // message and its raw text reach the caller.
            return MLPParser.ReadMessage(this, config, envelopStart, envelopEnd, config.MaxMessageLength, out SendAppName, out SendAppFacility, out XmlArrived, out msgStr);
        }

        bool IClientConnection.IsConnected()
        {
            try
            {
                // Poll with SelectRead returns true when data is waiting or the peer has closed.
                // Poll true with nothing available can only be a close, so that case reports
                // disconnected.
                return !(_tcpClient.Client.Poll(1, SelectMode.SelectRead) && _tcpClient.Client.Available == 0);
            }
            catch (SocketException) { return false; };
        }

        void IDisposable.Dispose()
        {
            if (_tcpClient != null)
            {
                _tcpClient.Close();
                _tcpClient = null;
            }
        }
    }
}
