/*
 * Keeps the extra per-partner mapping rules. The list constructor loads a separate HL7Rules from
 * XML for each remote application configured with UseSpecificXML, and tags it with that
 * application's position in the configuration list. GetRuleForMessageProcessing finds the partner
 * by name and facility and picks the entry at the matching position. It then reads the rules for
 * the given direction and event type and tells the caller through UseDefault whether to fall back
 * to the default rules. BuildXMLPath resolves a mapping file name against the executable's folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HL7MAPPING;
using HL7MSG;

namespace HL7Service
{
    /// <summary>
    /// Pairs a loaded rule set with the index of its remote application in
    /// Remote_Applications_List; that index is the key used to find it later.
    /// </summary>
    public class HL7AdditionalRulesListEntry
    {

        private HL7Rules _AdditionalRule;
        private int _AdditionalRulesIndexInConfig;

        public HL7Rules AdditionalRule { get { return _AdditionalRule; } }
        public int AdditionalRulesIndexInConfig { get { return _AdditionalRulesIndexInConfig; } }

        public HL7AdditionalRulesListEntry(HL7Rules AdditionalRule, int AdditionalRulesIndexInConfig)
        {
            _AdditionalRule = AdditionalRule;
            _AdditionalRulesIndexInConfig = AdditionalRulesIndexInConfig;
        }
    }
    public class HL7AdditionalRulesList
    {
        private ConfigurationHandler _config;
        private List<HL7AdditionalRulesListEntry> _AdditionalRules;

        /// <summary>
        /// All partner XML files are loaded here, once. Any reported error stops construction with
        /// an ApplicationException, so one bad partner file prevents the whole list from being
        /// built.
        /// </summary>
        public HL7AdditionalRulesList(ConfigurationHandler config, string connStr)
        {

            _AdditionalRules = new List<HL7AdditionalRulesListEntry>();
            _config = config;

            HL7AdditionalRulesListEntry adr = null;
            string strErr = string.Empty;

            RemoteApplicationElement rae;
            // The loop index i is stored, not a name, so lookups rely on the configuration list
            // keeping the order it had when this list was built.
            for (int i = 0; i < config.Remote_Applications_List.Count; i++)
            {
                rae = config.Remote_Applications_List[i];

                if (rae.UseSpecificXML)
                {
                    HL7Rules rul = new HL7Rules(connStr);
                    rul.ReloadRulesFromXML(BuildXMLPath(rae.AppMappingFile), ref strErr);
                    if (strErr != "") throw new System.ApplicationException(strErr);
                    adr = new HL7AdditionalRulesListEntry(rul, i);
                    _AdditionalRules.Add(adr);
                }

            }


        }
        /// <summary>
        /// Returns the entry only when the partner uses its own XML and that XML has rules for dir
        /// and EvType. UseDefault comes back true when the partner is unknown or has no specific
        /// XML, or when its rules lack this event and UseDefaultWhenRuleNotFound is set. A null
        /// result with UseDefault false means the message has no mapping at all.
        /// </summary>
        public HL7AdditionalRulesListEntry GetRuleForMessageProcessing(string AppName,
            string AppFacility, HL7MAPPING.RulesDirection dir, string EvType, out bool UseDefault)
        {
            try
            {
                UseDefault = false;

                int indInConfig = -1;
                RemoteApplicationElement rae = _config.FindRemoteApplicationByNameAndFacility(AppName, AppFacility, out indInConfig);
                if ((rae == null) || (!rae.UseSpecificXML))
                {
                    UseDefault = true;
                    return null;
                }

                HL7AdditionalRulesListEntry rul = FindAdditionalRuleByConfigIndex(indInConfig);

                rul.AdditionalRule.ReadRulesFromLoadedXML(dir, EvType);

                if (!rul.AdditionalRule.IsRulesDefined())
                {
                    if (rae.UseDefaultWhenRuleNotFound)
                        UseDefault = true;

                    return null;
                }
                return rul;
            }
            catch (Exception ex) { throw new Exception("Error on getting additional rules object from config: " + ex.Message); }
        }

        /// <summary>
        /// Linear search by configuration index; returns the first match, or null when no partner
        /// at that index has specific XML.
        /// </summary>
        private HL7AdditionalRulesListEntry FindAdditionalRuleByConfigIndex(int IndexInConfig)
        {
            foreach (HL7AdditionalRulesListEntry rul in _AdditionalRules)
            {
                if (rul.AdditionalRulesIndexInConfig == IndexInConfig) return rul;
            }
            return null;
        }


        /// <summary>
        /// An existing file returns its full path. Otherwise only the file name is kept and placed
        /// after the running executable's folder, taken from the first command-line argument up to
        /// its last backslash. For example, a missing maps\site.xml with executable
        /// D:\app\HL7Service.exe becomes D:\app\site.xml.
        /// </summary>
        public static string BuildXMLPath(string XMLPath)
        {
            System.IO.FileInfo finf = new FileInfo(XMLPath);
            if (!finf.Exists)
            {
                string CommandFileString = System.Environment.GetCommandLineArgs()[0];
                XMLPath = CommandFileString.Remove(CommandFileString.LastIndexOf("\\") + 1) + finf.Name;
            }
            else XMLPath = finf.FullName;
            return XMLPath;
        }
    }
}
