using System;
using IHL7;

namespace HL7MSG
{
    /// <summary>
    /// The delegate is used on error log about invalid message
    /// </summary>
    /// <param name="msg">Invalid message</param>
    /// <param name="eventType">Type of event that removed same as Trigger Event in MSH segment</param> 
    /// <param name="ack">RA</param>
    public delegate void LogFullMessageText(IMessage msg, string eventType, IMessage ack);
}
