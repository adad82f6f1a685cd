using System;

namespace HL7Library
{
    /// <summary>
    /// Exception thrown from HL7Message class methods.
    /// </summary>
    /// <remarks>
    /// Contains semantic code of error and position of the error.
    /// </remarks>
    public class ReadException : ApplicationException
    {
        /// <summary>
        /// The code and position are fixed when the exception is created, and no setter changes
        /// them afterwards.
        /// </summary>
        private int _code;
        private int _pos;

        /// <summary>
        /// Creates exception with specified description code and position.
        /// </summary>
        /// <param name="desc">Description message</param>
        /// <param name="code">HL7 standard code</param>
        /// <param name="pos">Position of the error in the message</param>
        public ReadException(string desc, int code, int pos) : base(desc) 
        {
            _code = code;
            _pos = pos;
        }

        /// <summary>
        /// Semantic code of error.
        /// </summary>
        public int Code
        {
            get
            {
                return _code;
            }
        }
        /// <summary>
        /// Position of the error in the message.
        /// </summary>
        public int Pos
        {
            get
            {
                return _pos;
            }
        }
    }

}
