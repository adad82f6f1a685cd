/*
 * Stores inbound HL7 messages in the database through mapping rules. The constructor loads the
 * default rules from the configured XML and the per-partner rule list. Process picks the partner's
 * rules or the defaults for the message's event type and calls ProceedMessage on them. When no
 * enabled rules apply, it throws or returns without storing, depending on UnmappedMessagesACK.
 */
using System;
using System.Configuration;
using HL7MAPPING;
using HL7MSG;
using IHL7;

namespace HL7Service
{
    public class MappingMessageProcessor : IMessageProcessor
    {
        ConfigurationHandler _config;
        protected HL7Rules _DefaultRules;
        protected HL7AdditionalRulesList _AdditionalRules;

        String connStr;
        string provName;


        /// <summary>
        /// Any setup failure is rethrown as an ApplicationException that carries only the inner
        /// message.
        /// </summary>
        public MappingMessageProcessor(System.Configuration.Configuration conf, bool LoadTables = true)
        {
            try
            {
                _config = new ConfigurationHandler(conf);
                connStr = _config.ConnectionString;
                provName = conf.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ProviderName;
                DAL.DBService.LoadCurrentDBService(connStr, provName, LoadTables);
    
                string strErr = "";
                _DefaultRules = new HL7Rules(connStr);
                string XMLPath = HL7AdditionalRulesList.BuildXMLPath(_config.MappingXMLName);
                _DefaultRules.ReloadRulesFromXML(XMLPath, ref strErr);
                if (strErr != "")
                    throw new ApplicationException(strErr);

 
                _AdditionalRules = new HL7AdditionalRulesList(_config, connStr);

            }
            catch(Exception ex) 
            {
                throw new ApplicationException(ex.Message); 
            }
        }

        /// <summary>
        /// Always returns null, whatever asXML2 is.
        /// </summary>
        public byte[] GetAlternativeResponseMessage(bool asXML2)
        {
            return null;
        }
        

        public void Process(IMessage inMessage, string RemoteAppName, string RemoteAppFacility, string msgStr)
        {

            string strErr = "";
            // The message type with carets removed, for example ADTA01 from ADT^A01, is the event
            // key for rule lookup.
            string ett = inMessage.GetMessageType().Replace("^", "");

            bool UseDefault = false;
            HL7AdditionalRulesListEntry res = _AdditionalRules.GetRuleForMessageProcessing
                (RemoteAppName, RemoteAppFacility, RulesDirection.Inbound, ett, out UseDefault);
            if (res != null)
            {
                // then additional rules is defined
                if (!res.AdditionalRule.Enabled)
                {
                    // A disabled partner rule stores nothing; with UnmappedMessagesACK set the
                    // message is still acknowledged, as on the default rules.
                    if (!_config.UnmappedMessagesACK)
                        throw new ApplicationException("Mapping defined but disabled for message type " + ett);
                    else return;
                }

                // ProceedMessage reports failure through strErr, and a false result becomes an
                // ApplicationException with that text.
                if (!res.AdditionalRule.ProceedMessage(inMessage.WriteXML(), false, 
                    msgStr, ett, _config.SegmentSeparator, false, ref strErr))
                    throw new ApplicationException(strErr);
            }
            else
            {
                if (UseDefault)
                {
                    _DefaultRules.ReadRulesFromLoadedXML(RulesDirection.Inbound, ett); // rules for this event have to be read first
                    // Stays true when the default rules should be applied. It turns false only for
                    // undefined or disabled rules with UnmappedMessagesACK set, so the message is
                    // accepted without being stored.
                    bool ignore = true;
                    if (!_DefaultRules.IsRulesDefined() || !_DefaultRules.Enabled)
                    {
                        if (!_config.UnmappedMessagesACK)
                            throw new ApplicationException("Mapping is not defined or disabled for message type " + ett);
                        else ignore = false;
                    }


                    if ((ignore) && (!_DefaultRules.ProceedMessage(inMessage.WriteXML(), false,
                        msgStr, ett, _config.SegmentSeparator, false, ref strErr)))
                        throw new ApplicationException(strErr);
                }
                else
                {
                    // Reached when the partner has its own XML without this event and no fallback
                    // flag. With UnmappedMessagesACK set, the method returns without storing.
                    if (!_config.UnmappedMessagesACK)
                        throw new ApplicationException("Inbound message can not be proceeded: " + ett);
                }
            }
        }
    }
}
