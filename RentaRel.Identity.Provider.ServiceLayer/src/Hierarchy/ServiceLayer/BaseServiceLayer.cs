/*
 * Provides shared helpers for hierarchy service layers that publish changes as syndication items.
 * Derived classes implement GetModifiedObjects. GetModifiedIds reduces version records to one
 * operation per parent id, and GetSyndicationItem wraps an object with its operation and type.
 * VersionService is fetched from ObjectBuilder on every access.
 */
using System;
using History.DomainModel;
using History.ServiceLayer.Interface;
using System.ServiceModel.Syndication;
using System.Diagnostics;
using RentaRel.Framework;
using System.Collections.Generic;

namespace Hierarchy.ServiceLayer {
    public abstract class BaseServiceLayer {

        private const string MODULE = "HierarchyModule";

        protected static IVersionService VersionService {
            get {
                return ObjectBuilder.GetInstance<IVersionService>();
            }
        }

        /// <summary>
        /// Traces the name of the calling method, read from stack frame 1, prefixed with MODULE.
        /// </summary>
        protected static void TraceInformation () {
            var st = new StackTrace();
            var sf = st.GetFrame(1);

            if (sf != null) {
                Trace.TraceInformation(String.Format("{0}:{1}", MODULE, sf.GetMethod().Name));
            }
        }
        
        /// <summary>
        /// Keeps one operation per ParentId. The first record sets it, and a later Add or Remove
        /// overwrites it unless it is already Remove, which then sticks. Records of any other kind
        /// after the first are ignored. Example: X, Add, Remove, Add for one parent ends as Remove;
        /// X, Add ends as Add.
        /// </summary>
        protected static Dictionary<object, Operation> GetModifiedIds (IEnumerable<VersionObject> a_modifiedCollection) {
            var ids = new Dictionary<object, Operation>();
            foreach (var obj in a_modifiedCollection) {
                if (!ids.ContainsKey(obj.ParentId)) {
                    ids.Add(obj.ParentId, obj.OperationType);
                }
                else {
                    if (obj.OperationType == Operation.Add || obj.OperationType == Operation.Remove) {
                        if (ids[obj.ParentId] != Operation.Remove) {
                            ids[obj.ParentId] = obj.OperationType;
                        }
                    }    
                }
            }

            return ids;
        }

        public abstract IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime);

        /// <summary>
        /// Summary carries the operation's numeric value as text, Title carries the type's full
        /// name, and Content carries the object serialized as XML.
        /// </summary>
        public SyndicationItem GetSyndicationItem(Operation a_operation, Type a_type, object a_modifiedVersion) {
            return new SyndicationItem() {
                    Summary = new TextSyndicationContent(((int) a_operation).ToString()),
                    Title = new TextSyndicationContent(a_type.FullName),
                    Content = SyndicationContent.CreateXmlContent(a_modifiedVersion)
                };
        }
    }
}
