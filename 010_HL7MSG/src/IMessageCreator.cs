/*
 * Contract for building an outgoing message from a start table, field and value, and for reading
 * and updating a queue of QueueRow entries. The rules object that Create returns through ruls is
 * handed back to MapAckIfNeed together with the acknowledgement.
 */
using System.Collections.Generic;
using IHL7;
using DAL;

namespace HL7MSG
{
    public interface IMessageCreator
    {
        IMessage Create(string EventType, string StartTable, string StartField,
                    long StartValue, string MessageControlID,
                    string RemoteAppName, string RemoteAppFacility, out object ruls);
        void MapAckIfNeed(object ruls, IMessage ack, string ackMsgText);

        List<QueueRow> GetMessagesQueue();
        void UpdateQueueRow(QueueRow rowToUpdate);
        List<QueueRow> MultipleQueueForRemoteApplicationsList(List<QueueRow> queue);
        MessageStatus ProcessAlternativeResponse(IMessage ack, QueueRow row, string msgStr);
        string WaitForAlternativeResponse();
        string GetFlavourLocation();
        string GetMessageVersion();
    }
}
