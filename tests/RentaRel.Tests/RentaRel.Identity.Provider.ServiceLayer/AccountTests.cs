/*
 * Drives user and system accounts through service-layer interfaces resolved from ObjectBuilder
 * inside data-context scopes, then checks the stored rows, the history items and the feed entries
 * the changes leave, and also feeds a syndicated account back in to import it. Every account a
 * test makes is named from m_name, and Dispose removes history items, versions and accounts by
 * that prefix after each test. Writes run in one scope and checks in a later one.
 */
using System;
using System.Linq;
using System.ServiceModel.Syndication;
using Account.ServiceLayer;
using Account.ServiceLayer.Interfaces;
using History.ServiceLayer.Interface;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using Xunit;

namespace RentaRel.Tests.Account
{
  /// <summary>
  /// User and system accounts through the service layer on PostgreSQL, with the change history and the
  /// replication feed their changes leave.
  /// </summary>
  public class AccountTests : IDisposable
  {
    /// <summary>
    /// Ten hex characters of a fresh GUID keep one test's rows apart from other tests and earlier
    /// runs.
    /// </summary>
    private readonly string m_name = "acc-" + Guid.NewGuid().ToString("N").Substring(0, 10);

    public AccountTests()
    {
      VipBackEnd.EnsureReady();
    }

    public void Dispose()
    {
      var ids = "(SELECT ACC_ID FROM Account WHERE ACC_NAME LIKE @p0)";
      // History and version rows go first because the subquery finds their ids through the Account
      // rows; deleting the accounts first would leave these rows behind.
      VipBackEnd.Execute("DELETE FROM HistoryItem WHERE HI_OBJECT_ID IN " + ids, m_name + "%");
      VipBackEnd.Execute("DELETE FROM AccountVersion WHERE VER_PARENT_ID IN " + ids, m_name + "%");
      // The trailing % catches both the user account named m_name and the system account named
      // m_name-sys.
      VipBackEnd.Execute("DELETE FROM Account WHERE ACC_NAME LIKE @p0", m_name + "%");
    }

    [Fact]
    public void UserAndSystemAccountAreCreatedChangedDeactivatedWithHistoryAndFeed()
    {
      // Lower bound for the feed read at the end, set before any of this test's changes.
      var start = DateTime.UtcNow.AddMinutes(-1);
      int userId, systemId;
      using (SimpleDataContextManager.CreateScoped())
      {
        var users = ObjectBuilder.GetInstance<IUserAccountServiceLayer>();
        // The new account's Id is kept for the read-back; it is then activated, updated and
        // deactivated, so the stored state should show the updated names and IsActive false.
        userId = users.CreateNewAccount(m_name, "Nowak", "Jan", "P" + m_name, "S" + m_name, "Kraków", "30-001", "Długa", "1", "123", "jan@example.com").Id;
        users.ActivateAccount(userId);
        users.UpdateAccount(userId, m_name, "Kowalska", "Anna", "P" + m_name, "S" + m_name, "Gdańsk", "80-001", "Krótka", "2", "456", "anna@example.com");
        users.DeactivateAccount(userId);

        var systems = ObjectBuilder.GetInstance<ISystemAccountServiceLayer>();
        systemId = systems.CreateNewAccount(m_name + "-sys", "Kadry", "Ewa", "Zięba", "ewa@example.com", "789").Id;
        systems.UpdateAccount(systemId, m_name + "-sys", "Płace", "Ewa", "Zięba", "ewa@example.com", "789");
        systems.DeactivateAccount(systemId);
      }

      // A fresh scope, so the values checked are those the first scope left stored.
      using (SimpleDataContextManager.CreateScoped())
      {
        var user = ObjectBuilder.GetInstance<IUserAccountServiceLayer>().GetAccountById(userId);
        Assert.Equal(new object[] { "Kowalska", "Anna", "Gdańsk", false }, new object[] { user.Surname, user.FirstName, user.City, user.IsActive });
        var system = ObjectBuilder.GetInstance<ISystemAccountServiceLayer>().GetAccountById(systemId);
        Assert.Equal(new object[] { "Płace", false }, new object[] { system.SystemName, system.IsActive });

        // The audit listener stamps creation and change (-1: no signed-in account behind the thread's principal).
        Assert.Equal(-1, VipBackEnd.Scalar("SELECT ACC_CREATOR FROM Account WHERE ACC_ID = @p0", userId));
        // The update and deactivation ran after creation, so the modification stamp must be later
        // than the creation stamp.
        Assert.Equal(true, VipBackEnd.Scalar("SELECT ACC_MODIFIED > ACC_CREATED FROM Account WHERE ACC_ID = @p0", userId));

        // The account listener writes what changed; the version listener what the feed publishes.
        var history = ObjectBuilder.GetInstance<IHistoryService>().GetHistoryItemsByParameters(userId, typeof(Vip.DomainModel.Account.UserAccount).ToString()).ToList();
        Assert.Contains(history, a_item => a_item.Changes.Contains("Kowalska"));

        // Feed items carry the domain type's full name as their title and the account as XML
        // content; the user item is picked by that title and its deserialized Id, and it must hold
        // the updated surname.
        var feed = new global::Account.ServiceLayer.Versions.FeedProvider().GetItems(start).ToList();
        var userItem = feed.Single(a_item => a_item.Title.Text == typeof(Vip.DomainModel.Account.UserAccount).FullName
          && ((XmlSyndicationContent)a_item.Content).ReadContent<UserAccountDT>().Id == userId);
        Assert.Equal("Kowalska", ((XmlSyndicationContent)userItem.Content).ReadContent<UserAccountDT>().Surname);
        // The system account's changes reach the feed too, under its own type name.
        Assert.Contains(feed, a_item => a_item.Title.Text == typeof(Vip.DomainModel.Account.SystemAccount).FullName);
      }
    }

    [Fact]
    public void AccountUnknownHereIsImportedFromTheFeedWithItsAddress()
    {
      UserAccountDT account;
      using (SimpleDataContextManager.CreateScoped())
      {
        var users = ObjectBuilder.GetInstance<IUserAccountServiceLayer>();
        // The account is read back as a transfer object so its data outlives the rows deleted
        // below.
        account = users.GetAccountById(users.CreateNewAccount(m_name, "Nowak", "Jan", "P" + m_name, "S" + m_name, "Kraków", "30-001", "Długa", "1", "123", "jan@example.com").Id);
      }
      // Deletes every row of the new account directly, history and versions before the account, so
      // the database no longer knows it while the test still holds its data.
      VipBackEnd.Execute("DELETE FROM HistoryItem WHERE HI_OBJECT_ID = @p0; DELETE FROM AccountVersion WHERE VER_PARENT_ID = @p0; DELETE FROM Account WHERE ACC_ID = @p0", account.Id);

      // Replays the held account as a Created version; the join below then finds it by name
      // together with its address city, which shows the import rebuilt the address as well.
      using (SimpleDataContextManager.CreateScoped())
        ObjectBuilder.GetInstance<IUserAccountServiceLayer>().ProcessVersion(SyndicationContent.CreateXmlContent(account), History.DomainModel.Operation.Created);
      Assert.Equal("Kraków", VipBackEnd.Scalar("SELECT ADR_CITY FROM Account JOIN AccountUser ON ACCUSR_ID = ACC_ID JOIN AccountAddress ON ADR_ID = ACCUSR_ADDRESS_ID WHERE ACC_NAME = @p0", m_name));
    }
  }
}
