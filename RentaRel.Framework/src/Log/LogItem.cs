using System;

namespace RentaRel.Framework.Log
{
  /// <summary>
  /// An entry of the application log as read back.
  /// </summary>
  [Serializable]
  public class LogItem
  {
    public int EntryID { get; set; }

    public DateTime CreatedDate { get; set; }

    public LogLevel Level { get; set; }

    public string ComponentSource { get; set; }

    public string NodeName { get; set; }

    public string Message { get; set; }

    public string ExceptionText { get; set; }
  }
}
