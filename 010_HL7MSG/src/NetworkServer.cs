/*
 * Accepts TCP clients without blocking and wraps each socket as an MLPServerConnection. The caller
 * polls WaitForConnection, which returns null when no client is pending. StartListening must run
 * first, or WaitForConnection and StopListening fail on a null listener.
 */
using System;
using System.Net.Sockets;

namespace HL7MSG
{
    public class NetworkServer : IServer
    {
        private string _hostname;

        private int _port;

        private TcpListener _listener;

        public NetworkServer(string hostname, int port)
        {
            _hostname = hostname;
            _port = port;
        }

        public void StartListening(int SendTimeout, int ReceiveTimeout)
        {			
			// The port-only TcpListener constructor listens on every local address.
			_listener = new TcpListener(_port);
			_listener.Server.SendTimeout = SendTimeout;
			_listener.Server.ReceiveTimeout = ReceiveTimeout;
			_listener.Start();
        }

        public void StopListening()
        {
            _listener.Stop();
        }

        public IServerConnection WaitForConnection()
        {
            Socket sock1 = null;
            try
            {
                // The Pending check keeps AcceptSocket from blocking, so the caller's loop can
                // still see the stop flag.
                if (_listener.Pending())
                {
                    sock1 = _listener.AcceptSocket();
                }
            }
            catch(InvalidOperationException e)
            {
                throw new InvalidOperationException("The listener has not been started with a call to Start: " + e.Message.ToString());
            }
            if (sock1 != null)
            {
                return new MLPServerConnection(sock1);
            }
           
            return null;
        }
    }
}
