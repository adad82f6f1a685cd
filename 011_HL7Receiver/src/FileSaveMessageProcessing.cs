/*
 * Handles each received HL7 message by logging it, optionally saving it as .hl7 text and in two
 * XML forms under a timestamped name, and optionally launching a configured executable with those
 * paths as arguments. All behaviour is driven by the ProcessConfiguration assigned through
 * Configuration, which must be set before Process or GetAlternativeResponseMessage is called. Log
 * text accumulates in memory, is trimmed to about the last 10000 characters after each message,
 * and is also written to a file between StartLogToFile and StopLogToFile.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Diagnostics;

using IHL7;
using HL7MSG;

namespace HL7Receiver
{
    public class FileSaveMessageProcessing : IMessageProcessor
    {

        ProcessConfiguration _conf = null;
        StringBuilder _log = null;
        /// <summary>
        /// Controls whether AppendToLog also writes to _sw; StartLogToFile sets it only after the
        /// writer opens.
        /// </summary>
        bool _LogStarted = false;
        System.IO.StreamWriter _sw = null;

        #region Public Properties

        public ProcessConfiguration Configuration
        {
            get
            {
                return _conf;
            }
            set
            {
                _conf = value;
            }
        }

        public bool LogStarted
        {
            get
            {
                return _LogStarted;
            }
            set
            {
                _LogStarted = value;
            }
        }

        public StreamWriter LogStream
        {
            get
            {
                return _sw;
            }
        }

        #endregion
 
        #region Constructor

        public FileSaveMessageProcessing()
        {
            _log = new StringBuilder();
            _sw = null;
            _LogStarted = false;
        }

        #endregion

        #region Log

        public void AppendToLog(string ToAppend)
        {
            _log.AppendLine(ToAppend);
            // Each line reaches the file at once because StartLogToFile turns on AutoFlush.
            if (_LogStarted) _sw.WriteLine(ToAppend);
        }

        public void StartLogToFile(string PathToLog)
        {
            try
            {
                // Opens in append mode, so earlier log content is kept; if opening fails the
                // exception is swallowed and logging stays in memory only.
                _sw = new StreamWriter(PathToLog, true);
                _sw.AutoFlush = true;
                _LogStarted = true;
            }
            catch (Exception)
            {
            }
        }

        public void StopLogToFile()
        {
            if (_sw != null)
            {
                _sw.Close();
                _sw.Dispose();
                _sw = null;
            }
            // Cleared even when no writer was open, so later AppendToLog calls only buffer in
            // memory.
            _LogStarted = false;
        }

        public string GetLog()
        {
            return _log.ToString();
        }

        #endregion

        #region Logging

        public void Process(IMessage inMessage, string RemoteAppName,
            string RemoteAppFacility, string msgStr)
        {
            try
            {
                AppendToLog(" ");
                AppendToLog(System.DateTime.Now.ToLongTimeString() + " Message received:");
                string msg = inMessage.ToString();
                // HL7 segments are separated by a bare carriage return; adding a line feed puts
                // each segment on its own log line.
                AppendToLog(msg.Replace("\r","\r\n"));

                // For example, a type "ADT^A01" becomes "ADTA01", and BuildFileName turns it into
                // "ADTA01_" plus a millisecond timestamp and ".hl7".
                string baseFileName = inMessage.GetMessageType().Replace("^", "");
                foreach (char c in Path.GetInvalidFileNameChars())
                    baseFileName = baseFileName.Replace(c.ToString(), "");
                // FilesFolder is concatenated directly, so it must end with its own path
                // separator.
                string sFileName = _conf.FilesFolder + BuildFileName(baseFileName);
                string sxmlFileName = sFileName.Replace(".hl7", ".xml");
                // The XML names reuse the same stem, differing only in the ".xml" or "_V2.xml"
                // ending.
                string sxmlFileNameV2 = sFileName.Replace(".hl7", "_V2.xml");

                if (_conf.SaveMess == true)
                {
                    if (_conf.SaveAsHL7 == true)
                    {
                        // Overwrites any existing file and writes with the system default
                        // encoding.
                        StreamWriter sw = new StreamWriter(sFileName, false, System.Text.Encoding.Default);
                        sw.Write(msg);
                        sw.Close();
                        AppendToLog("Saved in: " + sFileName);
                    }
                    if (_conf.SaveAsXmlV2 == true)
                    {
                        XmlDocument xd = _conf.XMess.HL7XMLV2(inMessage); 
                        xd.Save(sxmlFileNameV2);
                        AppendToLog("Saved in: " + sxmlFileNameV2);
                    }
                    if (_conf.SaveAsXml == true)
                    {
                        msg = inMessage.WriteXML();
                        XmlDocument xd = new XmlDocument();
                        // Loading the WriteXML output before saving means malformed XML throws
                        // here and is handled by the catch below.
                        xd.LoadXml(msg);
                        xd.Save(sxmlFileName);
                        AppendToLog("Saved in: " + sxmlFileName);
                    }
                }

                if (_conf.RunEXE == true )
                {
                    Process myProcess = new Process();
                    myProcess.StartInfo.FileName = _conf.ExePath;
                    // Each selected path is passed as its own quoted parameter.
                    myProcess.StartInfo.Arguments = ((_conf.HL7Param ? "\"" + sFileName + "\" " : "") 
                        + (_conf.XmlParam ? "\"" + sxmlFileName + "\" " : "") 
                        + (_conf.XmlParamV2 ? "\"" + sxmlFileNameV2 + "\"" : "")).Trim();
                    // The process is started without waiting for it to finish.
                    myProcess.Start();
                }

                CheckLogLength();

            }
            catch (Exception e)
            {
                // The error is logged, then rethrown as an ApplicationException carrying only the
                // message text.
                AppendToLog("Error:" + e.Message);
                throw new ApplicationException(e.Message);
            }
        }

        #endregion

        #region Build a valid alternative response

        /// <summary>Build a valid alternative response</summary>
        /// <returns>If alternative response option is not activated returns null</returns>
        public Byte[] GetAlternativeResponseMessage(bool asXML2)
        {
            if (_conf.SendAlternativeResponseMessage == true
                && _conf.AlternativeResponseMessageBuffer != null)
            {
                // With asXML2 the stored buffer is converted through XMess; otherwise the stored
                // buffer is returned as is.
                if (asXML2) return _conf.XMess.ConvertMessageBufferToXML(_conf.AlternativeResponseMessageBuffer);
                else
                    return _conf.AlternativeResponseMessageBuffer;
            }
            else
                return null;
        }

        #endregion      

        #region Check log length

        private void CheckLogLength()
        {
            // For example, at 10450 characters the first 450 are removed, then the rest of the cut
            // line up to the first CRLF, so the log starts on a line boundary.
            int len = _log.ToString().Length;
            if (len > 10000)
            {
                _log.Remove(0, len - 10000);
                int newln = _log.ToString().IndexOf("\r\n");
                if (newln >= 0)
                    _log.Remove(0, newln + 2);
            }
        }

        #endregion

        #region BuildFileName

        private string BuildFileName(string EvType)
        {
            // Two messages of the same type in the same millisecond get the same name, and the
            // later save overwrites the earlier one.
            return EvType + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".hl7";
        }

        #endregion

    }
}
