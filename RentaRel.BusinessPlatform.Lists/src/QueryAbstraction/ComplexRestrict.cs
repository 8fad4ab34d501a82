using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Lists.QueryAbstraction {
  /// <summary>
  /// Conditions joined by one relation (e.g. any of them holds).
  /// </summary>
  [Serializable]
  public class ComplexRestrict : Restrict {
    /// <summary>
    /// The relations conditions are joined by.
    /// </summary>
    public enum OP_REL {
      AND,
      OR,
      OP_AND = AND,
      OP_OR = OR
    }

    public ComplexRestrict(OP_REL a_relation, List<Restrict> a_restricts) {
      Relation = a_relation;
      Restricts = a_restricts;
    }

    public OP_REL Relation { get; }

    public List<Restrict> Restricts { get; }
  }
}
