/*
 * Holds per-form view state: the current form number, tab states keyed by string, and list states
 * keyed by string. Both dictionaries start empty, and their setters replace the instance itself
 * rather than its contents.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Lists.Web.Interfaces;

namespace RentaRel.BusinessPlatform.Forms.Web.State
{
  /// <summary>
  /// Marked serializable, so everything stored in the dictionaries must serialize too; TabState is
  /// marked the same way for that reason.
  /// </summary>
  [Serializable]
  public class FormState : IElementState
  {
    private Dictionary<string, TabState> m_tabStates = new Dictionary<string, TabState>();

    private Dictionary<string, ICustomListState> m_listStates = new Dictionary<string, ICustomListState>();

    public int CurrentFormNumber { get; set; }
    
    public Dictionary<string, TabState> TabStates
    {
      get
      {
        return m_tabStates;
      }
      set
      {
        m_tabStates = value;
      }
    }

    public Dictionary<string, ICustomListState> ListStates
    {
      get
      {
        return m_listStates;
      }
      set
      {
        m_listStates = value;
      }
    }
  }

  [Serializable]
  public class TabState
  {
    public int StartingTab { get; set; }
  }
}
