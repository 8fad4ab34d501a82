/*
 * Serializable description of a train. XmlSerializer writes every property as an XML attribute
 * rather than as a child element.
 */
using System;
using System.Xml.Serialization;
using RentaRel.archITekt.Sdo.Core.Trains;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    [Serializable]
    public class TrainDefinition
    {
        [XmlAttribute]
        public string TrainName { get; set; }
        [XmlAttribute]
        public Guid TrainId { get; set; }
        [XmlAttribute]
        public string SdoGroup { get; set; }
        [XmlAttribute]
        public string DataSourceName { get; set; }
        [XmlAttribute]
        public bool IsOnline { get; set; }
        [XmlAttribute]
        public QuantizationDegree Quantization { get; set; }
    }
}
