/*
 * Server side of one accepted socket. MLPParser.ReadMessage pulls request bytes through the
 * INetStream Read here. Responses go back either as a message framed by MLPParser.Message2Wire or
 * as raw bytes wrapped in the envelopes. Socket, argument and disposal errors are rethrown with
 * extra text, and a SocketException becomes a plain Exception. Dispose shuts down both directions,
 * closes the socket and nulls the field.
 */
using System;
using System.Net.Sockets;

using IHL7;

namespace HL7MSG
{
    public class MLPServerConnection : IServerConnection, INetStream
    {
        Socket _socket = null;

        public MLPServerConnection(Socket inSocket)
        {
            _socket = inSocket;
        }

        public bool IsConnected()
        {
            try
            {
                // Poll with a 1 microsecond wait and SelectRead is true when data is waiting or
                // the peer has closed. Poll true with nothing available means closed, and a
                // SocketException also counts as disconnected.
                if (_socket.Poll(1, SelectMode.SelectRead) && (_socket.Available == 0))
                {
                    return false;
                }
                else
                {
                    return true;
                }              
            }
            catch (SocketException) { return false; }
        }

        public int Available
        {
            // Bytes already received and waiting on the socket, as the socket reports them.
            get { return _socket.Available; }
        }

        public Socket SocketInfo
        {
            get { return _socket; }
        }



        int INetStream.Read(byte[] buffer, int pos, int len)
        {

            int retResult = 0;
            try
            {
                // Blocks until data arrives and returns 0 once the peer has closed, which ReadTo
                // treats as failure.
                retResult = _socket.Receive(buffer, pos, len, SocketFlags.None);
            }
            catch (ArgumentNullException ae)
            {
                throw new ArgumentNullException(ae.ParamName, ae.ParamName + " is a null reference: " + ae.Message.ToString());
            }
            catch (ArgumentOutOfRangeException aoe)
            {
                throw new ArgumentOutOfRangeException(aoe.ParamName, aoe.ParamName + " is out of range: " + aoe.Message.ToString());
            }
            catch (ObjectDisposedException oe)
            {
                throw new ObjectDisposedException(oe.ObjectName, oe.ObjectName + " is has been closed: " + oe.Message.ToString());
            }
            catch (SocketException soce)
            {
                // The error is wrapped as a plain Exception, so callers can no longer catch
                // SocketException or read its error code.
                throw new Exception("An error occurred when attempting to access the socket: " + soce.Message.ToString());
            }
            return retResult;
        }

        IMessage IServerConnection.ReadRequest(ConfigurationHandler config, byte[] envelopStart, byte[] envelopEnd, out string SendAppName, out string SendAppFacility, out bool XMLArrived, out string msgStr)
        {
            XMLArrived = false;
            // Bytes are pulled through this object's Read, and the size limit comes from
            // config.MaxMessageLength.
            return MLPParser.ReadMessage(this, config, envelopStart, envelopEnd,  config.MaxMessageLength, out SendAppName, out SendAppFacility, out XMLArrived, out msgStr);
        }

        void IServerConnection.SendResponse(IMessage msg, byte[] envelopStart, byte[] envelopEnd, int MaxMessageLength, bool SendAsXML)
        {
            // Inside Message2Wire, SendAsXML chooses between the XML form and the HL7 wire form.
            byte[] msgBuffer = MLPParser.Message2Wire(msg, envelopStart, envelopEnd, MaxMessageLength, SendAsXML);
            try
            {
                _socket.Send(msgBuffer);
            }
            catch (ArgumentNullException ae)
            {
                throw new ArgumentNullException(ae.ParamName, ae.ParamName + " is a null reference: " + ae.Message.ToString());
            }
            catch (ObjectDisposedException oe)
            {
                throw new ObjectDisposedException(oe.ObjectName, oe.ObjectName + " is has been closed: " + oe.Message.ToString());
            }
            catch (SocketException soce)
            {
                throw new Exception("An error occurred when attempting to access the socket: " + soce.Message.ToString());
            }
        }
        void IServerConnection.SendResponse(byte[] respBuffer, byte[] envelopStart, byte[] envelopEnd, int MaxMessageLength)
        {
            try
            {
                // The response goes out in three calls, in order: start envelope, body, end
                // envelope. An exception on a later call leaves the earlier bytes already sent.
                _socket.Send(envelopStart);
                _socket.Send(respBuffer);
                _socket.Send(envelopEnd);
            }
            catch (ArgumentNullException ae)
            {
                throw new ArgumentNullException(ae.ParamName, ae.ParamName + " is a null reference: " + ae.Message.ToString());
            }
            catch (ObjectDisposedException oe)
            {
                throw new ObjectDisposedException(oe.ObjectName, oe.ObjectName + " is has been closed: " + oe.Message.ToString());
            }
            catch (SocketException soce)
            {
                throw new Exception("An error occurred when attempting to access the socket: " + soce.Message.ToString());
            }
        }
        void IDisposable.Dispose()
        {
            if (_socket != null)
            {

                // Shutdown stops both sending and receiving before Close releases the socket.
                // Nulling the field makes a second Dispose do nothing.
                _socket.Shutdown(SocketShutdown.Both);
                _socket.Close();
                _socket = null;
            }
        }
    }
}
