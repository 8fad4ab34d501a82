/*
 * Describes one configuration key/value with its source name, description and a security-sensitive
 * flag; only Value can change after construction, through SetValue.
 */
namespace RentaRel.Framework.Environment.Configuration {

using System;

[Serializable]
public class KvInfo {
    public KvInfo(string a_key, string a_description, string a_srcName, string a_value, bool a_secSensitve = false) {
        Key = a_key;
        Description = a_description;
        Value = a_value;
        SrcName = a_srcName;
        IsSecuritySensitive = a_secSensitve;
    }
    
    public string Key { get; private set; }
    public bool IsSecuritySensitive { get; private set; }
    public string Description { get; private set; }
    public string Value { get; private set; }
    public string SrcName { get; private set; }

    /// <summary>
    /// Sum of the key and value string hashes, with null parts counting 0; overflow wraps. Swapping
    /// key and value gives the same sum.
    /// </summary>
    public int ContentHash { get { return (Key == null ? 0 : Key.GetHashCode()) + (Value == null ? 0 : Value.GetHashCode()); } }
    public void SetValue(string val) { Value = val; }
    /// <summary>
    /// Shallow copy, so calling SetValue on the clone does not change the original.
    /// </summary>
    public KvInfo Clone() { return (KvInfo) MemberwiseClone(); }
    public override string ToString() { return "'" + Key + "' from " + SrcName + (Description == null ? null : ", " + Description); }
}

}
