/*
 * Reads application settings with fallback defaults, upgrades older configuration files by adding
 * missing keys, and manages a collection of remote application entries keyed by name. The static
 * upgrade methods add only the keys that are absent and report whether anything changed, saving
 * only when asked. Each instance property looks up one key and returns a fixed default when the
 * key is missing or its value fails to convert, because the exception is caught. The remote
 * application list is loaded once and cached, and lookups by sending name and facility choose
 * which message flavor to parse with. The static MsgVersion and StaticSegmentSeparator feed a
 * lazily built, shared flavor.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using HL7Library;
using IHL7;

namespace HL7MSG
{
    /// <summary>
    /// Configuration collection of remote application elements, keyed by RemoteApplicationName
    /// through getKey.
    /// </summary>
    public class RemoteApplicationsList : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new RemoteApplicationElement();
        }
        /// <summary>
        /// Because the key is the name, the string indexer and Remove locate elements by name.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            RemoteApplicationElement r = (RemoteApplicationElement)element;
            return getKey(r);
        }

        public RemoteApplicationElement this[int index]
        {
            get
            {
                return (RemoteApplicationElement)BaseGet(index);
            }
            // Replaces the element at index: any existing element there is removed first, then the
            // new one is inserted at the same position.
            set
            {
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }
                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Looks the element up by its name key; BaseGet returns null when no element has that
        /// name.
        /// </summary>
        public RemoteApplicationElement this[string name]
        {
            get
            {
                return (RemoteApplicationElement)BaseGet(name);
            }
        }

        // Maintain a count of the number of items in the current list.
        public new int Count
        {
            get { return base.Count; }
        }

        // Determine the index of a specific item in the collection.
        public int IndexOf(RemoteApplicationElement remAppl)
        {
            return BaseIndexOf(remAppl);
        }

        //remove item at
        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }
        
        // Add an item to the current collection.
        public void Add(RemoteApplicationElement item)
        {
            BaseAdd(item);
        }

        // Remove all items from the current collection.
        public void Clear()
        {
            BaseClear();
        }

        /// <summary>
        /// Membership is decided by position lookup; an index of -1 means absent.
        /// </summary>
        public bool Contains(RemoteApplicationElement item)
        {
            return (BaseIndexOf(item) >= 0);
        }

        // Copy the current collection.
        public void CopyTo(RemoteApplicationElement[] array, int arrayIndex)
        {
            base.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Always reports false, without consulting the base collection's read-only state.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        // Remove a specific item from the current collection.
        public bool Remove(RemoteApplicationElement item)
        {
            // Returns false without changing the collection when the item is absent; otherwise it
            // removes by name key.
            if (BaseIndexOf(item) >= 0)
            {
                BaseRemove(getKey(item));
                return true;
            }
            return false;
        }

        private string getKey(RemoteApplicationElement remAppl)
        {
            return remAppl.RemoteApplicationName;
        }
    }




    /// <summary>
    /// Wraps one Configuration object; the static members hold process-wide flavor state shared by
    /// every instance.
    /// </summary>
    public class ConfigurationHandler
    {
        //required for creating segments
        private static string _msgVers = ".251";
        /// <summary>
        /// Default segment separator, a carriage return; used only when flv builds a flavor.
        /// </summary>
        private static string _StaticSegmentSeparator = "\r";

        /// <summary>
        /// Cached flavor; null until flv is first read, and cleared again when MsgVersion changes.
        /// </summary>
        private static IFlavor _flv = null;


        Configuration _config;
        /// <summary>
        /// Cache filled on the first read of Remote_Applications_List; nothing in this class
        /// refreshes it afterwards.
        /// </summary>
        private List<RemoteApplicationElement> m_Remote_Applications_List;

        public ConfigurationHandler(Configuration config)
        {
            _config = config;
        }

        /// <summary>
        /// Adds the four hot-folder keys with defaults when absent, leaving existing values
        /// untouched. It returns true if any key was added and saves the full file only when
        /// something changed and SaveToFile is true.
        /// </summary>
        public static bool UpgradeConfigFileToVersion1_3(ref System.Configuration.Configuration config, bool SaveToFile)
        {
            bool updateNeeded = false;
            if (config.AppSettings.Settings["IsHotFolder"] == null)
            {
                config.AppSettings.Settings.Add("IsHotFolder", "false");
                updateNeeded = true;
            }

            if (config.AppSettings.Settings["IncomingHotFolderPath"] == null)
            {
                config.AppSettings.Settings.Add("IncomingHotFolderPath", "");
                updateNeeded = true;
            }

            if (config.AppSettings.Settings["OutgoingHotFolderPath"] == null)
            {
                config.AppSettings.Settings.Add("OutgoingHotFolderPath", "");
                updateNeeded = true;
            }

            if (config.AppSettings.Settings["IncomingHotFolderFilter"] == null)
            {
                config.AppSettings.Settings.Add("IncomingHotFolderFilter", "*.*");
                updateNeeded = true;
            }

            if (updateNeeded && SaveToFile) { config.Save(ConfigurationSaveMode.Full); }
            return updateNeeded;
        }

        /// <summary>
        /// Same pattern for two keys; the MaxMessageLength default of 16384 matches the fallback of
        /// the MaxMessageLength property.
        /// </summary>
        public static bool UpgradeConfigFileToVersion1_4(ref System.Configuration.Configuration config, bool SaveToFile)
        {
            bool updateNeeded = false;
            if (config.AppSettings.Settings["MultipleDestinations"] == null)
            {
                config.AppSettings.Settings.Add("MultipleDestinations", "false");
                updateNeeded = true;
            }

            if (config.AppSettings.Settings["MaxMessageLength"] == null)
            {
                config.AppSettings.Settings.Add("MaxMessageLength", "16384");
                updateNeeded = true;
            }

            if (updateNeeded && SaveToFile) { config.Save(ConfigurationSaveMode.Full); }
            return updateNeeded;
        }

        public static bool UpgradeConfigFileToVersion2_2(ref System.Configuration.Configuration config, bool SaveToFile)
        {
            bool updateNeeded = false;
            if (config.AppSettings.Settings["GetSendingFromIncomingMessage"] == null)
            {
                config.AppSettings.Settings.Add("GetSendingFromIncomingMessage", "false");
                updateNeeded = true;
            }

            // The separator is stored as hex text that GetSegmentSeparator turns into characters,
            // so "0xD" becomes "\r".
            if (config.AppSettings.Settings["SegmentSeparator"] == null)
            {
                config.AppSettings.Settings.Add("SegmentSeparator", "0xD"); //windows type <CR> [13]
                updateNeeded = true;
            }

            if (updateNeeded && SaveToFile) { config.Save(ConfigurationSaveMode.Full); }
            return updateNeeded;
        }

        /// <summary>
        /// Adds five plain keys, ensures the RemoteApplications section exists, then migrates each
        /// remote application entry from the top-level settings, or creates one entry when the
        /// section is empty. The migration reads SendAcknowledge, ReceiveAcknowledge,
        /// MsgConfigVersion, OutgoingHotFolderPath and the four RemoteApplication* keys through
        /// .Value, so those keys must exist; OutgoingHotFolderPath is added by
        /// UpgradeConfigFileToVersion1_3.
        /// </summary>
        public static bool UpgradeConfigFileToVersion2_3(ref System.Configuration.Configuration config, bool SaveToFile)
        {
            bool updateNeeded = false;
            if (config.AppSettings.Settings["SaveMessages"] == null)
            {
                config.AppSettings.Settings.Add("SaveMessages", "false");
                updateNeeded = true;
            }
            if (config.AppSettings.Settings["PathToSaveFiles"] == null)
            {
                config.AppSettings.Settings.Add("PathToSaveFiles", "");
                updateNeeded = true;
            }
            if (config.AppSettings.Settings["InboundEnabled"] == null)
            {
                config.AppSettings.Settings.Add("InboundEnabled", "true");
                updateNeeded = true;
            }
            if (config.AppSettings.Settings["OutboundEnabled"] == null)
            {
                config.AppSettings.Settings.Add("OutboundEnabled", "true");
                updateNeeded = true;
            }
            if (config.AppSettings.Settings["RunDICOMMApping"] == null)
            {
                config.AppSettings.Settings.Add("RunDICOMMApping", "false");
                updateNeeded = true;
            }


            if (config.Sections == null || config.Sections.Get("RemoteApplications") == null)
            {
                RemoteApplicationsConfigurationHandler r = new RemoteApplicationsConfigurationHandler();
                // The section type string is recorded so the saved file can load the section back
                // with this handler class.
                r.SectionInformation.Type = "HL7MSG.RemoteApplicationsConfigurationHandler,HL7MSG";
                config.Sections.Add("RemoteApplications", r);
                updateNeeded = true;
            }

            //check remote applications
            RemoteApplicationsConfigurationHandler RemoteApplicationsConfigurationSection = null;
            int DefaultIndex = -1;
            // DefaultIndex is the position of the last entry flagged IsDefault, or -1 when none is
            // flagged.
            List<RemoteApplicationElement> remoteApllications = Load_Remote_Applications_List(config, out RemoteApplicationsConfigurationSection, out DefaultIndex);

            if (remoteApllications.Count > 0)
            {
                RemoteApplicationElement defRemAppl = null;
                if (DefaultIndex != -1) 
                {
                    defRemAppl = remoteApllications[DefaultIndex];
                }

                foreach (RemoteApplicationElement remAppl in remoteApllications)
                {
                    // Entries with no AppConfigurationVersion inherit both acknowledgement flags
                    // and MsgConfigVersion from the top-level settings.
                    if (remAppl.AppConfigurationVersion == null || remAppl.AppConfigurationVersion=="")
                    {
                        remAppl.SendAcknowledge = config.AppSettings.Settings["SendAcknowledge"].Value.ToLower() == "true";
                        remAppl.ReceiveAcknowledge = config.AppSettings.Settings["ReceiveAcknowledge"].Value.ToLower() =="true";
                        remAppl.AppConfigurationVersion = config.AppSettings.Settings["MsgConfigVersion"].Value;
                        updateNeeded = true;
                    }
                    // Entries with version "0.0" or none are set to "2.3", take the top-level
                    // acknowledgement flags, and get the top-level outgoing hot folder only when
                    // their own OutputFolder is empty.
                    if (remAppl.Version == null || remAppl.Version == "0.0")
                    {
                        remAppl.Version = "2.3";
                        remAppl.SendAcknowledge = config.AppSettings.Settings["SendAcknowledge"].Value.ToLower() == "true";
                        remAppl.ReceiveAcknowledge = config.AppSettings.Settings["ReceiveAcknowledge"].Value.ToLower() == "true";
                        if (remAppl.OutputFolder == null || remAppl.OutputFolder=="") remAppl.OutputFolder = config.AppSettings.Settings["OutgoingHotFolderPath"].Value;
                        updateNeeded = true;
                    }

                    // Applies only when no default existed at load time: an entry whose name,
                    // host, facility and port all equal the top-level RemoteApplication* settings
                    // is flagged as the default.
                    if (defRemAppl == null &&  remAppl.RemoteApplicationName == config.AppSettings.Settings["RemoteApplicationName"].Value 
                        && remAppl.RemoteApplicationHostName == config.AppSettings.Settings["RemoteApplicationHostName"].Value 
                        && remAppl.RemoteApplicationFacility == config.AppSettings.Settings["RemoteApplicationFacility"].Value 
                        && remAppl.RemoteApplicationPort == config.AppSettings.Settings["RemoteApplicationPort"].Value  &&
                        !remAppl.IsDefault)
                    {
                        remAppl.IsDefault = true;
                        updateNeeded = true;
                    }

                    // The list is reloaded on each pass to pick up a default set just above; if
                    // none is set by the last pass, the first entry becomes the default.
                    Load_Remote_Applications_List(config, out RemoteApplicationsConfigurationSection, out DefaultIndex);
                    // The reference comparison is true only on the final pass; for example, with
                    // three entries and none matching, the third pass finds DefaultIndex -1 and
                    // flags entry 0.
                    if (DefaultIndex == -1 && remAppl == remoteApllications[remoteApllications.Count - 1])
                    {
                        remoteApllications[0].IsDefault = true;
                        updateNeeded = true;
                    }
                }
            }
            else
            {
                //create remote application from main config
                RemoteApplicationElement remAppl = Create_Remote_Application_From_Main_Data(config);

                // The section is guaranteed to exist by the step above, so the single entry built
                // from the top-level settings is added to it.
                RemoteApplicationsConfigurationSection.RemoteApplications.Add(remAppl);
                updateNeeded = true;
            }

            if (updateNeeded && SaveToFile) { config.Save(ConfigurationSaveMode.Full); }
            return updateNeeded;
        }


        public Configuration InitialConfig
        {
            get { return _config; }
        }

        public string Facility
        {
            // A missing key makes Settings[...] null, and the resulting exception is caught, so
            // the fallback covers both missing and unreadable values.
            get { try { return _config.AppSettings.Settings["Facility"].Value; } catch (Exception) { return ""; } }
        }

        public string  ApplicationName
        {
            get { try { return _config.AppSettings.Settings["ApplicationName"].Value; } catch (Exception) { return ""; } }
        }

        public bool GetSendingFromIncomingMessage
        {
            // Compares case-insensitively, unlike the other flags, which require exactly "true"; a
            // value of "True" gives true here but false for SendAcknowledge.
            get { try { return _config.AppSettings.Settings["GetSendingFromIncomingMessage"].Value.ToLower() == "true"; } catch (Exception) { return false; } }
        }

        public int ListenerPort
        {
            // A missing, empty or non-numeric value falls back to 8080.
            get { try { return System.Convert.ToInt32(_config.AppSettings.Settings["ListenerPort"].Value); } catch (Exception) { return 8080; } }
        }

        public bool SendAcknowledge
        {
            // Defaults to true when the key is missing.
            get { try { return _config.AppSettings.Settings["SendAcknowledge"].Value == "true"; } catch (Exception) { return true; } }
        }

        public bool ReceiveAcknowledge
        {
            get { try { return _config.AppSettings.Settings["ReceiveAcknowledge"].Value == "true"; } catch (Exception) { return true; } }
        }

        public bool IsXMLV2
        {
            // The explicit null check gives the same false the catch would give for a missing key.
            get { try { if (_config.AppSettings.Settings["XMLV2"] == null) return false; return _config.AppSettings.Settings["XMLV2"].Value == "true"; } catch (Exception) { return false; } }
        }

        public bool UnmappedMessagesACK
        {
            get { try { return _config.AppSettings.Settings["UnmappedACK"].Value == "true"; } catch (Exception) { return false; } }
        }

        public bool LogFullText
        {
            get { try { return _config.AppSettings.Settings["LogFullText"].Value == "true"; } catch (Exception) { return true; } }
        }

        public string PathToSaveFiles
        {
            get { try { return _config.AppSettings.Settings["PathToSaveFiles"].Value; } catch (Exception) { return ""; } }
        }

        public bool SaveMessages
        {
            get { try { return _config.AppSettings.Settings["SaveMessages"].Value == "true"; } catch (Exception) { return false; } }
        }

        public bool InboundEnabled
        {
            get { try { return _config.AppSettings.Settings["InboundEnabled"].Value == "true"; } catch (Exception) { return true; } }
        }
        public bool OutboundEnabled
        {
            get { try { return _config.AppSettings.Settings["OutboundEnabled"].Value == "true"; } catch (Exception) { return true; } }
        }

        public bool RunDICOMMApping
        {
            // Defaults to true when the key is missing, while UpgradeConfigFileToVersion2_3 writes
            // "false" for a missing key.
            get { try { return _config.AppSettings.Settings["RunDICOMMApping"].Value == "true"; } catch (Exception) { return true; } }
        }

        public int BasicSecurity
        {
            get { try { return System.Convert.ToInt32(_config.AppSettings.Settings["BasicSecurity"].Value); } catch (Exception) { return 0; } }
        }

        public int OutPollSeconds
        {
            get { try { return System.Convert.ToInt32(_config.AppSettings.Settings["OutPollSeconds"].Value); } catch (Exception) { return 1; } }
        }

        public int MaximumRetries
        {
            get { try { return System.Convert.ToInt32(_config.AppSettings.Settings["MaxRetries"].Value); } catch (Exception) { return 3; } }
        }

        public int RetryFrequency
        {
            get { try { return System.Convert.ToInt32(_config.AppSettings.Settings["RetryFreq"].Value); } catch (Exception) { return 5; } }
        }

        /// <summary>
        /// Normalizes the version to start with a dot, so "251" becomes ".251" and ".251" is
        /// unchanged. An empty value makes Substring throw, and the catch returns "".
        /// </summary>
        public string MessagesVersion
        {
            get 
            {
                try 
                { 
                    string tmp = _config.AppSettings.Settings["MsgConfigVersion"].Value;
                    if (tmp.Substring(0, 1) != ".") { tmp = "." + tmp; }
                    return tmp;
                } 
                catch (Exception) { return ""; } 
            }
        }

        public string MLPEnvelopePrefix
        {
            get { try { return _config.AppSettings.Settings["MLPEnvelopePrefix"].Value; } catch (Exception) { return ""; } }
        }

        public string MLPEnvelopeSuffix
        {
            get { try { return _config.AppSettings.Settings["MLPEnvelopeSuffix"].Value; } catch (Exception) { return ""; } }
        }

        
        /// <summary>
        /// A missing key or an invalid hex token falls back to a single carriage return.
        /// </summary>
        public string SegmentSeparator 
        {
            get 
            {
                try
                {
                    return GetSegmentSeparator(_config.AppSettings.Settings["SegmentSeparator"].Value);
                }
                catch (Exception)
                {
                    return "\r";
                }
            } 
        }

        /// <summary>
        /// Splits the text on spaces and parses each non-blank token as base 16, appending one
        /// character per token. "0xD" gives "\r", "0xD 0xA" gives "\r\n", and empty input gives "".
        /// </summary>
        public static string GetSegmentSeparator(string hexValues)
        {
            string sepRez = "";
            foreach (string hxSep in hexValues.Split(new char[] {' '}))
            {
                if (hxSep.Trim() != "")
                {
                    int charvalue = System.Convert.ToInt32(hxSep, 16);
                    // The result is discarded; the call throws for a value outside the Unicode
                    // code point range, which rejects such tokens before the cast.
                    Char.ConvertFromUtf32(charvalue);
                    char c = (char)charvalue;

                    sepRez += c.ToString();
                }
            }
            return sepRez;
        }
        
        
        
        public string MappingXMLName
        {
            get { try { return _config.AppSettings.Settings["MappingXMLName"].Value; } catch (Exception) { return ""; } }
        }

        public string QueueTableName
        {
            get { try { return _config.AppSettings.Settings["QueueTableName"].Value; } catch (Exception) { return ""; } }
        }

        public string ConnectionString
        {
            // Reads from the connectionStrings section, not appSettings; a missing entry yields
            // "".
            get { try { return _config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ConnectionString; } catch (Exception) { return ""; } }
        }

        public int SendTimeout
        {
            get { try { return System.Convert.ToInt32(_config.AppSettings.Settings["SendConnectionTimeout"].Value); } catch (Exception) { return 0; } }
        }

        public int ReceiveTimeout
        {
            get { try { return System.Convert.ToInt32(_config.AppSettings.Settings["ReceiveConnectionTimeout"].Value); } catch (Exception) { return 0; } }
        }

        public int MaxMessageLength
        {
            get { try { return System.Convert.ToInt32(_config.AppSettings.Settings["MaxMessageLength"].Value); } catch (Exception) { return 16384; } }
        }

        public bool IsIncomingHotFolder
        {
            get { try { if (_config.AppSettings.Settings["IsIncomingHotFolder"] == null) return false; else return _config.AppSettings.Settings["IsIncomingHotFolder"].Value == "true"; } catch (Exception) { return false; } }
        }

        public bool IsOutgoingHotFolder
        {
            get { try { if (_config.AppSettings.Settings["IsOutgoingHotFolder"] == null) return false; else return _config.AppSettings.Settings["IsOutgoingHotFolder"].Value == "true"; } catch (Exception) { return false; } }
        }

        public string IncomingHotFolderPath
        {
            get { try { return _config.AppSettings.Settings["IncomingHotFolderPath"].Value; } catch (Exception) { return ""; } }
        }

        public string IncomingHotFolderFilter
        {
            get { try { return _config.AppSettings.Settings["IncomingHotFolderFilter"].Value; } catch (Exception) { return ""; } }
        }

        public string OutgoingHotFolderPath
        {
            get { try { return _config.AppSettings.Settings["OutgoingHotFolderPath"].Value; } catch (Exception) { return ""; } }
        }

        public bool MultipleDestinations
        {
            get { try { if (_config.AppSettings.Settings["MultipleDestinations"] == null) return false; else return _config.AppSettings.Settings["MultipleDestinations"].Value == "true"; } catch (Exception) { return false; } }
        }

        public int InterconnectionPause
        {
            get { try { return System.Convert.ToInt32(_config.AppSettings.Settings["InterConnection"].Value); } catch (Exception) { return 0; } }
        }

        public bool LeaveConnectionOpened
        {
            get { try { if (_config.AppSettings.Settings["ConnOpened"] == null) return false; else return _config.AppSettings.Settings["ConnOpened"].Value == "true"; } catch (Exception) { return false; } }
        }

        /// <summary>
        /// Loads and caches the list on first access, discarding the section reference and default
        /// index that the load also returns.
        /// </summary>
        public List<RemoteApplicationElement> Remote_Applications_List
        {
            get 
            {
                if (m_Remote_Applications_List == null)
                {
                    RemoteApplicationsConfigurationHandler RemoteApplicationsConfigurationSection = null;
                    int DefaultIndex = -1;
                    m_Remote_Applications_List = Load_Remote_Applications_List(_config, out RemoteApplicationsConfigurationSection, out DefaultIndex);
                }
                return m_Remote_Applications_List;
            }
        }

        /// <summary>
        /// Returns the first entry whose trimmed, lower-cased name and facility both match, so "
        /// Lab " matches "lab". IndexInConfig is its position in the list, or -1. Any exception,
        /// for example from a null argument, a missing section or an entry with a null name, is
        /// swallowed and null is returned.
        /// </summary>
        public RemoteApplicationElement FindRemoteApplicationByNameAndFacility(string AppName, string AppFacility, out int IndexInConfig)
        {
            IndexInConfig = -1;
            try
            {
                if (Remote_Applications_List == null)
                    throw new ApplicationException("Remote applications list is null in config object");

                RemoteApplicationElement rez = null;
                for (int i = 0; i < Remote_Applications_List.Count; i++)
                {
                    rez = Remote_Applications_List[i];
                    if (rez.RemoteApplicationName.Trim().ToLower() == AppName.Trim().ToLower() &&
                        rez.RemoteApplicationFacility.Trim().ToLower() == AppFacility.Trim().ToLower())
                    {
                        IndexInConfig = i;
                        return rez;
                    }
                }

            }
            catch { }
            return null;
        }

        /// <summary>
        /// Copies the section's entries into a new list in configuration order and reports the
        /// index of the last one flagged IsDefault. The loop dereferences the section, so a null
        /// config or an absent RemoteApplications section throws NullReferenceException.
        /// </summary>
        public static List<RemoteApplicationElement> Load_Remote_Applications_List(Configuration config, out RemoteApplicationsConfigurationHandler RemoteApplicationsConfigurationSection, out int DefaultIndex)
        {
            RemoteApplicationsConfigurationSection = null;
            DefaultIndex = -1;

            if (config != null)
            {
                RemoteApplicationsConfigurationSection = (RemoteApplicationsConfigurationHandler)config.Sections["RemoteApplications"];
            }
            List<RemoteApplicationElement> rezult = new List<RemoteApplicationElement>();

            for (int i = 0; i < RemoteApplicationsConfigurationSection.RemoteApplications.Count; i++)
            {
                rezult.Add(RemoteApplicationsConfigurationSection.RemoteApplications[i]);
                if (RemoteApplicationsConfigurationSection.RemoteApplications[i].IsDefault)
                    DefaultIndex = i;
            }

            return rezult;
        }

        /// <summary>
        /// Builds an active, default entry that both sends and receives, from the top-level
        /// settings. The acknowledgement flags default to true when their keys are missing, but the
        /// name, facility, host, port, XMLV2, MsgConfigVersion and OutgoingHotFolderPath keys must
        /// exist or .Value throws.
        /// </summary>
        public static RemoteApplicationElement Create_Remote_Application_From_Main_Data(Configuration config)
        {
            RemoteApplicationElement remAppl = new RemoteApplicationElement();
            remAppl.IsActive = true;
            remAppl.Send = true;
            remAppl.Receive = true;
            if (config.AppSettings.Settings["SendAcknowledge"] != null)
            {
                remAppl.SendAcknowledge = config.AppSettings.Settings["SendAcknowledge"].Value == "true";
            }
            else
            {
                remAppl.SendAcknowledge = true;
            }

            if (config.AppSettings.Settings["ReceiveAcknowledge"] != null)
            {
                remAppl.ReceiveAcknowledge = config.AppSettings.Settings["ReceiveAcknowledge"].Value == "true";
            }
            else
            {
                remAppl.ReceiveAcknowledge = true;
            }

            remAppl.RemoteApplicationName = config.AppSettings.Settings["RemoteApplicationName"].Value;
            remAppl.RemoteApplicationFacility = config.AppSettings.Settings["RemoteApplicationFacility"].Value;
            remAppl.RemoteApplicationHostName = config.AppSettings.Settings["RemoteApplicationHostName"].Value;
            remAppl.RemoteApplicationPort = config.AppSettings.Settings["RemoteApplicationPort"].Value;
            remAppl.UseSpecificXML = false;
            remAppl.IsXMLV2 = config.AppSettings.Settings["XMLV2"].Value == "true";
            remAppl.AppConfigurationVersion = config.AppSettings.Settings["MsgConfigVersion"].Value;
            remAppl.OutputFolder = config.AppSettings.Settings["OutgoingHotFolderPath"].Value;
            remAppl.IsActive = true;
            remAppl.IsDefault = true;
            return remAppl;
        }


        public static string MsgVersion
        {
            get { return ConfigurationHandler._msgVers; }
            // Setting the same value keeps the cached flavor. A new value is prefixed with a dot
            // if needed and clears _flv, so the next flv read builds a flavor for it.
            set
            {
                if (value != ConfigurationHandler._msgVers)
                {
                    ConfigurationHandler._msgVers = value;
                    if (ConfigurationHandler._msgVers.Substring(0, 1) != ".") { ConfigurationHandler._msgVers = "." + ConfigurationHandler._msgVers; }
                    ConfigurationHandler._flv = null;
                }
            }
        }

        public static string StaticSegmentSeparator
        {
            get { return ConfigurationHandler._StaticSegmentSeparator; }
            set
            {
                // Does not clear _flv; the new separator takes effect only when flv next builds a
                // flavor, either before its first read or after MsgVersion changes.
                ConfigurationHandler._StaticSegmentSeparator = value;
            }
        }

        /// <summary>
        /// Builds the shared flavor on first read from the executable's folder, _msgVers and
        /// _StaticSegmentSeparator, then returns the same instance until MsgVersion clears it.
        /// </summary>
        public static IFlavor flv
        {
            get
            {
                if (ConfigurationHandler._flv == null)
                {
                    string CurrentFolderLocation = System.Environment.GetCommandLineArgs()[0];
                    CurrentFolderLocation = CurrentFolderLocation.Remove(CurrentFolderLocation.LastIndexOf("\\") + 1);
                    ConfigurationHandler._flv = FlavorFactory.CreateFlavor(CurrentFolderLocation, ConfigurationHandler._msgVers, ConfigurationHandler._StaticSegmentSeparator);
                }

                return ConfigurationHandler._flv;
            }
        }
        /// <summary>
        /// Same folder computation as flv: the executable path up to and including its last
        /// backslash.
        /// </summary>
        public static string flavourLocation
        {
            get
            {
                string CurrentFolderLocation = System.Environment.GetCommandLineArgs()[0];
                return CurrentFolderLocation.Remove(CurrentFolderLocation.LastIndexOf("\\") + 1);
            }
        }

        /// <summary>
        /// Uses the global MessagesVersion unless a matching remote entry has UseSpecificXML set,
        /// in which case the entry's own AppConfigurationVersion is used. Failures are rethrown
        /// with the application name prefixed.
        /// </summary>
        public string GetFlavourForMessageProcessing(string AppName, string AppFacility)
        {
            try
            {
                int IndexInConfig = -1;
                RemoteApplicationElement remAppl = this.FindRemoteApplicationByNameAndFacility(AppName, AppFacility, out IndexInConfig);
                if (remAppl == null || !remAppl.UseSpecificXML)
                {
                    return this.MessagesVersion;
                }
                else
                {
                    return remAppl.AppConfigurationVersion;
                }

            }
            catch (Exception x)
            {
                throw new Exception(AppName + ", error on getting flavour for additional message processing from config: " + x.Message);
            }
        }

        /// <summary>
        /// Finds "MSH" anywhere in the text, so leading envelope characters are tolerated, and
        /// takes the next character as the field separator. Skipping 9 characters passes
        /// "MSH|^~\&amp;|", so "MSH|^~\&amp;|LAB|HOSP|..." gives name "LAB" and facility "HOSP".
        /// With fewer than two fields left, both outputs stay empty and MessagesVersion is
        /// returned.
        /// </summary>
        public string ParseSendingApplicationData(string MessBegin, out string SendAppName, out string SendAppFacility)
        {
            string FlavourToUseOnMessageParsing = MessagesVersion;
            SendAppName = string.Empty;
            SendAppFacility = string.Empty;

            int MSHPos = MessBegin.IndexOf("MSH");    //MSH Position
            if (MSHPos >= 0)
            {
                char fieldSeparator = MessBegin[MSHPos + 3];
                MessBegin = MessBegin.Substring(MSHPos + 9);
                string[] vect = MessBegin.Split(fieldSeparator);
                if (vect.Length > 1)
                {
                    SendAppName = vect[0];
                    SendAppFacility = vect[1];
                    FlavourToUseOnMessageParsing = GetFlavourForMessageProcessing(SendAppName, SendAppFacility);
                }
            }
            return FlavourToUseOnMessageParsing;
        }
    }
}
