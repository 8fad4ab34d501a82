/*
 * Base for service layers that publish and replay versioned changes as syndication items.
 * GetModifiedIds folds version records into one operation per parent id, and GetSyndicationItem
 * wraps one changed object in a feed item. VersionService is fetched from ObjectBuilder on every
 * access rather than held in a field.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Syndication;
using History.DomainModel;
using History.ServiceLayer.Interface;
using RentaRel.Framework;

namespace Account.ServiceLayer.Impl
{
    public class BaseServiceLayer
    {
        protected static IVersionService VersionService
        {
            get { return ObjectBuilder.GetInstance<IVersionService>(); }
        }

        /// <summary>
        /// The first record for a parent sets its entry. A later Create or Delete replaces it
        /// unless it is already Delete, and Modify never replaces it. Example: Modify, Create,
        /// Delete gives Delete, while Delete then Create stays Delete.
        /// </summary>
        protected static Dictionary<object, Operation> GetModifiedIds(IEnumerable<VersionObject> a_modifiedCollection)
        {
            Dictionary<object, Operation> toRet = new Dictionary<object, Operation>();

            foreach (VersionObject version in a_modifiedCollection)
            {
                if (!toRet.ContainsKey(version.ParentId))
                {
                    toRet.Add(version.ParentId, version.OperationType);
                }
                else
                {
                    if (version.OperationType == Operation.Create || version.OperationType == Operation.Delete)
                    {
                        if (toRet[version.ParentId] != Operation.Delete)
                        {
                            toRet[version.ParentId] = version.OperationType;
                        }
                    }
                }
            }

            return toRet;
        }

        /// <summary>
        /// Summary holds the operation's integer value, Title holds the type's full name and
        /// Content holds the object serialized as XML, which
        /// SystemAccountServiceLayer.ProcessVersion reads back with ReadContent.
        /// </summary>
        public SyndicationItem GetSyndicationItem(Operation a_operation, Type a_type, object a_modifiedVersion)
        {
            var item = new SyndicationItem();

            item.Summary = new TextSyndicationContent(((int)a_operation).ToString());
            item.Title = new TextSyndicationContent(a_type.FullName);
            item.Content = SyndicationContent.CreateXmlContent(a_modifiedVersion);

            return item;
        }
    }
}
