/*
 * Loads the definitions for one message version from a folder: a segment definition file and a
 * message rules file, each named by a fixed prefix plus the version string. Segments are read
 * first because each rules line is parsed against them into an HL7MessageStructure, while parse
 * failures are kept as text per event type. Callers then look up structures by event type, with a
 * fallback to a generic three-letter key, get their XML, or create messages that use the
 * configured segment separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using IHL7;

namespace HL7Library
{
    public class HL7Structure:IFlavor
    {
        private List<HL7Segment> _allSegments = new List<HL7Segment>();
        private List<HL7MessageStructure> _HL7MessageStructures = new List<HL7MessageStructure>();
        /// <summary>
        /// Each entry is the event type, a space, and the exception message.
        /// </summary>
        private List<string> _HL7MessageStructuresErrors = new List<string>();

        private string _PathToDefinitions;
        private string _MessageVersion;
        private string _SegmentSeparator;

        public string PathToDefinitions
        {
            get { return _PathToDefinitions; }
        }

        public string MessageVersion
        {
            get { return _MessageVersion; }
        }

        public string SegmentSeparator
        {
            get { return _SegmentSeparator; }
        }

        public HL7Structure(string PathToDefinitions, string MessageVersion, string SegmentSeparator)
        {
            // Segments have to be loaded before message structures, because parsing a structure
            // looks segments up by name.
            LoadSegments(PathToDefinitions,MessageVersion);
            LoadMessagesStructures(PathToDefinitions,MessageVersion);
            _PathToDefinitions = PathToDefinitions;
            _MessageVersion = MessageVersion;
            _SegmentSeparator = SegmentSeparator;
        }

        /// <summary>
        /// Only the rules file is read again; the segment definitions loaded at construction are
        /// kept.
        /// </summary>
        public void ReloadStructure()
        {
            LoadMessagesStructures(_PathToDefinitions, _MessageVersion);
        }

        public HL7Segment GetSegment(string SegName)
        {
            foreach (HL7Segment seg in _allSegments)
            {
                if (seg.Name == SegName)
                {
                    return seg;
                }
            }
            return null;
        }

        /// <summary>
        /// A line starting with a non-digit is a segment name, and a line starting with a digit
        /// defines a field. The name is set on the pending segment and a fresh one opens after it,
        /// so fields read before a name line belong to that name. For example, digit lines followed
        /// by "PID" give a PID segment holding those fields.
        /// </summary>
        private void LoadSegments(string PathToDefinitions, string MessageVersion)
        {
            _allSegments.Clear();
            string pathToSegDefs = System.IO.Path.Combine(PathToDefinitions, "segDefs" + MessageVersion);
            if (File.Exists(pathToSegDefs))
            {
                StreamReader sr = null;
                Int32 idx = 0;
                try
                {
                    sr = new StreamReader(pathToSegDefs);
                    string ss = sr.ReadLine();
                    _allSegments.Add(new HL7Segment());
                    HL7Segment seg = _allSegments[_allSegments.Count - 1];
                    while (ss != null)
                    {
                        if (ss.Trim() == "")
                        {
                            ss = sr.ReadLine();
                            continue;
                        }
                        // Only the first character decides whether a line is a name line or a
                        // field line.
                        if (!Int32.TryParse(ss.Substring(0, 1), out idx))
                        {
                            seg.Name = ss.Trim();
                            _allSegments.Add(new HL7Segment());
                            seg = _allSegments[_allSegments.Count - 1];
                        }
                        else
                        {
                            seg.AddField(ss);
                        }
                        ss = sr.ReadLine();
                    }
                }
                finally
                {
                    if (sr != null)
                        sr.Close();
                    // The last pending segment never received a name, so it is removed, together
                    // with any fields read after the final name line.
                    if (_allSegments.Count > 0 && _allSegments[_allSegments.Count - 1].Name == null)
                    {
                        _allSegments.RemoveAt(_allSegments.Count-1);
                    }
                }
            }
        }

        private void LoadMessagesStructures(string PathToDefinitions, string MessageVersion)
        {
            _HL7MessageStructures.Clear();
            _HL7MessageStructuresErrors.Clear();
            string pathToMesgStrcs = System.IO.Path.Combine(PathToDefinitions, "msgRules" + MessageVersion);
            if (File.Exists(pathToMesgStrcs))
            {
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(pathToMesgStrcs);
                    string ss = sr.ReadLine();
                    while (ss != null)
                    {
                        if (ss.Trim() == "")
                        {
                            ss = sr.ReadLine();
                            continue;
                        }
                        ParseMessageLine(ss);
                        ss = sr.ReadLine();
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (sr != null)
                        sr.Close();
                }
             }
        }

        /// <summary>
        /// A line holds an event type, a separator and a structure. With ':' the structure text is
        /// parsed. With ';' the text names an event type read earlier, whose entity list is shared.
        /// For "B;A", B reuses A's entities only if A's line came first; otherwise nothing is
        /// added.
        /// </summary>
        private void ParseMessageLine(string line)
        {
            string EvType = "";
            string Structure = "";
            string Separator = "";
            Int32 Indx =  GetSeparatorPosition(line, out Separator);
            if (Indx >= 0)
            {
                EvType = line.Substring(0, Indx);
                Structure = line.Substring(Indx + 1);
                if (Separator == ";")
                {
                    foreach (HL7MessageStructure ms0 in _HL7MessageStructures)
                    {
                        if (ms0.EventType == Structure)
                        {
                            _HL7MessageStructures.Add(new HL7MessageStructure(EvType, ms0.Entities,ms0.MyErrors));
                            return;
                        }
                    }
                }
                else
                {
                    try
                    {
                        _HL7MessageStructures.Add(new HL7MessageStructure(EvType, Structure, _allSegments));
                    }
                    catch (Exception ex)
                    { 
                        _HL7MessageStructuresErrors.Add(EvType+" "+ex.Message);
                    }

                }
            }
        }

        /// <summary>
        /// A colon anywhere takes precedence, and a semicolon is looked for only when there is no
        /// colon; -1 means neither was found.
        /// </summary>
        private Int32 GetSeparatorPosition(string MsgLine, out string Separator)
        {
            int i = MsgLine.IndexOf(":");
            if (i < 0)
            {
                i = MsgLine.IndexOf(";");
                Separator = ";";
            }
            else
            {
                Separator = ":";
            }
            return i;
        }

        /// <summary>
        /// Matches either exactly or, for names of three or more characters, a generic entry made
        /// of the first three characters plus "XXX". Whichever of the two comes first in load order
        /// wins, so "ADTA01" also matches "ADTXXX".
        /// </summary>
        public HL7MessageStructure FindMessageStructureByEventType(string EvType)
        {
            string _EvType = "";
            if (EvType != null && EvType.Length > 2)
            {
                _EvType = EvType.Substring(0, 3) + "XXX";
            }
            foreach (HL7MessageStructure ms0 in _HL7MessageStructures)
            {
                if (ms0.EventType == EvType)
                {
                    return ms0;
                }
                if (ms0.EventType == _EvType)
                {
                    return ms0;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first stored error that contains the event type, with every occurrence of
        /// that event type removed, or an empty string when there is none.
        /// </summary>
        public string FindMessageErrorByEventType(string EvType)
        {
            foreach (string sss in _HL7MessageStructuresErrors)
            {
                if (sss.Contains(EvType))
                {
                    return sss.Replace(EvType, "");
                }
            }
            return "";
        }

        public string GetMyXML(string EvType)
        {
            HL7MessageStructure HLMS = FindMessageStructureByEventType(EvType);
            if (HLMS != null)
            {
                return HLMS.GetMyXML();
            }
            return null;
        }

        /// <summary>
        /// Each new message is given this structure and its segment separator.
        /// </summary>
        public IMessage CreateMessage()
        {
            return new HL7Message(this, _SegmentSeparator);
        }
    }

}
