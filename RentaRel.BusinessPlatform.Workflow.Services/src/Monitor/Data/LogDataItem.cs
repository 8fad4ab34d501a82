/*
 * Carries a list of log framework entries and writes them to or reads them from XML for the
 * monitor. Each entry is copied into the private LogItem shape, with id, date, level, component
 * and node as attributes and message and exception as elements. On read, each entry is copied back
 * into a framework LogItem. Unlike DetailsDataItem, Read fills LogItems on the instance it is
 * called on and returns that same instance.
 */
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using RentaRel.Framework.Log;
using RentaRel.Framework.Serialization;

namespace RentaRel.BusinessPlatform.Workflow.Services.Monitor.Data
{
	public sealed class LogDataItem : IProcessDataItem
	{
		private sealed class LogItem
		{
			[XmlAttribute]
			public int Id { get; set; }

			[XmlAttribute]
			public System.DateTime Date { get; set; }

			[XmlAttribute]
			public LogLevel Level { get; set; }

			[XmlAttribute]
			public string Component { get; set; }

			[XmlAttribute]
			public string Node { get; set; }

			public string Message { get; set; }

			public string Exception { get; set; }
			bool ShouldSerializeException() { return !string.IsNullOrEmpty(Exception); }

			internal static RentaRel.Framework.Log.LogItem Unseal(LogItem a_item)
			{
				return new RentaRel.Framework.Log.LogItem {
					ComponentSource = a_item.Component,
					CreatedDate = a_item.Date,
					EntryID = a_item.Id,
					ExceptionText = a_item.Exception,
					Level = a_item.Level,
					Message = a_item.Message,
					NodeName = a_item.Node
				};
			}
			
			/// <summary>
			/// EntryID is narrowed to int by an explicit cast so that it fits the Id attribute.
			/// </summary>
			internal static LogItem Seal(RentaRel.Framework.Log.LogItem a_item)
			{
				return new LogItem{
					Component = a_item.ComponentSource,
					Date = a_item.CreatedDate,
					Id = (int)a_item.EntryID,
					Exception = a_item.ExceptionText,
					Level = a_item.Level,
					Message = a_item.Message,
					Node = a_item.NodeName
				};
			}
		}
		public RentaRel.Framework.Log.LogItem[] LogItems { get; set; }
		
		/// <summary>
		/// Log data depends on no snapshot, so the sequence is always empty.
		/// </summary>
		public System.Collections.Generic.IEnumerable<System.Guid> RequiredSnapshots()
		{
			yield break;
		}

		public IProcessDataItem Read(StreamReader a_reader)
		{
			var stream = a_reader.BaseStream;
			using (var r = XmlReader.Create(stream, new XmlReaderSettings { IgnoreWhitespace = true }))
			{
				LogItem[] items = XmlSerializers.Default.Deserialize<LogItem[]>(r);
				LogItems = items.Select(LogItem.Unseal).ToArray();
			}
			return this;
		}

		public void Write(StreamWriter a_writer)
		{
			LogItem[] items = LogItems.Select(LogItem.Seal).ToArray();

			using (var w = XmlWriter.Create(a_writer, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true, IndentChars = "\t" }))
			{
				// The array of entries is serialized inside a LogDataItem element, indented with
				// tabs and written without an XML declaration.
				w.WriteStartElement("LogDataItem");
				XmlSerializers.Default.Serialize(items, w);
				w.WriteEndElement();
			}
		}
	}
}
