// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;

namespace RentaRel.WorkflowStateMachine.Runtime.Variables.Keys
{
  /// <summary>
  /// The key of a variable: its access and name, written "Access.Name".
  /// </summary>
  [Serializable]
  public class FullKey : IEquatable<FullKey>
  {
    public FullKey(Access a_access, string a_name)
    {
      Access = a_access;
      Name = a_name;
    }

    public Access Access { get; }

    public string Name { get; }

    public static FullKey Parse(string a_key)
    {
      var dot = a_key.IndexOf('.');
      Access access;
      if (dot > 0 && Enum.TryParse(a_key.Substring(0, dot), out access))
        return new FullKey(access, a_key.Substring(dot + 1));
      return new FullKey(Access.Variable, a_key);
    }

    /// <summary>
    /// The key of a variable within a scope (a sub-process): its name is qualified by the scope.
    /// </summary>
    public static FullKey Create(string a_scope, FullKey a_key) =>
      string.IsNullOrEmpty(a_scope) ? a_key : new FullKey(a_key.Access, a_scope + "." + a_key.Name);

    public bool Equals(FullKey a_other) => a_other != null && a_other.Access == Access && a_other.Name == Name;

    public override bool Equals(object a_other) => Equals(a_other as FullKey);

    public override int GetHashCode() => (Name ?? string.Empty).GetHashCode() ^ (int)Access;

    public override string ToString() => Access + "." + Name;
  }

  /// <summary>
  /// A variable's key by name alone.
  /// </summary>
  [Serializable]
  public class NameKey : IEquatable<NameKey>
  {
    private NameKey(string a_name)
    {
      Name = a_name;
    }

    public string Name { get; }

    public static NameKey Create(string a_name) => new NameKey(a_name);

    public bool Equals(NameKey a_other) => a_other != null && a_other.Name == Name;

    public override bool Equals(object a_other) => Equals(a_other as NameKey);

    public override int GetHashCode() => (Name ?? string.Empty).GetHashCode();

    public override string ToString() => Name;
  }

  /// <summary>
  /// A variable's key by access and name.
  /// </summary>
  [Serializable]
  public class AccessNameKey : FullKey
  {
    private AccessNameKey(Access a_access, string a_name) : base(a_access, a_name)
    {
    }

    public static AccessNameKey Create(Access a_access, string a_name) => new AccessNameKey(a_access, a_name);
  }
}

namespace RentaRel.WorkflowStateMachine.Runtime.Variables
{
  using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;

  /// <summary>
  /// Reads the parts of a variable's full key written as text.
  /// </summary>
  public static class DataKey
  {
    /// <summary>
    /// Gets the name part of a full key ("In.Amount" gives "Amount").
    /// </summary>
    public static string GetName(string a_key) => FullKey.Parse(a_key).Name;

    /// <summary>
    /// Tells whether a full key's variable is an input.
    /// </summary>
    public static bool HasInputAccess(string a_key) => (FullKey.Parse(a_key).Access & Access.In) == Access.In;
  }
}
