/*
 * Converts aggregate descriptions into list item models, mapping output data types to SdoType and
 * status flags to validation messages. A description with several outputs is shown as a record.
 * The file also holds a data element that pairs a version id and metadata with a description, and
 * a conversion from SdoTypeProxy to SdoType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.IO;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.AggregateList.Definition;
using RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels;
using RentaRel.archITekt.Sdo.Core.AggregateGroups;
using RentaRel.archITekt.Sdo.Core.Utils;
using RentaRel.Framework.Data;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.Data
{
    public static class SdoAggregateListDataProvider
    {
        public static T ToAggregateListItemModel<T>(this AggregateDescription data) where T : IListBasedItem,new()
        {
            var item = new T();

            item.Name = data.Name;
            item.Path = data.File.FileName;
            // With several outputs the item is a Record; with one, that output's type is mapped;
            // with none, FirstOrDefault gives null and ToSdoType returns String.
            item.Type = data.Outputs.Count > 1 ? SdoType.Record : ToSdoType(data.Outputs.FirstOrDefault()?.OutputDataType.Type);
            item.Calculation = data.AggregateType;
            // Dependencies are joined through their string form, and an empty list gives an empty
            // string.
            item.DependenciesInput = string.Join(", ", data.Dependencies);
            // Lists each output's data type, not its name.
            item.DependenciesCalculations = string.Join(", ", data.Outputs.Select(i => i.OutputDataType));
            item.Messages = new ValidationMessageCollection(StatusToValidationMessages(data.Status));
            item.RecordPath = data.OutputPath;
            item.UserTags = new UserTagCollection(string.Empty);
            item.Preview = data.Preview;
            item.Aggregate = data;

            return item;
        }

        private static IEnumerable<ValidationMessage> StatusToValidationMessages(AggregateStatus status)
        {
            // A status carrying both flags yields two errors, the cycle error first; no other flag
            // adds a message.
            if(status.HasFlag(AggregateStatus.HasCyclePart))
                yield return new ValidationMessage(ValidationStatus.Error, Lang.AggregateStatusCyclePart);
            if (status.HasFlag(AggregateStatus.MissingDependants))
                yield return new ValidationMessage(ValidationStatus.Error, Lang.AggregateStatusMissingDependants);

        }

        /// <summary>
        /// Never actually returns null: a null input and any value not handled by the switch fall
        /// back to String, and Float becomes Double.
        /// </summary>
        private static SdoType? ToSdoType(AggregateDataType? value)
        {
            SdoType type = SdoType.String;

            if (value.HasValue)
            {
                switch (value.Value)
                {
                    case AggregateDataType.DateTime:
                        type = SdoType.DateTime;
                        break;
                    case AggregateDataType.Decimal:
                        type = SdoType.Decimal;
                        break;
                    case AggregateDataType.Float:
                        type = SdoType.Double;
                        break;
                    case AggregateDataType.Long:
                        type = SdoType.Long;
                        break;
                    case AggregateDataType.String:
                        type = SdoType.String;
                        break;
                    case AggregateDataType.Bool:
                        type = SdoType.Boolean;
                        break;
                } 
            }

            return type;
        }
    }

    /// <summary>
    /// The properties are set only in the constructor; the dictionary is stored as given, so its
    /// contents can still be changed through the caller's reference.
    /// </summary>
    public class SdoListDataElement
    {
        public SdoListDataElement(Guid versionId, Dictionary<string, string> metadataDictionary, AggregateDescription aggregateDescription)
        {
            VersionId = versionId;
            MetadataDictionary = metadataDictionary;
            AggregateDescription = aggregateDescription;
        }

        public Guid VersionId { get; }
        public Dictionary<string, string> MetadataDictionary { get; }
        public AggregateDescription AggregateDescription { get; }
    }

    public static class SdoTypeProxyExtensions
    {
        public static SdoType? ConvertToAggregateType(this SdoTypeProxy? proxy)
        {
            // A null proxy yields null, unlike ToSdoType, which falls back to String; an unlisted
            // value throws ArgumentOutOfRangeException.
            if (!proxy.HasValue)
                return null;
            switch (proxy.Value)
            {
                case SdoTypeProxy.Vts2String:
                    return SdoType.String;
                case SdoTypeProxy.Vts2Decimal:
                    return SdoType.Decimal;
                case SdoTypeProxy.Vts2Long:
                    return SdoType.Long;
                case SdoTypeProxy.Vts2Boolean:
                    return SdoType.Boolean;
                case SdoTypeProxy.Vts2DateTime:
                    return SdoType.DateTime;
                case SdoTypeProxy.Record:
                    return SdoType.Record;
                default:
                    throw new ArgumentOutOfRangeException(nameof(proxy), proxy, null);
            }
        }
    }
}
