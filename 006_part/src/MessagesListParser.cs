using System;
using System.IO;

/*==================================================
 *   MessagesListParser class
 *   
 *   Parses the Messages.ini file and creates
 *   ArrayList with message names
 * ================================================*/
public class MessagesListParser
{
    private string _pathToList;
    private System.Collections.ArrayList _msgNames;
    private System.Collections.ArrayList _ACKmsgNames;

    //spense message names
    public System.Collections.ArrayList MsgNames
    {
        get { return _msgNames; }
    }
    //spense ACK msg names
    public System.Collections.ArrayList ACKMsgNames
    {
        get { return _ACKmsgNames; }
    }

    //default constructor
    public MessagesListParser()
    {
        _msgNames = new System.Collections.ArrayList();
        _ACKmsgNames = new System.Collections.ArrayList();
    }

    //constructor
    public MessagesListParser(string PathToList)
    {
        _pathToList = PathToList;
        _msgNames = new System.Collections.ArrayList();
        _ACKmsgNames = new System.Collections.ArrayList();
    }

    //makes a new copy of ArrayList
    public System.Collections.ArrayList GetCopyOfTypes()
    {
        System.Collections.ArrayList NewArray = new System.Collections.ArrayList();
        // The copy holds the same strings but a separate list, so adding or removing entries does
        // not affect MsgNames.
        foreach (string strMsgType in _msgNames)
        {
            NewArray.Add(strMsgType);
        } 
        return NewArray;
    }

    //copied from MSV v2, allows to parse used messages with additional description after : or ;
    public bool ParseMessagesList()
    {
        bool ret = true;

        //init list
        _msgNames.Clear();
        _ACKmsgNames.Clear();

        //does file exist?
        if (File.Exists(_pathToList))
        {
            //parse file
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(_pathToList);
                // Lines are read until ReadLine returns null at end of file; lines of only
                // whitespace are skipped.
                string strLine = sr.ReadLine();
                while (strLine != null)
                {
                    //skip empty lines
                    if (strLine.Trim() == "")
                    {
                        strLine = sr.ReadLine();
                    }
                    else
                    {
                        ParseMessageLine(strLine);
                        strLine = sr.ReadLine();
                    }
                } // end: while (strLine != null)
            }
            catch (Exception e)
            {
                // On a read failure the exception text goes to the front of the names list, so
                // callers showing the list see the error first; names parsed before the failure
                // stay after it.
                _msgNames.Insert(0, e.Message);
                ret = false;
            }
            finally
            {
                if (sr != null)
                    sr.Close();
            }
        } // end: if(File.Exists(PathToList))
        else
        {
            // A missing file leaves one entry, the error text, in the names list and returns
            // false, so a caller must check the result before treating entries as message types.
            _msgNames.Add("File " + _pathToList + " doesn't exist!");
            ret = false;
        }

        return ret;
    } // end: void ParseMessagesList(string PathToList)

    //copied from MSV v2, this could be done better
    //parse a single liofn from messages list
    private void ParseMessageLine(string line)
    {
        string strMsgName = "";
        int nPos = GetSeparatorPosition(line);
        if (nPos >= 0)
        {
            // Only the text before the separator is kept, untrimmed; for "ADT_A01: admit" the name
            // is "ADT_A01". A line with neither separator adds nothing.
            strMsgName = line.Substring(0, nPos);
            _msgNames.Add(strMsgName);
            //also put it in ACK messages if it's type of ACK^
            if (strMsgName.Length >= 3 && strMsgName.Substring(0, 3).ToUpper() == "ACK")
                _ACKmsgNames.Add(strMsgName);
        }
    } // end: void ParseMessageLine(string line)

    //copied from MSV v2, this could be done better
    //:  - used msgs
    //;  - not used messages
    private int GetSeparatorPosition(string MsgLine)
    {
        //find one of separators: ":" or ";" - the first one found is the separator
        int nPos = MsgLine.IndexOf(":");
        // A colon always wins over a semicolon, even when the semicolon comes first; "A;b:c"
        // splits at the colon, giving "A;b".
        if (nPos < 0)
            nPos = MsgLine.IndexOf(";");
        return nPos;
    } // end: int GetSeparatorPosition(string MsgLine)

    //find message in messages list
    //these are standard strings, but just in case...
    public bool IsMessageInList(string MsgName)
    {
        //always accept responses
        if (MsgName.ToUpper().Contains("ACK"))
            return true;
        
        //find in list
        foreach(string strLine in _msgNames)
        {
            // The list match is exact and case-sensitive, unlike the ACK test above.
            if (strLine == MsgName)
                return true;
        }
        //not found
        return false;
    }
} // end: public class MessagesListParser
