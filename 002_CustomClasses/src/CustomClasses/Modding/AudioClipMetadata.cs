/*
 * Holds clip settings read from or written to XML: a list of entries, each naming a clip in an
 * attribute and carrying a 3D flag.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CustomClasses.Modding
{
    public class AudioClipMetadata
    {
        [XmlArray("Metadata")]
        public List<ClipMeta> RawMetadata;
        
        [XmlType("Meta")]
        public class ClipMeta
        {
            /// <summary>
            /// XmlSerializer needs this parameterless constructor to build entries.
            /// </summary>
            public ClipMeta() { }

            public ClipMeta(string clipName, bool is3D)
            {
                ClipName = clipName;
                Is3D     = is3D;
            }
            
            [XmlAttribute] public string ClipName;
            /// <summary>
            /// Stays true when the XML omits the element.
            /// </summary>
            public bool Is3D = true;
        }
    }
}
