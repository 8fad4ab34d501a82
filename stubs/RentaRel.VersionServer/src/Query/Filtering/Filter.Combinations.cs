// Stands in for the combinations of RentaRel.VersionServer.Query.Filtering.Filter: both conditions, either one.
namespace RentaRel.VersionServer.Query.Filtering {
  public abstract partial class Filter {
    /// <summary>
    /// Matches versions that meet both conditions.
    /// </summary>
    public static Filter operator &(Filter a_left, Filter a_right) {
      return new Combined(a_left, a_right, true);
    }

    /// <summary>
    /// Matches versions that meet either condition.
    /// </summary>
    public static Filter operator |(Filter a_left, Filter a_right) {
      return new Combined(a_left, a_right, false);
    }

    private sealed class Combined : Filter {
      private readonly Filter m_left;
      private readonly Filter m_right;
      private readonly bool m_both;

      public Combined(Filter a_left, Filter a_right, bool a_both) {
        m_left = a_left;
        m_right = a_right;
        m_both = a_both;
      }

      public override bool IsMatch(VersionInfo a_version) {
        return m_both ? m_left.IsMatch(a_version) && m_right.IsMatch(a_version) : m_left.IsMatch(a_version) || m_right.IsMatch(a_version);
      }
    }
  }
}
