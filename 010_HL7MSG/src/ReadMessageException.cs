/*
 * Exception that carries an IMessage alongside its error text, exposed through the read-only Msg
 * property.
 */
using System;
using IHL7;

namespace HL7MSG
{
    public class ReadMessageException : ApplicationException
    {
        private IMessage _msg;

        public IMessage Msg
        {
            get { return _msg; }
        }

        public ReadMessageException(IMessage msg, string errorMessage)
            : base(errorMessage)
        {
            _msg = msg;
        }


    }
}
