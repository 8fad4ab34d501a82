/*
 * Holds a workflow's tracking events grouped by execution index and converts them to and from XML.
 * Write flattens each event into a nested TrackingItem that carries its execution index via Seal.
 * It writes them inside a TrackingDataItem element whose attribute holds the workflow status. Read
 * parses that status and deserializes the items. It turns each item back into an event with lazily
 * built data via Unseal, then regroups them by execution. GetEvents returns one execution's
 * events, and RequiredSnapshots collects TypeId values from step-in and fork events.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    using RentaRel.Framework.Serialization;
    using RentaRel.Framework.Serialization.PlugIns.Xml;
    using RentaRel.WorkflowStateMachine;
    using RentaRel.WorkflowStateMachine.Impl.Tracking;
    #endregion

    public sealed class TrackingDataItem : IProcessDataItem
    {
        #region Properties

        public ExecutionStatus WorkflowStatus { get; private set; }

        #endregion

        #region Fields

        /// <summary>
        /// Keys are execution indexes, and each array holds that execution's events in stored
        /// order. The field stays null after the parameterless constructor until Read assigns it,
        /// so Read or the other constructor must come before any other member is used.
        /// </summary>
        IReadOnlyDictionary<Int32, Tuple<ITrackingEvent, Lazy<ITrackingEventData>>[]> m_events;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns all tracking events for specified execution.
        /// </summary>
        /// <param name="a_executionIndex">Execution index.</param>
        /// <returns>Collection of tracking events or null if no execution was found by id.</returns>
        /// <remarks>If execution index is equal to zero method returns tracking events of the last execution.</remarks>
        public Tuple<ITrackingEvent, Lazy<ITrackingEventData>>[] GetEvents(Int32 a_executionIndex)
        {
            // NOTE: 0 has special meaning and when specified refers to the last execution available
            if (a_executionIndex == 0 &&
                m_events.Any())
            {
                // With keys {1, 2, 5}, an index of 0 becomes 5. With no events, 0 stays as it is
                // and the lookup below misses.
                a_executionIndex = m_events.Keys.Max();
            }

            Tuple<ITrackingEvent, Lazy<ITrackingEventData>>[] events;

            // On a miss, TryGetValue leaves events null, so an unknown index returns null.
            m_events.TryGetValue(a_executionIndex, out events);
            return events;
        }

        #endregion

        /// <summary>
        /// Item of work tracking. All fields contents are optional for read and write.
        /// </summary>
        sealed class TrackingItem
        {
            #region Properties

            [XmlAttribute]
            public Int64 Id { get; set; }

            [XmlAttribute]
            public Int32 Execution { get; set; }

            [XmlAttribute]
            public DateTime Date { get; set; }

            [XmlAttribute]
            public String Operation { get; set; }

            /// <summary>
            /// These checks also drive Unseal, which uses them to decide which optional fields
            /// count as present data.
            /// </summary>
            Boolean ShouldSerializeOperation()
            {
                return !String.IsNullOrEmpty(this.Operation);
            }

            [XmlAttribute]
            public ExecutionStatus Status { get; set; }

            public String Input { get; set; }

            Boolean ShouldSerializeInput()
            {
                return !String.IsNullOrEmpty(this.Input);
            }

            public String Output { get; set; }

            Boolean ShouldSerializeOutput()
            {
                return !String.IsNullOrEmpty(this.Output);
            }

            public String Error { get; set; }

            Boolean ShouldSerializeError()
            {
                return !String.IsNullOrEmpty(this.Error);
            }

            [XmlSealedType(typeof(Dictionary<String, Object>))]
            public IDictionary<String, Object> Info { get; set; }

            Boolean ShouldSerializeInfo()
            {
                // A null Info makes the comparison null > 0, which is false.
                return Info?.Count > 0;
            }

            public String Blob { get; set; }

            Boolean ShouldSerializeBlob()
            {
                return !String.IsNullOrEmpty(this.Blob);
            }

            #endregion

            /// <summary>
            /// Returns the item's execution index paired with the event, so Read can group events
            /// by execution.
            /// </summary>
            internal static Tuple<Int32, Tuple<ITrackingEvent, Lazy<ITrackingEventData>>> Unseal(TrackingItem a_item)
            {
                var trackingEvent = new TrackingEvent
                {
                    Id = a_item.Id,
                    Date = a_item.Date,
                    Operation = a_item.Operation,
                    Status = a_item.Status
                };

                // HasData is set only inside this factory. It reflects the stored fields only
                // after Value has been read once.
                var eventData = new Lazy<ITrackingEventData>(() =>
                {
                    var data = new TrackingEventData
                    {
                        Id = a_item.Id
                    };

                    if (a_item.ShouldSerializeInput())
                    {
                        trackingEvent.HasData = true;
                        data.Input = a_item.Input;
                    }

                    if (a_item.ShouldSerializeOutput())
                    {
                        trackingEvent.HasData = true;
                        data.Output = a_item.Output;
                    }

                    if (a_item.ShouldSerializeInfo())
                    {
                        trackingEvent.HasData = true;
                        data.Info = new ReadOnlyDictionary<String, Object>(a_item.Info);
                    }

                    if (a_item.ShouldSerializeError())
                    {
                        trackingEvent.HasData = true;
                        data.Error = a_item.Error;
                    }

                    if (a_item.ShouldSerializeBlob())
                    {
                        trackingEvent.HasData = true;
                        // Blob is stored as base64 text and decoded only when Value is first read,
                        // so malformed text throws at that point.
                        data.Blob = Convert.FromBase64String(a_item.Blob);
                    }

                    // When no optional field is present, callers get null rather than an empty
                    // data object.
                    return !trackingEvent.HasData ? null : data;
                });

                return Tuple.Create(a_item.Execution, Tuple.Create<ITrackingEvent, Lazy<ITrackingEventData>>(trackingEvent, eventData));
            }

            internal static TrackingItem Seal(Int32 a_executionIndex, Tuple<ITrackingEvent, Lazy<ITrackingEventData>> a_event)
            {
                var trackingEvent = a_event.Item1;
                // Reading Value forces the lazy data, so Write builds the data of every event.
                // Null data yields an item with only the event attributes.
                var eventData = a_event.Item2.Value;

                return new TrackingItem
                {
                    Id = trackingEvent.Id,
                    Execution = a_executionIndex,
                    Date = trackingEvent.Date,
                    Operation = trackingEvent.Operation,
                    Status = trackingEvent.Status,
                    Input = eventData?.Input,
                    Output = eventData?.Output,
                    Error = eventData?.Error,
                    Info = eventData?.Info?.ToDictionary(e => e.Key, e => e.Value),
                    Blob = eventData?.Blob?.Count > 0 ? Convert.ToBase64String(eventData.Blob.ToArray()) : null
                };
            }
        }

        public TrackingDataItem()
        {
            
        }
               
        public TrackingDataItem(ExecutionStatus a_status, IDictionary<Int32, Tuple<ITrackingEvent, Lazy<ITrackingEventData>>[]> a_events)
        {
            this.WorkflowStatus = a_status;
            // ReadOnlyDictionary wraps a_events rather than copying it, so later changes to that
            // dictionary show through.
            m_events = new ReadOnlyDictionary<int, Tuple<ITrackingEvent, Lazy<ITrackingEventData>>[]>(a_events);
        }

        public IEnumerable<Guid> RequiredSnapshots()
        {
            // Only StepIn and Fork events are scanned. Reading Item2.Value builds their lazy data.
            foreach (var eventParameters in this.m_events.SelectMany(e => e.Value).Where(e => e.Item1.Status == ExecutionStatus.StepIn || e.Item1.Status == ExecutionStatus.Fork))
            {
                Object machineType;

                // The == true comparison turns a null at any step into false. The Guid constructor
                // throws if the stored TypeId is not Guid text.
                if (eventParameters.Item2.Value?.Info?.TryGetValue("TypeId", out machineType) == true)
                {
                    yield return new Guid(machineType.ToString());
                }
            }
        }

        public IProcessDataItem Read(StreamReader a_reader)
        {
            using (var xml = XmlReader.Create(a_reader.BaseStream, new XmlReaderSettings { IgnoreWhitespace = true }))
            {
                // Moves to the first node. For output of Write this is the TrackingDataItem root,
                // since Write omits the XML declaration.
                xml.Read();

                // Enum.Parse throws when the attribute is missing or holds an unknown name.
                WorkflowStatus = (ExecutionStatus)Enum.Parse(typeof(ExecutionStatus), xml.GetAttribute("ExecutionStatus"));

                // note: no events stored
                if (xml.IsEmptyElement)
                {
                    // An empty dictionary lets GetEvents, RequiredSnapshots and Write work on an
                    // item with no events.
                    m_events = new ReadOnlyDictionary<Int32, Tuple<ITrackingEvent, Lazy<ITrackingEventData>>[]>(new Dictionary<Int32, Tuple<ITrackingEvent, Lazy<ITrackingEventData>>[]>());
                    return this;
                }

                // Deserialization starts from the reader's current position inside the root
                // element.
                var items = XmlSerializers.Default
                    .Deserialize<TrackingItem[]>(xml)
                    .Select(TrackingItem.Unseal)
                    .ToArray();

                // GroupBy keeps the order of first appearance and the item order within each
                // group. For example, items with executions 1, 1, 2 become {1: [a, b], 2: [c]}.
                this.m_events = items.GroupBy(i => i.Item1)
                    .ToDictionary(i => i.Key, i => i.Select(e => e.Item2).ToArray());
            }

            return this;
        }

        public void Write(StreamWriter a_writer)
        {
            // Each event of each execution becomes one flat item tagged with its execution index,
            // which Read uses to rebuild the grouping.
            var items = m_events.SelectMany(i => i.Value.Select(e => TrackingItem.Seal(i.Key, e))).ToArray();

            // Tab indentation and no XML declaration, which matches what Read expects as its first
            // node.
            using (XmlWriter xml = XmlWriter.Create(a_writer, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, IndentChars = "\t" }))
            {
                xml.WriteStartElement(nameof(TrackingDataItem));
                xml.WriteAttributeString("ExecutionStatus", WorkflowStatus.ToString());

                XmlSerializers.Default.Serialize(items, xml);

                xml.WriteEndElement();
            }
        }
    }
}
