/*
 * Server side of a client connection. It reads a framed request and reports the sending
 * application, the facility, whether XML arrived, and the raw text. It sends a reply either as a
 * message or as prepared bytes.
 */
using System;
using System.Net.Sockets;
using IHL7;

namespace HL7MSG
{
    /// <summary>
    /// Class server connection to client
    /// </summary>
    public interface IServerConnection : IDisposable
    {
        IMessage ReadRequest(ConfigurationHandler config, byte[] envelopStart, byte[] envelopEnd,
            out string SendAppName, out string SendAppFacility, out bool XMLArrived, out string msgStr);
        void SendResponse(IMessage msg, byte[] envelopStart, byte[] envelopEnd, int MaxMessageLength,
            bool SendAsXML);
        void SendResponse(byte[] respBuffer, byte[] envelopStart, byte[] envelopEnd, int MaxMessageLength);
        bool IsConnected();
        int Available { get; }
        Socket SocketInfo { get; }
    }
}
