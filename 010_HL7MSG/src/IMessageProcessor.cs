/*
 * Contract for handling an incoming message and producing an alternative response as bytes.
 */
using IHL7;

namespace HL7MSG
{
    /// <summary>
    /// Message Processor
    /// </summary>
    public interface IMessageProcessor
    {
        void Process(IMessage inMessage, string RemoteAppName, 
            string RemoteAppFacility, string msgStr);
        byte[] GetAlternativeResponseMessage(bool asXML2);
    }
}
