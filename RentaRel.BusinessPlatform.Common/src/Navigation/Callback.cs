using System;

namespace RentaRel.BusinessPlatform.Common.Navigation {
  /// <summary>
  /// A script run on the calling page when the page navigated to is done (as after choosing a relation).
  /// </summary>
  [Serializable]
  public class Callback {
    private readonly Guid m_key;
    private readonly string m_script;

    public Callback(string a_script) : this(Guid.Empty, a_script) {
    }

    public Callback(Guid a_key, string a_script) {
      m_key = a_key;
      m_script = a_script;
    }
  }
}
