/*
 * Configuration section that exposes the "applications" collection of remote applications, whose
 * entries are written as "add" elements.
 */
using System.Configuration;





namespace HL7MSG
{
    public class RemoteApplicationsConfigurationHandler : ConfigurationSection
    {
        /// <summary>
        /// HL7 Remote Applications list
        /// </summary>
        [ConfigurationProperty("applications", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(RemoteApplicationsList), AddItemName = "add")]
        public RemoteApplicationsList RemoteApplications
        {
            get
            {
                // The base indexer returns the element stored under "applications", cast to the
                // list type.
                RemoteApplicationsList applicationsList = (RemoteApplicationsList)base["applications"];
                return applicationsList;
            }
        }
    }

    
}
