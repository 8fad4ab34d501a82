// Stands in for VTS2.Core.Blocks.PackageContext, a VTS2 package: its blocks and links, its stored XML form, schema processing and a single-threaded in-memory run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using VTS2.Base.Data;
using VTS2.Base.Data.RecordDefFormat;
using VTS2.Base.Data.Dictionaries;
using VTS2.Core.Blocks.Utils;
using VTS2.Core.CustomClass;
using VTS2.Core.Links;

namespace VTS2.Core.Blocks {
  /// <summary>
  /// A package: blocks joined by links from output to input ports.
  /// </summary>
  public class PackageContext {
    private const string RootElementName = "PackageContext";
    private readonly List<BaseBlock> m_blocks = new List<BaseBlock>();
    private readonly List<BlockLink> m_links = new List<BlockLink>();
    private readonly List<string> m_runtimeErrors = new List<string>();
    private int m_version;

    /// <summary>
    /// Gets or sets the package name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the package this one is nested in.
    /// </summary>
    public PackageContext ParentPackage { get; set; }

    /// <summary>
    /// Gets or sets the host the package runs in.
    /// </summary>
    public HostContext HostContext { get; set; }

    /// <summary>
    /// Gets the blocks.
    /// </summary>
    public IReadOnlyList<BaseBlock> AllPackageBlocks => m_blocks;

    /// <summary>
    /// Gets the links.
    /// </summary>
    public IReadOnlyList<BlockLink> Links => m_links;

    /// <summary>
    /// Gets the .NET types whose methods formulas of the package may call.
    /// </summary>
    public IList<CustomCodeReference> CustomCodeReference { get; } = new List<CustomCodeReference>();

    /// <summary>
    /// Gets or sets the schema of the arguments the package is called with.
    /// </summary>
    public SchemaSpec CallArgumentsSchema { get; set; } = new SchemaSpec(new RecordSpec { Name = "ARG" });

    /// <summary>
    /// Gets or sets the argument values of a run.
    /// </summary>
    public DataRecord Arguments { get; set; }

    /// <summary>
    /// Gets or sets the dictionaries blocks may read.
    /// </summary>
    public IDictionaryRepository Dictionaries { get; set; }

    /// <summary>
    /// Gets whether the package is running.
    /// </summary>
    public bool IsRunning { get; private set; }

    /// <summary>
    /// Gets the number of versions pushed (edits recorded).
    /// </summary>
    public int Version => m_version;

    /// <summary>
    /// Gets the errors reported while the last run processed data.
    /// </summary>
    public IReadOnlyList<string> RuntimeErrors => m_runtimeErrors;

    /// <summary>
    /// Raised when a block of the package changes.
    /// </summary>
    public event EventHandler<ModifiedEventArgs> Modified;

    /// <summary>
    /// Adds a block (renamed if its name is taken); returns it.
    /// </summary>
    public T AddBlock<T>(T a_block) where T : BaseBlock {
      var name = a_block.Name;
      var i = 1;
      while (m_blocks.Any(b => b.Name == name)) {
        name = a_block.Name + (++i);
      }
      a_block.Name = name;
      a_block.Package = this;
      m_blocks.Add(a_block);
      return a_block;
    }

    /// <summary>
    /// Links an output port to an input port.
    /// </summary>
    public BlockLink Link(LinkPort a_from, LinkPort a_to) {
      if (a_from.Direction != PortInfoAttribute.IO.Outport || a_to.Direction != PortInfoAttribute.IO.Inport) {
        throw new InvalidOperationException("A link goes from an output port to an input port.");
      }
      var link = new BlockLink(a_from, a_to);
      a_from.Link = link;
      a_to.Link = link;
      m_links.Add(link);
      return link;
    }

    /// <summary>
    /// Marks the package as changed by <paramref name="a_block"/>.
    /// </summary>
    public void SetModified(BaseBlock a_block, bool a_structural) {
      Modified?.Invoke(this, new ModifiedEventArgs(a_block, a_structural));
    }

    /// <summary>
    /// Records an edit as a new version.
    /// </summary>
    public void VersionPush() {
      m_version++;
    }

    /// <summary>
    /// Checks every block's schema, in link order.
    /// </summary>
    public void ProcessSchemas() {
      ProcessSchemas(CancellationToken.None, false);
    }

    /// <summary>
    /// Checks every block's schema, in link order; <paramref name="a_designTime"/> is kept for
    /// callers and changes nothing here.
    /// </summary>
    public void ProcessSchemas(CancellationToken a_token, bool a_designTime) {
      foreach (var block in Ordered()) {
        a_token.ThrowIfCancellationRequested();
        block.ClearErrors();
        block.ProcessSchema();
      }
    }

    /// <summary>
    /// The errors of the blocks: block, message, severity.
    /// </summary>
    public IEnumerable<Tuple<BaseBlock, string, ErrorStatus>> Validate() {
      ProcessSchemas();
      return m_blocks.SelectMany(b => b.Errors.Select(e => Tuple.Create(b, e, ErrorStatus.Error))).ToList();
    }

    /// <summary>
    /// Runs the package on one thread: every block whose output port has no link (or that only
    /// receives) is driven until the blocks before it are done. Throws when schema processing
    /// reports errors.
    /// </summary>
    public void Run() {
      m_runtimeErrors.Clear();
      foreach (var link in m_links) {
        link.Reset();
      }
      IsRunning = true;
      try {
        ProcessSchemas();
        var errors = m_blocks.SelectMany(b => b.Errors.Select(e => b.Name + ": " + e)).ToList();
        if (errors.Count > 0) {
          throw new InvalidOperationException("Package has errors: " + string.Join("; ", errors));
        }
        var ordered = Ordered();
        foreach (var block in ordered) {
          block.InitProcessing();
        }
        var context = new RuntimeThreadContext(this);
        foreach (var block in ordered) {
          block.InitProcessingThread(context);
        }
        Exception failure = null;
        try {
          foreach (var sink in ordered.Where(b => b.IsOutputBlock() || b.Ports.Where(p => p.Direction == PortInfoAttribute.IO.Outport).All(p => p.Link == null))) {
            while (sink.ProcessData(null, null, context)) {
            }
          }
        } catch (Exception ex) {
          failure = ex;
          throw;
        } finally {
          foreach (var block in ordered) {
            block.EndProcessingThread(failure, context);
          }
        }
      } finally {
        IsRunning = false;
      }
    }

    internal void ReportRuntimeError(BaseBlock a_block, string a_message) {
      lock (m_runtimeErrors) {
        m_runtimeErrors.Add(a_block.Name + ": " + a_message);
      }
    }

    private List<BaseBlock> Ordered() {
      var result = new List<BaseBlock>();
      var visited = new HashSet<BaseBlock>();

      void Visit(BaseBlock a_block) {
        if (!visited.Add(a_block)) {
          return;
        }
        foreach (var port in a_block.Ports.Where(p => p.Direction == PortInfoAttribute.IO.Inport && p.Link != null)) {
          Visit(port.OtherSidePort.ParentObject);
        }
        result.Add(a_block);
      }

      foreach (var block in m_blocks) {
        Visit(block);
      }
      return result;
    }

    #region Storing

    /// <summary>
    /// The package as XML text.
    /// </summary>
    public string Serialize() {
      var sb = new StringBuilder();
      using (var writer = XmlWriter.Create(new StringWriter(sb), new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true })) {
        Serialize(writer);
      }
      return sb.ToString();
    }

    /// <summary>
    /// Writes the package as a PackageContext element.
    /// </summary>
    public void Serialize(XmlWriter a_writer) {
      var root = new XElement(RootElementName);
      if (Name != null) {
        root.Add(new XAttribute("Name", Name));
      }
      if (CallArgumentsSchema?.RootRecord != null && (CallArgumentsSchema.RootRecord.Fields.Count > 0 || CallArgumentsSchema.RootRecord.ChildRecords.Count > 0)) {
        root.Add(new XElement("CallArguments", SchemaXml.ToXElement(CallArgumentsSchema.RootRecord)));
      }
      foreach (var reference in CustomCodeReference) {
        root.Add(new XElement("CustomCodeReference", new XAttribute("Name", reference.Name ?? string.Empty),
          new XAttribute("AssemblyName", reference.AssemblyName ?? string.Empty), new XAttribute("TypeName", reference.TypeName ?? string.Empty)));
      }
      foreach (var block in m_blocks) {
        var element = new XElement("Block", new XAttribute("Type", block.GetType().FullName + ", " + block.GetType().Assembly.GetName().Name), new XAttribute("Name", block.Name));
        foreach (var property in StoredProperties(block.GetType())) {
          var value = property.GetValue(block);
          if (value != null) {
            element.Add(new XAttribute(property.Name, ToText(value)));
          }
        }
        (block as IStoredBlock)?.WriteContent(element);
        root.Add(element);
      }
      foreach (var link in m_links) {
        root.Add(new XElement("Link", new XAttribute("From", link.From.ToString()), new XAttribute("To", link.To.ToString())));
      }
      root.WriteTo(a_writer);
    }

    /// <summary>
    /// Reads a package written by <see cref="Serialize()"/>; blank text gives an empty package.
    /// </summary>
    public static PackageContext Deserialize(string a_xml) {
      var package = new PackageContext();
      if (string.IsNullOrWhiteSpace(a_xml)) {
        return package;
      }
      var root = XElement.Parse(a_xml);
      if (root.Name.LocalName != RootElementName) {
        root = root.Descendants(RootElementName).FirstOrDefault() ?? throw new FormatException("PackageContext element missing.");
      }
      package.Name = (string)root.Attribute("Name");
      var arguments = root.Element("CallArguments")?.Element("Record");
      if (arguments != null) {
        package.CallArgumentsSchema = new SchemaSpec(SchemaXml.Read(arguments));
      }
      foreach (var reference in root.Elements("CustomCodeReference")) {
        package.CustomCodeReference.Add(new CustomCodeReference {
          Name = (string)reference.Attribute("Name"),
          AssemblyName = (string)reference.Attribute("AssemblyName"),
          TypeName = (string)reference.Attribute("TypeName")
        });
      }
      foreach (var element in root.Elements("Block")) {
        var typeName = (string)element.Attribute("Type");
        var type = Type.GetType(typeName) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName.Split(',')[0].Trim())).FirstOrDefault(t => t != null)
          ?? throw new FormatException("Block type '" + typeName + "' is not known.");
        var block = (BaseBlock)Activator.CreateInstance(type);
        block.Name = (string)element.Attribute("Name") ?? block.Name;
        foreach (var property in StoredProperties(type)) {
          var attribute = element.Attribute(property.Name);
          if (attribute != null) {
            property.SetValue(block, FromText(attribute.Value, property.PropertyType));
          }
        }
        (block as IStoredBlock)?.ReadContent(element);
        block.Package = package;
        package.m_blocks.Add(block);
      }
      foreach (var element in root.Elements("Link")) {
        package.Link(package.FindPort((string)element.Attribute("From")), package.FindPort((string)element.Attribute("To")));
      }
      foreach (var block in package.m_blocks) {
        block.AfterDeserialization(package);
      }
      return package;
    }

    private LinkPort FindPort(string a_name) {
      var dot = a_name.LastIndexOf('.');
      var block = m_blocks.FirstOrDefault(b => b.Name == a_name.Substring(0, dot)) ?? throw new FormatException("Block of port '" + a_name + "' is not in the package.");
      return block.Ports.FirstOrDefault(p => p.Name == a_name.Substring(dot + 1)) ?? throw new FormatException("Port '" + a_name + "' is not known.");
    }

    private static IEnumerable<PropertyInfo> StoredProperties(Type a_type) {
      return a_type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
        .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
        .Where(p => p.GetCustomAttribute<XmlAttributeAttribute>() != null || p.PropertyType == typeof(SchemaPath))
        .Where(p => p.GetCustomAttribute<XmlIgnoreAttribute>() == null);
    }

    private static string ToText(object a_value) {
      return a_value is bool b ? (b ? "true" : "false") : Convert.ToString(a_value, System.Globalization.CultureInfo.InvariantCulture);
    }

    private static object FromText(string a_text, Type a_type) {
      if (a_type == typeof(SchemaPath)) return new SchemaPath(a_text);
      if (a_type == typeof(string)) return a_text;
      if (a_type.IsEnum) return Enum.Parse(a_type, a_text);
      if (a_type == typeof(Guid)) return Guid.Parse(a_text);
      return Convert.ChangeType(a_text, a_type, System.Globalization.CultureInfo.InvariantCulture);
    }

    #endregion

    /// <summary>
    /// Data of <see cref="Modified"/>.
    /// </summary>
    public class ModifiedEventArgs : EventArgs {
      public ModifiedEventArgs(BaseBlock a_block, bool a_structural) {
        Block = a_block;
        Structural = a_structural;
      }

      /// <summary>
      /// Gets the block that changed.
      /// </summary>
      public BaseBlock Block { get; }

      /// <summary>
      /// Gets whether the change alters the package's structure.
      /// </summary>
      public bool Structural { get; }
    }
  }

  /// <summary>
  /// A block that stores content of its own beside its attributes.
  /// </summary>
  public interface IStoredBlock {
    void WriteContent(XElement a_element);

    void ReadContent(XElement a_element);
  }
}
