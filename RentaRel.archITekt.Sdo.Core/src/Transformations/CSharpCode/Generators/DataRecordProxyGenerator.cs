/*
 * Writes C# source text for proxy classes. CreateSource opens a namespace and resolves the start
 * record in both the data-space schema and the user schema. WriteRecursive then emits one partial
 * class per navigation record, passing constructor, parent, child and field members to the
 * IProxyWriter. The user record decides visibility: members with no user counterpart are written
 * as private. CreateDesignTimeSource instead writes a single partial class with one
 * SchemaPath-decorated get-only property per aggregate.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Generators
{
  /// <summary>
  /// Responsible for source generation for data space proxy and realization of the proxy.
  /// </summary>
  internal static class DataRecordProxyGenerator
  {
    public static string CreateSource(RecordGeneratorOptions options)
    {
      var sb = new StringBuilder();
      var w = new CsWriter(sb, tab: "\t")
          .Using("System")
          .Using("System.Collections.Generic")
          .Using("VTS2.Base.Data")
          .Using("RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode")
          .Using("RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals")
          .NewLine()
          .BeginNamespace(options.TargetNamespace)
        ;

      // The top-level call passes withParent true, so the start record's class gets a parent
      // member; its ancestors are written first.
      WriteRecursive(new RecordBinding()
        {
          NavigationRecord = options.SchemaRoot.DataSpaceSchema.ResolveRecord(options.StartRecord),
          UserRecord = options.SchemaRoot.UserSchema.ResolveRecord(options.StartRecord),
        },
        new WriteContext()
        {
          Writer = w,
          ClassNaming = options.ClassNaming,
          DataWriter = options.DataWriter,
          AccessContext = options.AccessContext,
        }, true);

      // The namespace closes only after the whole recursion has appended every class.
      w.EndNamespace();
      return sb.ToString();
    }

    private class RecordBinding
    {
      public RecordSpec NavigationRecord { get; set; }
      public RecordSpec UserRecord { get; set; }
    }

    private class WriteContext : CodeWriteContext
    {
      public IProxyWriter DataWriter { get; set; }
      public PathAccessContext AccessContext { get; set; }
      /// <summary>
      /// Shared across the whole recursion. When an ancestor's class is written, the ancestor
      /// recurses into its children, which include the start record. The start record is already
      /// marked visited, so it is not written twice.
      /// </summary>
      public HashSet<RecordSpec> Visited { get; } = new HashSet<RecordSpec>();
    }

    private static void WriteRecursive(RecordBinding binding, WriteContext context, bool withParent)
    {
      var navigationRecord = binding.NavigationRecord;
      var userRecord = binding.UserRecord;

      if (context.Visited.Contains(navigationRecord)) return;

      // The record is marked before the ancestor walk, so the walk cannot come back to it through
      // the ancestor's children.
      context.Visited.Add(navigationRecord);

      var navigationParent = navigationRecord.ParentRecord;

      // first our ancestors
      if (navigationParent != null)
      {
        // Ancestor classes are written before this record's class. The user side follows its own
        // parent chain and becomes null once that chain runs out.
        WriteRecursive(
          new RecordBinding()
          {
            NavigationRecord = navigationParent,
            UserRecord = userRecord?.ParentRecord
          },
          context, true);
      }

      var dataWriter = context.DataWriter;

      var model = context.Writer.BeginClass(context.ClassNaming(navigationRecord), TypeFlags.Partial);
      // Children reached through the downward recursion pass withParent false, so they get no
      // parent member even when their schema record has a parent.
      var hasParent = withParent && navigationParent != null;

      // No matching user record means the record is not exposed, so its constructor is private and
      // no internals are written.
      var accessType =
        userRecord == null
          ? ProxyFieldAccessType.Private
          : ProxyFieldAccessType.Public;

      if (accessType == ProxyFieldAccessType.Public)
      {
        dataWriter.WriteInternals(navigationRecord, context, hasParent);
      }

      dataWriter.WriteCtor(navigationRecord, accessType, context, hasParent);

      model.NewLine();

      if (navigationParent != null && withParent)
      {
        dataWriter.WriteParent(navigationParent, context);
      }

      foreach (RecordSpec childNavigation in navigationRecord.ChildRecords.Where(i => i.IsTechnical == false))
      {
        // The user child is looked up by the navigation child's name. When that gives null, the
        // member is private and the navigation spec is written instead.
        RecordSpec childUser = userRecord?.ChildRecords[childNavigation.Name];
        accessType = childUser == null ? ProxyFieldAccessType.Private : ProxyFieldAccessType.Public;
        dataWriter.WriteProperty(childUser ?? childNavigation, accessType, context);
      }

      model.NewLine();

      var accessContext = context.AccessContext;

      // The record's path from the schema root keys the access lookup; a record outside the schema
      // throws.
      var recordPath = (navigationRecord.PathFromSchemaRootRecord() ??
        throw new System.InvalidOperationException("Record must be in schema.")).ToString();
      var accessors = accessContext.AccessedFields(recordPath);
      var accessibleFields = accessors.Fields.Select(i => i.Name).ToHashSet();
      // add properties
      foreach (FieldSpec field in navigationRecord.Fields.Where(i => i.IsTechnical == false))
      {
        var userField = userRecord?.Fields[field.Name];

        // Public only when the user record has the field and the mode is AccessAll or the field is
        // listed. For example, in a mode other than AccessAll a field missing from
        // accessibleFields is private even when the user record has it.
        accessType = userField == null ||
          (accessors.Mode != PathAccessContext.AccessMode.AccessAll && !accessibleFields.Contains(field.Name))
            ? ProxyFieldAccessType.Private
            : ProxyFieldAccessType.Public;

        dataWriter.WriteProperty(userField ?? field,
          accessType,
          accessContext.FindAccessors(field),
          context);
      }

      // The class is closed before recursing, so child classes are written as siblings rather than
      // nested types.
      model.EndClass().NewLine();

      foreach (RecordSpec childNavigation in navigationRecord.ChildRecords.Where(i => i.IsTechnical == false))
      {
        RecordSpec childUser = userRecord?.ChildRecords[childNavigation.Name];
        WriteRecursive(
          new RecordBinding()
          {
            NavigationRecord = childNavigation,
            UserRecord = childUser
          },
          context, false);
      }
    }

    public static string CreateDesignTimeSource(DesignTimeRecordGeneratorOptions options)
    {
      var sb = new StringBuilder();
      var w = new CsWriter(sb, tab: "\t")
          .Using("System")
          .Using("RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals")
          .NewLine()
          .BeginNamespace(options.TargetNamespace)
          .BeginClass(options.ProxyClassName, TypeFlags.Partial)
        ;

      // Each aggregate's schema path is this root path combined with the aggregate name.
      var rootDataPath = Naming.DataPathFromNamespace(options.TargetNamespace);

      foreach (CSharpAggregateInfo agg in options.Aggregates)
      {
        // The path is written as a verbatim string literal argument of SchemaPath in the generated
        // code. A missing CLR type stops generation with an exception naming the aggregate.
        w.WriteSummary(agg.Summary)
        .WriteAttributeDecoration("SchemaPath", $@"@""{rootDataPath.Combine(agg.Name)}""")
        .NewLine()
        .WriteGetOnlyProperty(
          (agg.AttemptedClrType == null ? throw new System.Exception("Missing clr type " + agg.Name) : 
            agg.AttemptedClrType).ToCompilableString(),
          agg.Name);
        w.NewLine();
      }

      w.EndClass().EndNamespace();
      return sb.ToString();
    }
  }

  /// <summary>
  /// Carries the writer and the naming function that the IProxyWriter calls receive; WriteContext
  /// adds the generator's own state to it.
  /// </summary>
  internal class CodeWriteContext
  {
    public System.Func<RecordSpec, string> ClassNaming { get; set; }
    public CsWriter Writer { get; set; }
  }
}
