/*
 * Client side of an exchange: sends a message or XML V2 text framed by envelope bytes, then reads
 * the parsed reply.
 */
using System;

namespace HL7MSG
{
    public interface IClientConnection : IDisposable
    {
        void SendRequest(IHL7.IMessage msg, byte[] envelopStart, byte[] envelopEnd, int MaxMessageLength);
        void SendRequest(String XMLV2, byte[] envelopStart, byte[] envelopEnd, int MaxMessageLength);
        IHL7.IMessage ReadResponse(ConfigurationHandler config, byte[] envelopStart, byte[] envelopEnd, out string msgStr);
        bool IsConnected();
    }
}
