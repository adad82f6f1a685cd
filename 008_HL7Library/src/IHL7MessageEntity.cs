using System;
using System.Xml;

namespace HL7Library
{
    /// <summary>
    /// Represents structures base interface
    /// </summary>
    /// <remarks>
    /// <para>This interface is implemented by the following classes:</para>
    /// <list type="bullet">
    /// <item>
    /// <term><see cref="HL7Segment"/></term>
    /// </item>
    /// <item>
    /// <term><see cref="HL7Alias"/></term>
    /// </item>
    /// <item>
    /// <term><see cref="HL7MessageStructure"/></term>
    /// </item>
    /// </list>
    /// </remarks>
    public interface IHL7MessageEntity
    {
        /// <summary>
        /// Name of structure.
        /// </summary>
        string Name
        {
            // The name is compared against the first three characters of each segment during
            // parsing, so a segment name must match them exactly.
            get;
            set;
        }
        /// <summary>
        /// Whether this entity is Alias
        /// </summary>
        bool IsAlias
        {
            get;
        }
        /// <summary>
        /// If true, this entity is in the message.
        /// </summary>
        bool Filled
        {
            // An alias is attached to its parent only after Filled becomes true. A group that
            // matched nothing is left out of the parsed message.
            get;
            set;
        }
        /// <summary>
        /// Index path of HL7MessageStructure. For internal functions only.
        /// </summary>
        string IndexPathInEventStructure
        {
            // Parsed segments copy this path from the rule entity. Field paths are built as the
            // segment path followed by the field's own path.
            get;
            set;
        }
        /// <summary>
        /// Count of entities of this structure. For internal functions only.
        /// </summary>
        int EntitiesCount
        {
            get;
        }

        /// <summary>
        /// Add entity (alias or segment).
        /// </summary>
        /// <param name="ent"><see cref="IHL7MessageEntity"/></param>
        void AddEntity(IHL7MessageEntity ent);

        /// <summary>
        /// Return XML of HL7Segment or HL7Alias.
        /// </summary>
        /// <remarks>For internal functions only
        /// </remarks>
        /// <param name="doc">XmlDocument of message</param>
        /// <returns>XmlNode with XML of the alias of segment</returns>
        XmlNode GetMyXML(XmlDocument doc);
		
    }
}
