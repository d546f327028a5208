/*
 * XML shape of a firmware update feed for XmlSerializer: an item root holds a prod element whose
 * smd4 and smd3 children each carry pid, vid and a current_version with a download URL and version
 * number. Absent elements leave their properties null.
 */
using System;
using System.Xml.Serialization;

namespace Valberio.Lansatix.Core.Data
{
    [XmlRoot("item")]
    public class FirmwareUpdateInfoEventArgs : EventArgs
    {
        [XmlElement("prod")]
        public ProductsElement Products { get; set; }

        public class ProductsElement
        {
            [XmlElement("smd4")]
            public ProductRootVersioningInfo smd4 { get; set; }

            [XmlElement("smd3")]
            public ProductRootVersioningInfo smd3 { get; set; }
        }

        public class ProductRootVersioningInfo
        {
            [XmlElement("pid")]
            public string PID { get; set; }

            [XmlElement("vid")]
            public string VID { get; set; }

            [XmlElement("current_version")]
            public LatestVersionDescriptor Current { get; set; }
        }

        public class LatestVersionDescriptor
        {
            [XmlElement("url")]
            public string DownloadURL { get; set; }

            /// <summary>
            /// The version text must parse as an XML double, so "2.1" reads as 2.1 while "2.1.3"
            /// makes deserialization fail.
            /// </summary>
            [XmlElement("version")]
            public double Version { get; set; }
        }
    }
}
