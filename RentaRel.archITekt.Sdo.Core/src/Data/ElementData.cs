/*
 * One table cell, holding its value and one or more key paths. A single path is written flattened
 * as the VerticalKey, HorizontalKey, HintV and HintH attributes, which all proxy Keys[0]. Several
 * paths are written as repeated Key elements instead. Keys starts with one empty ElementKey so the
 * attribute setters have a target while reading.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using RentaRel.Framework.Serialization.PlugIns.Xml;

namespace RentaRel.archITekt.Sdo.Core.Data
{
    /// <summary>
    /// Table element.
    /// </summary>
    public sealed class ElementData
    {
        public string Value { get; set; }

        [XmlElement("Key")]
        [XmlSealedType(typeof(List<ElementKey>))]
        public List<ElementKey> KeysXml
        {
            get => this.Keys;
            // Lists with zero or one item are ignored, so the default single key and its flattened
            // attributes stay in charge.
            set { if (value?.Count > 1) this.Keys = value; }
        }
        public bool ShouldSerializeKeysXml() => Keys.Count > 1;

        [XmlAttribute]
        public string VerticalKey
        {
            // These proxies assume Keys has at least one item; an empty list makes them throw.
            get => this.Keys[0].VerticalIds;
            set => this.Keys[0].VerticalIds = value;
        }
        public bool ShouldSerializeVerticalKey() => this.Keys.Count <= 1;
        
        [XmlAttribute]
        public string HorizontalKey
        {
            get => this.Keys[0].HorizontalIds;
            set => this.Keys[0].HorizontalIds = value;
        }
        public bool ShouldSerializeHorizontalKey() => this.Keys.Count <= 1;
        
        [XmlAttribute]
        public string HintV
        {
            get => this.Keys[0].HintV;
            set => this.Keys[0].HintV = value;
        }
        public bool ShouldSerializeHintV() => Keys.Count <= 1;
        
        [XmlAttribute]
        public string HintH
        {
            get => this.Keys[0].HintH;
            set => this.Keys[0].HintH = value;
        }
        public bool ShouldSerializeHintH() => Keys.Count <= 1;

        [XmlIgnore]
        public List<ElementKey> Keys { get; set; } = new() { new ElementKey() };
    }
}
