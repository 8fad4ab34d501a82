using System;

using System.Web.UI;
using RentaRel.Framework.Web.Core.Attributes;
using System.Linq;

namespace RentaRel.Framework.Web.Core.Navigation
{
    /// <summary>
    /// The eight base fields are always written first, in a fixed order that DeserializeFromString
    /// reads by position.
    /// </summary>
    [Serializable]
    public class EventArgNavigation : EventArgNavigationAbstract
    {
        #region Fields

        private bool m_bCancelNavigation;
        
        private bool m_bIsFirst;

        private bool m_bIsLast;

        /// <summary>
        /// -1 marks "not set" for the command value.
        /// </summary>
        private int m_nCommnad = -1;

        /// <summary>
        /// -1 marks "no control" for the control index.
        /// </summary>
        private int m_nControlIndex = -1;

        private object m_oData;

        private string m_strCommandName = string.Empty;

        private string m_strRowIndex = string.Empty;

  
        #endregion

        #region Properties

        /// <summary>
        /// Zmienna okresla, czy nawigacja ma zostac anulowana
        /// </summary>
        public bool CancelNavigation
        {
            get { return m_bCancelNavigation; }
            set { m_bCancelNavigation = value; }
        }

        /// <summary>
        /// Pobieranie lub ustawianie nazwy komendy
        /// </summary>
        public string CommandName
        {
            set { m_strCommandName = value; }
            get { return m_strCommandName; }
        }

        /// <summary>
        /// Pobieranie lub ustawienie wartosci komendy
        /// </summary>
        public int Commnad
        {
            set { m_nCommnad = value; }
            get { return m_nCommnad; }
        }

        /// <summary>
        /// Przekazuje id kontrolki
        /// </summary>
        public int ControlIndex
        {
            get { return m_nControlIndex; }
            set { m_nControlIndex = value; }
        }

        /// <summary>
        /// Pobieranie lub ustawienie wartosci jakie beda przekazane do navigatora.
        /// </summary>
        public object Data
        {
            get { return m_oData; }
            set { m_oData = value; }
        }

        /// <summary>
        /// Zmienna wskazuje na pierwszy rekord, tabeli lub kontrolki
        /// </summary>
        public bool IsFirst
        {
            get { return m_bIsFirst; }
            set { m_bIsFirst = value; }
        }

        /// <summary>
        /// Zmienna wskazuje na ostatni rekord, tabeli lub kontrolki
        /// </summary>
        public bool IsLast
        {
            get { return m_bIsLast; }
            set { m_bIsLast = value; }
        }

        /// <summary>
        /// Pobieranie i ustawienie rekordu na ktorym ma sie przesunac nawigator
        /// </summary>
        public string RowIndex
        {
            get { return m_strRowIndex; }
            set { m_strRowIndex = value; }
        }

        #endregion

        #region Private methods

        protected override string[] SerializeToString(params string[] additionalProperties)
        {
            var properties = new[] { StringSerialization.Serialize(CancelNavigation), 
                                 StringSerialization.Serialize(IsFirst),
                                 StringSerialization.Serialize(IsLast),
                                 StringSerialization.Serialize(Commnad),
                                 StringSerialization.Serialize(ControlIndex),
                                 CommandName,
                                 RowIndex,
                                 Convert.ToString(Data, System.Globalization.CultureInfo.InvariantCulture)};

            // Extra fields from derived types go after the eight base fields, so they start at
            // index 8.
            return properties.Concat(additionalProperties).ToArray();
        }

        protected override object DeserializeFromString<T>(string[] serializedData, out string[] restData)
        {
            // Everything after the first eight fields belongs to derived types; if fields are
            // added here, this count and the indexes below must change too.
            restData = serializedData.Skip(8).ToArray();

            T result = new T();

            result.CancelNavigation = StringSerialization.Deserialize<bool>(serializedData[0]);
            result.IsFirst = StringSerialization.Deserialize<bool>(serializedData[1]); 
            result.IsLast = StringSerialization.Deserialize<bool>(serializedData[2]);   
            result.Commnad = StringSerialization.Deserialize<int>(serializedData[3]);                    
            result.ControlIndex = StringSerialization.Deserialize<int>(serializedData[4]);       
            // Strings are stored raw, so a value that contains the separator would split into
            // extra fields and shift the positions of everything after it.
            result.CommandName = serializedData[5];                                      
            result.RowIndex = serializedData[6]; 
            // Data comes back in its invariant string form; null when nothing was set.
            result.Data = serializedData[7] == string.Empty ? null : serializedData[7];

            return result;
        }
        #endregion
    }
}
