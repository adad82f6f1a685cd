/*
 * Recognises bracketed groups in message-structure text, using a fixed table of five opening and
 * closing pairs built once in the static constructor. ExtractPortion finds the earliest opening
 * bracket of any kind and returns the text up to its matching close, counting nesting only for
 * brackets of that same kind. FindBracketPairByStart lets callers test whether a character opens a
 * pair, and CheckForSegmentInBrackets takes a three-letter name out of its brackets.
 */
using System;
using System.Collections.Generic;

namespace HL7Library
{
    public class BracketPair
    {
        private string _Start;
        private string _End;

        public string Start
        {
            get { return _Start; }
            set { _Start = value; }
        }
        public string End
        {
            get { return _End; }
            set { _End = value; }
        }

        public BracketPair(string pStart, string pEnd)
        {
            _Start = pStart;
            _End = pEnd;
        }
    }

    public static class Brackets
    {
        /// <summary>
        /// Each start string appears once, so a lookup by start finds at most one pair.
        /// </summary>
        private static List<BracketPair> _BracketPairs;

        static Brackets()
        {
            _BracketPairs = new List<BracketPair>();
            _BracketPairs.Add(new BracketPair("[", "]"));
            _BracketPairs.Add(new BracketPair("<", ">"));
            _BracketPairs.Add(new BracketPair("(", ")"));
            _BracketPairs.Add(new BracketPair("{", "}"));
            _BracketPairs.Add(new BracketPair("\\", "/"));
        }

        /// <summary>
        /// Strings of at least five characters whose first and last characters form one pair give
        /// back the three characters after the opening bracket, so "[PID]" gives "PID". Shorter or
        /// unbracketed input such as "PID" or "[PID" is returned unchanged.
        /// </summary>
        public static string  CheckForSegmentInBrackets(string  toCheck)
	    {
		    if (toCheck.Length >= 5)
		    {
			    foreach (BracketPair bLoc in _BracketPairs)
			    {
				    if (bLoc.Start == toCheck.Substring(0, 1) && bLoc.End == toCheck.Substring(toCheck.Length - 1) )
				    {
					    return toCheck.Substring(1, 3);
				    }
			    }
		    }
		    return toCheck;
	    }

        public static BracketPair FindBracketPairByStart(string pStart)
        {
            foreach (BracketPair bLoc in _BracketPairs)
            {
                if (bLoc.Start == pStart)
                {
                    return bLoc;
                }
            }
            return null;
        }

        public static  string  ExtractPortion(string  Src)
        {
            // i0 holds the position of the earliest opening bracket found so far. br0 stays null
            // when no opening bracket occurs, and then the result is an empty string.
            int i0 = 1000000;
            BracketPair br0 = null ;
            foreach (BracketPair bLoc in _BracketPairs)
            {
                int  i1 = Src.IndexOf(bLoc.Start);
                if ( i1 >= 0 &&  i1 < i0)
                {
                    i0 = i1;
                    br0 = bLoc;
                }
            }
            if (br0 != null)
            { 
                // s1 starts just after the opening bracket.
                string  s1 = Src.Substring(i0+1);
                Int32 OpenBracketCount= 0;
                Int32 CloseBracketCount = 0;
                // Example: "[A [B] C] D" gives s1 "A [B] C] D". The '[' raises the open count to
                // 1, and the first ']' raises the close count to 1. The second ']' finds the
                // counts equal and cuts s1 to "A [B] C". Without a matching close, the whole
                // remainder is returned.
                for (int k = 0; k < s1.Length; k++)
                {
                    char ch = s1[k];
                    if (ch == br0.Start.ToCharArray()[0])
                    {
                        OpenBracketCount++;
                    }
                    else
                    {
                        if (ch == br0.End.ToCharArray()[0])
                        {
                            if (CloseBracketCount != OpenBracketCount)
                            {
                                CloseBracketCount++;
                            }
                            else
                            {
                                s1 = s1.Substring(0, k);
                                break;
                            }
                        }
                    }
                }
                return s1;
            }
            return "";
        }

    }
}
