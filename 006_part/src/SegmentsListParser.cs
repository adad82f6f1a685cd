using System;
using System.Collections.Generic;
using System.IO;

/*==================================================
 *   SegmentsListParser class
 *   
 *   This class handles simple text file format
 *   delivered with main AMT message lile AMT1.txt
 *   File is read and segment names are added
 * ==================================================*/
public class SegmentsListParser
{
    /// <summary>
    /// These fields are static, so all instances share one segment list and the path of the last
    /// file read.
    /// </summary>
    private static string _pathToRules;
    //DYNAMIC list of segment names
    private static List<string> _segList = new List<string>();

    //constructors
    public SegmentsListParser()
    {

    }

    //constructor 2
    public SegmentsListParser(string PathToRules)
    {
        //if the text files have been used already don't read again
        if (_pathToRules != PathToRules)
        {
            _pathToRules = PathToRules; //AMT1.txt
            if (File.Exists(_pathToRules))
            {
                ReadSegments();
            }
            else
                _segList.Clear();
        } // end: if (_pathToRules != PathToRules)
    } // end: public SegmentsListParser(string PathToRules)

    //allow to reload text file at runtime
    public void Reload()
    {
        ReadSegments();
    }

    //check whether segment is in the list
    //this allows dynamic segment list setup
    public bool IsSegmentInList(string SegName)
    {
        foreach (string strSeg in _segList)
        {
            // The match is exact and case-sensitive, against trimmed names.
            if (strSeg == SegName)
                return true;
        }
        return false;
    }

    //parse text file with available segment names
    //this file contains segment names
    private void ReadSegments()
    {
        // remove previously read segments
        _segList.Clear();

        // read file
        StreamReader sr = null;
        int nSegOrder = 0;
        try
        {
            sr = new StreamReader(_pathToRules);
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
                    //we should have segment name in a single line
                    //lines that begin with a number are not segment names
                    if (!int.TryParse(strLine.Substring(0, 1), out nSegOrder))
                    {
                        _segList.Add(strLine.Trim());
                    }
                    strLine = sr.ReadLine();
                }
            } // end: while (strLine != null)
        }
        catch (Exception)
        {
        }
        finally
        {
            if (sr != null)
                sr.Close();
        }
    } // end: void ReadSegments()

} // end: class SegmentsListParser
