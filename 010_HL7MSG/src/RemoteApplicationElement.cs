using System;
using System.Configuration;

namespace HL7MSG
{
    /// <summary>
    /// Configuration element for one remote HL7 application, read from an "add" entry of the
    /// applications collection. Boolean attributes are converted by the configuration system from
    /// their string defaults.
    /// </summary>
    public class RemoteApplicationElement : ConfigurationElement
    {

        /// <summary>
        /// Is the application active
        /// </summary>
        [ConfigurationProperty("IsActive", DefaultValue = "false", IsRequired = true)]
        public bool IsActive
        {
            get { return (bool)this["IsActive"]; }
            set { this["IsActive"] = value; }
        }

        /// <summary>
        /// Is the application send outgoing (response) messages
        /// </summary>
        [ConfigurationProperty("Send", DefaultValue = "false", IsRequired = true)]
        public bool Send
        {
            get { return (bool)this["Send"]; }
            set { this["Send"] = value; }
        }

        /// <summary>
        /// Is the application send incomming (request) messages
        /// </summary>
        [ConfigurationProperty("Receive", DefaultValue = "false", IsRequired = true)]
        public bool Receive
        {
            get { return (bool)this["Receive"]; }
            set { this["Receive"] = value; }
        }

        /// <summary>
        /// Is the application send acknowledge message on resived messages
        /// </summary>
        [ConfigurationProperty("SendAck", DefaultValue = "true", IsRequired = false)]
        public bool SendAcknowledge
        {
            // Optional; when the attribute is absent this reads true, unlike Send and Receive,
            // which default to false.
            get { return (bool)this["SendAck"]; }
            set { this["SendAck"] = value; }
        }

        /// <summary>
        /// Is the application send application Acknowledgment message on resived messages
        /// </summary>
        [ConfigurationProperty("ReceiveAck", DefaultValue = "true", IsRequired = false)]
        public bool ReceiveAcknowledge
        {
            get { return (bool)this["ReceiveAck"]; }
            set { this["ReceiveAck"] = value; }
        }

        /// <summary>
        /// Remote Application Name
        /// </summary>
        [ConfigurationProperty("RemoteApplicationName", DefaultValue = "", IsRequired = true)]
        public string RemoteApplicationName
        {
            get { return (string)this["RemoteApplicationName"]; }
            set { this["RemoteApplicationName"] = value; }
        }

        /// <summary>
        /// Remote Application Facility
        /// </summary>
        [ConfigurationProperty("RemoteApplicationFacility", DefaultValue = "", IsRequired = true)]
        public string RemoteApplicationFacility
        {
            get { return (string)this["RemoteApplicationFacility"]; }
            set { this["RemoteApplicationFacility"] = value; }
        }

        /// <summary>
        /// The Host name of the computer the remote application is running on
        /// </summary>
        [ConfigurationProperty("RemoteApplicationHostName", DefaultValue = "", IsRequired = true)]
        public string RemoteApplicationHostName
        {
            get { return (string)this["RemoteApplicationHostName"]; }
            set { this["RemoteApplicationHostName"] = value; }
        }

        /// <summary>
        /// The port the remote application is listening
        /// </summary>
        [ConfigurationProperty("RemoteApplicationPort", DefaultValue = "", IsRequired = true)]
        public string RemoteApplicationPort
        {
            // Kept as a string, so callers must parse it; the empty default is not a valid port
            // number.
            get { return (string)this["RemoteApplicationPort"]; }
            set { this["RemoteApplicationPort"] = value; }
        }




        /// <summary>
        /// Should this remote application use spicific XML mapping
        /// </summary>
        [ConfigurationProperty("UseSpecificXML", DefaultValue = "false", IsRequired = false)]
        public bool UseSpecificXML
        {
            get { return (bool)this["UseSpecificXML"]; }
            set { this["UseSpecificXML"] = value; }
        }

        /// <summary>
        /// When using specific XMl mapping and rule was not found should we use default rule
        /// </summary>
        [ConfigurationProperty("UseDefaultWhenRuleNotFound", DefaultValue = "false", IsRequired = false)]
        public bool UseDefaultWhenRuleNotFound
        {
            get { return (bool)this["UseDefaultWhenRuleNotFound"]; }
            set { this["UseDefaultWhenRuleNotFound"] = value; }
        }

        /// <summary>
        /// The app sending config Version
        /// </summary>
        [ConfigurationProperty("AppConfigurationVersion", DefaultValue = "", IsRequired = false)]
        public string AppConfigurationVersion
        {
            get
            {
                // Normalises the version to start with a dot, so "251" reads as ".251" and ".251"
                // stays as it is. An empty value is returned unchanged.
                string ver = (string)this["AppConfigurationVersion"];

                if (ver != null)
                {
                    if (ver.Length>0)
                    {
                        if (ver.Substring(0, 1) != ".")
                        {
                            ver = "." + ver;
                        }
                    }
                }
                
                return ver; 
            }
            set { this["AppConfigurationVersion"] = value; }
        }

        /// <summary>
        /// The mapping file to use when using specific configuration
        /// </summary>
        [ConfigurationProperty("AppMappingFile", DefaultValue = "", IsRequired = false)]
        public string AppMappingFile
        {
            get { return (string)this["AppMappingFile"]; }
            set { this["AppMappingFile"] = value; }
        }

        /// <summary>
        /// Is the message version the application send/receive 
        /// </summary>
        [ConfigurationProperty("IsXMLV2", DefaultValue = "false", IsRequired = false)]
        public bool IsXMLV2
        {
            get { return (bool)this["IsXMLV2"]; }
            set { this["IsXMLV2"] = value; }
        }

        /// <summary>
        /// The app sending configuration folder to set (should not include Version)
        /// </summary>
        [ConfigurationProperty("OutputFolder", DefaultValue = "", IsRequired = false)]
        public string OutputFolder
        {
            get { return (string)this["OutputFolder"]; }
            set { this["OutputFolder"] = value; }
        }

      

        /// <summary>
        /// (Only one) is the default application per message
        /// </summary>
        [ConfigurationProperty("IsDefault", DefaultValue = "false", IsRequired = false)]
        public bool IsDefault
        {
            // Nothing here enforces that only one element has this set; the collection or its
            // callers must check it.
            get { return (bool)this["IsDefault"]; }
            set { this["IsDefault"] = value; }
        }

        /// <summary>
        /// The remote application version
        /// </summary>
        [ConfigurationProperty("Version", DefaultValue = "0.0", IsRequired = false)]
        public string Version
        {
            get { return (string)this["Version"]; }
            set { this["Version"] = value; }
        }
        
        /// <summary>
        /// The safe constructor
        /// </summary>
        public RemoteApplicationElement()
        {
        }

        /// <summary>
        /// is the same remote application definition 
        /// </summary>
        public bool IsEqual(RemoteApplicationElement compareTo)
        {
            // String comparisons are ordinal and case-sensitive, so "HOST" and "host" count as
            // different applications.
            if (  this.RemoteApplicationName == compareTo.RemoteApplicationName &&
                  this.RemoteApplicationHostName == compareTo.RemoteApplicationHostName &&
                  this.RemoteApplicationFacility == compareTo.RemoteApplicationFacility &&
                  this.RemoteApplicationPort == compareTo.RemoteApplicationPort  )
            {
                return true;
            }

            return false;
        }



    }
}
