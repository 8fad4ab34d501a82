using Npgsql;
using RentaRel.Framework.Data.ADO;
using Xunit;

namespace RentaRel.Tests.RentaRelFramework
{
  /// <summary>
  /// An ADO data context tells its listeners (the main form's concurrency snapshot) when its transaction commits.
  /// </summary>
  public class TransactionCompleteTests
  {
    private const string CONNECTION_STRING = "Host=127.0.0.1;Port=5432;Database=rentarel;Username=rentarel;Password=rentarel";

    [Fact]
    public void RaisedAfterCommitNotAfterRollback()
    {
      using (var context = new ADODataContext("TEST", () => new NpgsqlConnection(CONNECTION_STRING)))
      {
        var owned = new ADODataContext("OWNED", context);
        var raised = 0;
        owned.TransactionComplete += (a_sender, a_e) => raised++;

        context.BeginTransaction().Rollback();
        Assert.Equal(0, raised);
        owned.BeginTransaction().Commit();
        Assert.Equal(1, raised);
      }
    }
  }
}
