using System;

namespace HL7Library
{
    /// <summary>
    /// HL7 standard codes of exceptions thrown by <see cref="HL7Message"/> methods.
    /// </summary>
    public static class StatusCode
    {
        //0 	OK	 
        public const int OK         = 0x00000000;

        //101 SEG_MISMATCH	No segment found that matches the request.
        public const int SEG_MISMATCH     = 0x00000101;

        //102	END_OF_STRUCT	Requested operation is outside the bounds of the current structure.
        public const int END_OF_STRUCT    = 0x00000102;

        //103	EMPTY_STRUCT	The message does not include any data for the requested structure.
        public const int EMPTY_STRUCT     = 0x00000103;

        //104	EMPTY_SEG_PTR	Ran out of segment space in structure
        public const int EMPTY_SEG_PTR    = 0x00000104;

        //105	ZZZ	Structure contains Z segment(s).
        public const int ZZZ              = 0x00000105;

        //205	NO_CURRENT_SEG	No current segment.
        public const int NO_CURRENT_SEG   = 0x00000205;

        //206	BAD_FLDNUM	invalid field number
        public const int BAD_FLDNUM       = 0x00000206;

        //207	MSG_INCOMPLETE	Required value or segment is missing. Accepting the message as XML could cause failure in the conformance test.
        public const int MSG_INCOMPLETE   = 0x00000207;

        //208	WIRE_OVERFLOW	The output buffer size is too small. Use getMessageNeededSize() to determine the required size.
        public const int WIRE_OVERFLOW    = 0x00000208;

        //209	NULL_ARG	"A required argument is missing (e.g. NULL buffer pointer or unresolved reference in Java,"
        public const int NULL_ARG         = 0x00000209;

        //1001	NO_MEMORY	Memory allocation failed.
        public const int NO_MEMORY        = 0x00001001;

        //1002	EMPTY_SEG_DEF	Empty segment template in the message structure.
        public const int EMPTY_SEG_DEF    = 0x00001002;

        //1003	BAD_DIRECTION	Internal error.
        public const int BAD_DIRECTION    = 0x00001003;

        //2001	BAD_SEG_NAME	Invalid segment name.
        public const int BAD_SEG_NAME     = 0x00002001;

        //2002	SEG_NAME_UNDEFINED	No segment name in the target message.
        public const int SEG_NAME_UNDEFINED   = 0x00002002;

        //2102	SEG_TOO_LONG	The actual segment is too long (one or more required fields missing).
        public const int SEG_TOO_LONG     = 0x00002102;

        //2103	SEG_TOO_SHORT	The actual segment is too short (one or more of the required fields missing or truncated).
        public const int SEG_TOO_SHORT    = 0x00002103;

        //2104	BAD_MSG_TYPE	The actual segment is incompatible with the previous one.
        public const int BAD_MSG_TYPE     = 0x00002104;

        //2106	BAD_FLD_SEP	Bad field separator
        public const int BAD_FLD_SEP      = 0x00002106;

        //2107	PARSE_NESTING	Nesting error: alias structure doesn't match the structure in the message.
        public const int PARSE_NESTING    = 0x00002107;

        //2108	SEG_OUTOF_ORDER	Segment is out of order in the message.
        public const int SEG_OUTOF_ORDER  = 0x00002108;

        //2109	SEG_MISSING	A required segment is missing.
        public const int SEG_MISSING      = 0x00002109;

        //210A	TOO_MANY_FIELDS	Too many fields in the segment.
        public const int TOO_MANY_FIELDS  = 0x0000210A;

        //2201	STR_TOO_SHORT	String length error: truncated string.
        public const int STR_TOO_SHORT    = 0x00002201;

        //2202	STR_TOO_LONG	String length error: the string is too long and should be truncated.
        public const int STR_TOO_LONG     = 0x00002202;

        //2203	BAD_STR	warning: unexpected characters in a string converted to _.
        public const int BAD_STR          = 0x00002203;

        //3101	FLD_TOO_LONG	Field too long.
        public const int FLD_TOO_LONG     = 0x00003101;

        //3102	FLD_TOO_SHORT	Field too short.
        public const int FLD_TOO_SHORT    = 0x00003102;

        //3103	FLD_MISSING	Required field is missing.
        public const int FLD_MISSING      = 0x00003103;

        //3105	BAD_NUM	Bad number format (typically, a misplaced character).
        public const int BAD_NUM          = 0x00003105;

        //3107	BAD_STRING	Bad string format (disallowed characters in string), warning and replace with _
        public const int BAD_STRING       = 0x00003107;

        //3109	BAD_TEXT	line break(es) used in a text string
        public const int BAD_TEXT         = 0x00003109;

        //3111	BAD_DATE	Bad date format (e.g. 30 February).
        public const int BAD_DATE         = 0x00003111;

        //3113	BAD_TIME	Bad time format (not in HHMM[SS] form).
        public const int BAD_TIME         = 0x00003113;

        //3115	BAD_TSTAMP	Bad time-stamp format (not in YYYYMMDDHHMM[SS] form).
        public const int BAD_TSTAMP       = 0x00003115;

        //3117	BAD_PNAME	Bad person name format.
        public const int BAD_PNAME        = 0x00003117;

        //3119	BAD_TELEPH	Bad telephone number format.
        public const int BAD_TELEPH       = 0x00003119;

        //3121	BAD_ID	ID is not from the reference table.
        public const int BAD_ID           = 0x00003121;

        //3123	BAD_SI	Bad sequence ID format.
        public const int BAD_SI           = 0x00003123;

        //3125	BAD_CM	Bad composite format.
        public const int BAD_CM           = 0x00003125;

        //3200	BAD_TAG	Bad message tag.
        public const int BAD_TAG          = 0x00003200;
    }
}
