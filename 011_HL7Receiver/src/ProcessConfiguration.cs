/*
 * Holds the settings used when a received message is processed. These are save flags with a target
 * folder, flags for running an external executable with its path and argument choices, and an
 * optional alternative response buffer. Every value is set once in the constructor and read
 * through getter-only properties, so a new instance is needed to change any setting. The
 * constructor also builds the XMessage from the version folder, the message version, a type file
 * in that folder and the segment separator.
 */
#region

using System.IO;
using HL7MSG;

#endregion

namespace HL7Receiver
{
    public class ProcessConfiguration
    {
        private bool _AltRespMess;
        /// <summary>
        /// Holds the caller's array reference, not a copy.
        /// </summary>
        private byte[] _AltRespMessBuffer;
        private string _ExePath;
        private string _FilesFolder;
        private bool _HL7Param;
        private bool _runEXE;
        private bool _saveAsHL7;
        private bool _saveAsXml;
        private bool _saveAsXmlV2;
        private bool _saveMess;
        private bool _XmlParam;
        private bool _XmlParamV2;
        private XMessage _xMess;

        public string FilesFolder
        {
            get { return _FilesFolder; }
        }

        public bool SaveMess
        {
            get { return _saveMess; }
        }

        public bool SaveAsHL7
        {
            get { return _saveAsHL7; }
        }

        public bool SaveAsXml
        {
            get { return _saveAsXml; }
        }

        public bool SaveAsXmlV2
        {
            get { return _saveAsXmlV2; }
        }

        public string ExePath
        {
            get { return _ExePath; }
        }

        public bool RunEXE
        {
            get { return _runEXE; }
        }

        public bool HL7Param
        {
            get { return _HL7Param; }
        }

        public bool XmlParam
        {
            get { return _XmlParam; }
        }

        public bool XmlParamV2
        {
            get { return _XmlParamV2; }
        }

        public bool SendAlternativeResponseMessage
        {
            get { return _AltRespMess; }
        }

        /// <summary>
        /// Returns the stored array itself, so a caller that changes its bytes changes what later
        /// readers see.
        /// </summary>
        public byte[] AlternativeResponseMessageBuffer
        {
            get { return _AltRespMessBuffer; }
        }

        public XMessage XMess
        {
            get { return _xMess; }
        }

        /// <summary>
        /// Arguments are stored unchecked and in positional order. saveAsXmlV2 and XmlParamV2 come
        /// after the response buffer, so callers must match this order, not the field order.
        /// </summary>
        public ProcessConfiguration(bool SaveMess, string FilesFolder, bool saveAsHL7, bool saveAsXml, bool RunExe,
            string ExePath, bool HL7Param, bool XmlParam, bool AltRespMess, byte[] AltRespMessBuff, bool saveAsXmlV2,
            bool XmlParamV2, string PathToVers, string MessVers, string SegmentSeparator)
        {
            _saveMess = SaveMess;
            _FilesFolder = FilesFolder;
            _saveAsHL7 = saveAsHL7;
            _saveAsXml = saveAsXml;
            _saveAsXmlV2 = saveAsXmlV2;
            _runEXE = RunExe;
            _ExePath = ExePath;
            _HL7Param = HL7Param;
            _XmlParam = XmlParam;
            _XmlParamV2 = XmlParamV2;

            _AltRespMess = AltRespMess;
            _AltRespMessBuffer = AltRespMessBuff;

            // The type file path is derived from PathToVers. For example, "C:\HL7" gives
            // "C:\HL7\hl7types.xml". A null PathToVers makes Path.Combine throw
            // ArgumentNullException. Because this step runs last, a failure here leaves no
            // constructed object.
            _xMess = new XMessage(PathToVers, MessVers, Path.Combine(PathToVers, "hl7types.xml"), SegmentSeparator);
        }
    }
}
