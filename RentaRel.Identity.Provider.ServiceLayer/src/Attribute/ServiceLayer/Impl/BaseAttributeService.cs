/*
 * Provides the shared parts of the version feed: resolving the version service, reducing version
 * records to one operation per parent object, and wrapping a changed object as a syndication
 * entry.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel.Syndication;
using History.DomainModel;
using History.ServiceLayer.Interface;
using RentaRel.Framework;

namespace Attribute.ServiceLayer.Impl
{
  public class BaseAttributeService
  {
    protected static IVersionService VersionService
    {
      // Resolved from ObjectBuilder on every access rather than cached.
      get { return ObjectBuilder.GetInstance<IVersionService>(); }
    }

    /// <summary>
    /// Keeps one operation per ParentId. The first record sets it; a later Create or Delete
    /// replaces it unless it is already Delete; a later Update never replaces it. Example: Update,
    /// Create, Update gives Create, while Create, Delete, Create gives Delete.
    /// </summary>
    protected static Dictionary<object, Operation> GetModifiedIds(IEnumerable<VersionObject> a_modifiedCollection)
    {
      var result = new Dictionary<object, Operation>();

      foreach (VersionObject versionObject in a_modifiedCollection)
      {
        if (!result.ContainsKey(versionObject.ParentId))
        {
          result.Add(versionObject.ParentId, versionObject.OperationType);
        }
        else
          if (versionObject.OperationType == Operation.Create || versionObject.OperationType == Operation.Delete)
          {
            if (result[versionObject.ParentId] != Operation.Delete)
            {
              result[versionObject.ParentId] = versionObject.OperationType;
            }
          }
      }
      return result;
    }

    public SyndicationItem GetSyndicationItem(Operation a_operation, Type a_type, object a_modifiedVersion)
    {
        // Summary holds the operation's integer value as text, Title holds the type's full name,
        // and Content holds the object serialized as XML.
        return new SyndicationItem
        {
            Summary = new TextSyndicationContent(((int)a_operation).ToString()),
            Title = new TextSyndicationContent(a_type.FullName),
            Content = SyndicationContent.CreateXmlContent(a_modifiedVersion)
        };
    }
  }
}
