/*
 * A list of form controls that adds lookups over only its data-bound members: one filtering
 * enumerator feeds both the data-source indexer and the cached last-control property.
 */
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    public class BaseControlCollection : List<WebBaseControl> {
        /// <summary>
        /// Returns the first data-bound control whose data source name equals the key by ordinal
        /// string comparison, or null when none matches.
        /// </summary>
        public DataBoundControl this[string a_dataSource] {
            get {
                foreach ( DataBoundControl l_dataBoundControl in DataBoundEnumerator() ) {
                    if ( l_dataBoundControl.DataSource.DataSource == a_dataSource ) {
                        return l_dataBoundControl;
                    }
                }

                return null;
            }
        }

        public IEnumerable<DataBoundControl> DataBoundEnumerator() {
            foreach ( WebBaseControl l_control in this ) {
                if ( l_control is DataBoundControl ) {
                    yield return l_control as DataBoundControl;
                }
            }
        }

        private WebBaseControl m_lastDataBoundControl;
        /// <summary>
        /// Gets last DataBoundControl in collection.
        /// </summary>
        public WebBaseControl LastDataBoundControl {
            get {
                if ( m_lastDataBoundControl == null ) {
                    // Computed on first read and then reused; Last() throws when the list holds no
                    // data-bound control.
                    m_lastDataBoundControl = DataBoundEnumerator().Last();
                }

                return m_lastDataBoundControl;
            }
        }
    }
}
