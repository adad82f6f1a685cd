/*
 * Keeps one HL7Structure per combination of definitions folder, message version and segment
 * separator in a static list. Repeated CreateFlavor calls with the same three values therefore
 * share one loaded instance, and the definition files are not read again.
 */
using System.Collections.Generic;
using IHL7;

namespace HL7Library {
    public static class FlavorFactory {
        private static List<HL7Structure> _AllVersions = new List<HL7Structure>();

        public static IFlavor CreateFlavor(string PathToDefinitions, string MsgVersion, string SegmentSeparator)
        {
            foreach (HL7Structure mStr in _AllVersions)
            {
                // The key is folder, version and segment separator, so each separator gets its own
                // instance.
                if (mStr.PathToDefinitions == PathToDefinitions && mStr.MessageVersion == MsgVersion && mStr.SegmentSeparator == SegmentSeparator)
                {
                    return mStr;
                }
            }
            // Constructing the structure reads its definition files at once.
            HL7Structure newStrucure = new HL7Structure(PathToDefinitions, MsgVersion, SegmentSeparator);
            _AllVersions.Add(newStrucure);
            return newStrucure;
        }

    }



}
