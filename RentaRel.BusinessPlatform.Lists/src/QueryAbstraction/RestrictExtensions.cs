/*
 * Replaces the parent and version keywords in a list's conditions with the parent's id and version
 * id. ModifyQuery passes each condition through Substitute, which recurses into joined conditions.
 * It returns a new list and builds new conditions only where a keyword is found, so the conditions
 * given are left unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.BusinessPlatform.Lists.QueryAbstraction {
  public static class RestrictExtensions {
    private static readonly string[] Sm_parentKeywords = { "@Parent", "@Nadrzędny" };
    private static readonly string[] Sm_versionKeywords = { "@Version", "@Wersja" };

    /// <summary>
    /// The conditions with the parent and version keywords ("@Parent", "@Version") given the parent's id and version.
    /// </summary>
    public static List<Restrict> ModifyQuery(this List<Restrict> a_restricts, object a_parentId, object a_parentVersionId) {
      return a_restricts.Select(r => Substitute(r, a_parentId, a_parentVersionId)).ToList();
    }

    private static Restrict Substitute(Restrict a_restrict, object a_parentId, object a_parentVersionId) {
      if (a_restrict is ComplexRestrict complex)
        return new ComplexRestrict(complex.Relation, complex.Restricts.ModifyQuery(a_parentId, a_parentVersionId));
      // A value that is not a string becomes null here and matches no keyword; keywords match
      // ignoring case, so "@PARENT" counts.
      var value = a_restrict.Value as string;
      if (Sm_parentKeywords.Any(k => string.Equals(k, value, System.StringComparison.OrdinalIgnoreCase)))
        return new Restrict(a_restrict.Subject, a_parentId, a_restrict.Operator);
      if (Sm_versionKeywords.Any(k => string.Equals(k, value, System.StringComparison.OrdinalIgnoreCase)))
        return new Restrict(a_restrict.Subject, a_parentVersionId, a_restrict.Operator);
      return a_restrict;
    }
  }
}
