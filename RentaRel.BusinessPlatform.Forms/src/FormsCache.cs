using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using RentaRel.archITekt.Core.Data;
using RentaRel.archITekt.Core.Integrity;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.Framework;
using RentaRel.VersionServer;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms
{
  /// <summary>
  /// Form definitions read from the version server, each with the result of its integrity check, kept per version.
  /// </summary>
  public class FormsCache
  {
    private readonly ConcurrentDictionary<Guid, Entry> m_entries = new ConcurrentDictionary<Guid, Entry>();
    private readonly bool m_checkIntegrity;

    /// <summary>
    /// The cache sub-forms read their definitions from.
    /// </summary>
    public static FormsCache Shared { get; } = new FormsCache(true, true, true);

    /// <param name="a_checkIntegrity">Whether a definition is checked when it is read.</param>
    /// <param name="a_keepDefinitions">Whether definitions are kept (always, in this cache).</param>
    /// <param name="a_threadSafe">Whether the cache is shared between requests (always, in this cache).</param>
    public FormsCache(bool a_checkIntegrity, bool a_keepDefinitions, bool a_threadSafe)
    {
      m_checkIntegrity = a_checkIntegrity;
    }

    /// <summary>
    /// A form definition and what its check found.
    /// </summary>
    public class Entry
    {
      public Entry(FormDefinition a_definition, IntegrityCheck a_validationResult)
      {
        Definition = a_definition;
        ValidationResult = a_validationResult;
      }

      public FormDefinition Definition { get; }

      public IntegrityCheck ValidationResult { get; }
    }

    /// <summary>
    /// The definition of the form version, read (and checked) once; <paramref name="a_refresh"/> reads it again.
    /// </summary>
    public Entry GetValidDefinition(VersionId a_formId, IntegrityContext a_context, IRecordSpec a_recordSpec, bool a_refresh, List<RecordSpec> a_recordSpecs, bool a_deep)
    {
      if (a_refresh)
        m_entries.TryRemove(a_formId.Id, out _);
      return m_entries.GetOrAdd(a_formId.Id, id =>
      {
        var definition = ObjectBuilder.GetInstance<IVersionServerContent>().GetValidContent<FormDefinition>(a_formId);
        return new Entry(definition, m_checkIntegrity ? definition.Check(a_context ?? new IntegrityContext()) : new IntegrityCheck());
      });
    }

    public void Clear()
    {
      m_entries.Clear();
    }
  }
}
