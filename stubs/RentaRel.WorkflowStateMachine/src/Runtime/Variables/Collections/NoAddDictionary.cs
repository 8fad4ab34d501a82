// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System.Collections.Generic;

namespace RentaRel.WorkflowStateMachine.Runtime.Variables.Collections
{
  /// <summary>
  /// A dictionary whose entries can be read and changed but not added.
  /// </summary>
  public interface INoAddDictionary<TKey, TValue> : IReadOnlyDictionary<TKey, TValue>
  {
    /// <summary>
    /// Changes the value of an existing key.
    /// </summary>
    void Set(TKey a_key, TValue a_value);
  }

  /// <summary>
  /// A dictionary that does not take new keys.
  /// </summary>
  public class NoAddDictionary<TKey, TValue> : INoAddDictionary<TKey, TValue>
  {
    private readonly IDictionary<TKey, TValue> m_items;

    public NoAddDictionary(IDictionary<TKey, TValue> a_items)
    {
      m_items = a_items;
    }

    public int Count => m_items.Count;

    public TValue this[TKey a_key] => m_items[a_key];

    public IEnumerable<TKey> Keys => m_items.Keys;

    public IEnumerable<TValue> Values => m_items.Values;

    public void Set(TKey a_key, TValue a_value)
    {
      if (!m_items.ContainsKey(a_key))
        throw new KeyNotFoundException(a_key.ToString());
      m_items[a_key] = a_value;
    }

    public bool ContainsKey(TKey a_key) => m_items.ContainsKey(a_key);

    public bool TryGetValue(TKey a_key, out TValue a_value) => m_items.TryGetValue(a_key, out a_value);

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => m_items.GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

namespace RentaRel.WorkflowStateMachine.Runtime.Variables.Collections
{
  using System.Linq;
  using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;

  /// <summary>
  /// Writes variables by full key as text.
  /// </summary>
  public static class VariablesDictionaryExtensions
  {
    public static IDictionary<string, object> ToStringKeyDictionary(this IEnumerable<KeyValuePair<FullKey, object>> a_variables)
    {
      return a_variables.ToDictionary(a_item => a_item.Key.ToString(), a_item => a_item.Value);
    }
  }
}
