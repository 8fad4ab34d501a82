using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace RentaRel.archITekt.Sdo.Core.Data
{
    /// <summary>
    /// Element Key metadata.
    /// </summary>
    public sealed class ElementKey
    {
        /// <summary>
        /// Vertical IDs separated by comma strictly respecting hierarchy.
        /// </summary>
        [XmlAttribute("Vertical")]
        public string VerticalIds { get; set; }

        /// <summary>
        /// Horizontal IDs separated by comma strictly respecting hierarchy.
        /// </summary>
        [XmlAttribute("Horizontal")]
        public string HorizontalIds { get; set; }

        /// <summary>
        /// How to identify key values.
        /// </summary>
        [XmlAttribute]
        public string HintV { get; set; }

        /// <summary>
        /// How to identify key values.
        /// </summary>
        [XmlAttribute]
        public string HintH { get; set; }

        [XmlIgnore]
        public IList<int> Horizontal
        {
            // Each value must be a comma-separated list of integers; spaces are trimmed. A null
            // string throws; an empty string gives an empty list.
            get => this.HorizontalIds.Length == 0 ? new List<int>() : this.HorizontalIds.Split(',').Select(i => int.Parse(i.Trim())).ToList();
            // Written without spaces, for example [3, 7] becomes "3,7", which reads back to the
            // same list.
            set => this.HorizontalIds = string.Join(",", value);
        }

        [XmlIgnore]
        public IList<int> Vertical
        {
            get => this.VerticalIds.Length == 0 ? new List<int>() : this.VerticalIds.Split(',').Select(i => int.Parse(i.Trim())).ToList();
            set => this.VerticalIds = string.Join(",", value);
        }
    }
}
