using System;
using System.Runtime.Serialization;

namespace RentaRel.BusinessPlatform.Workflow.Activities.Models.Diagram.Time
{
  /// <summary>
  /// The timer of an activity: how long after it begins the activity times out.
  /// </summary>
  [Serializable]
  [DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public class ActivityTimeout
  {
    [DataMember]
    public TimeSpan Duration { get; set; }

    /// <summary>
    /// Gets when the timer expires if it starts now (UTC).
    /// </summary>
    public DateTime GetTimeoutDate()
    {
      return DateTime.UtcNow.Add(Duration);
    }
  }
}
