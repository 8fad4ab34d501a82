/*
 * Merges several ASP.NET membership providers into one by asking them in turn, and treats any
 * provider that throws as having no answer. The list comes from the optional "order" setting read
 * in Initialize. Without that setting it holds every provider in Membership.Providers except this
 * one. The list is built once, on first use, under a reader-writer lock. Single-user lookups take
 * the first provider that finds the user, while GetAllUsers merges all users and drops duplicate
 * names.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Web.Security;
using RentaRel.Framework.Log;

namespace RentaRel.Framework.AuthorizationProviders.Composite
{
  public abstract class CompositeMembershipProvider : MembershipProvider
  {
    private readonly ReaderWriterLockSlim m_Lock = new ReaderWriterLockSlim();
    /// <summary>
    /// Null until Providers first builds it; once set it is never replaced, so later changes to
    /// m_Order have no effect.
    /// </summary>
    private List<MembershipProvider> m_Providers;
    /// <summary>
    /// Provider names parsed from the "order" setting; null means use every registered membership
    /// provider.
    /// </summary>
    private StringCollection m_Order;

    protected virtual IEnumerable<MembershipProvider> Providers
    {
      get
      {
        // Once the list exists, callers only share a read lock. That lock is released before the
        // write lock is taken, because ReaderWriterLockSlim with its default policy throws when a
        // thread holding a read lock asks for the write lock.
        m_Lock.EnterReadLock();
        try
        {
          if(m_Providers != null)
          {
            return m_Providers;
          }
        }
        finally
        {
          m_Lock.ExitReadLock();
        }
        m_Lock.EnterWriteLock();
        try
        {
          // Checked again because another thread may have built the list between releasing the
          // read lock and taking the write lock.
          if(m_Providers == null)
          {
            m_Providers = new List<MembershipProvider>();
            if(m_Order != null)
            {
              foreach(string providerName in m_Order)
              {
                // Names that match no registered provider are skipped, and a provider named twice
                // is kept once.
                MembershipProvider provider = Membership.Providers[providerName];
                if(provider != null && !m_Providers.Contains(provider))
                {
                  m_Providers.Add(provider);
                }
              }
            }
            else
            {
              foreach(MembershipProvider provider in Membership.Providers)
              {
                m_Providers.Add(provider);
              }
            }
            // Drops this composite from its own list, so no call is ever passed back to itself and
            // recurses.
            m_Providers.Remove(this);
          }
          return m_Providers;
        }
        finally
        {
          m_Lock.ExitWriteLock();
        }
      }
    }

    #region Overrides of MembershipProvider

    /// <summary>
    /// Must run before Providers is first read, because the list is cached on first access. For
    /// example, "A, B;C" yields A, B and C, and segments that are empty before trimming are
    /// dropped.
    /// </summary>
    public override void Initialize(string a_name, NameValueCollection a_config)
    {
      base.Initialize(a_name, a_config);
      string order = a_config["order"];
      if(string.IsNullOrEmpty(order))
      {
        return;
      }
      m_Order = new StringCollection();
      m_Order.AddRange(order.Split(new[]
      {
        ',',
        ';'
      }).Where(providerName => !string.IsNullOrEmpty(providerName)).Select(providerName => providerName.Trim()).ToArray());
    }

    /// <summary>
    /// Only the first provider that knows the user checks the password, so a wrong password there
    /// returns false without trying later providers. Exceptions from that ValidateUser call are not
    /// caught here.
    /// </summary>
    public override bool ValidateUser(string a_username, string a_password)
    {
      MembershipProvider provider = GetFirstProviderContainingUsername(a_username);
      return provider != null && provider.ValidateUser(a_username, a_password);
    }

    /// <summary>
    /// Routed like ValidateUser: only the first provider holding the user name is asked, and the
    /// result is false when none holds it.
    /// </summary>
    public override bool ChangePassword(string a_username, string a_oldPassword, string a_newPassword)
    {
      MembershipProvider provider = GetFirstProviderContainingUsername(a_username);
      return provider != null && provider.ChangePassword(a_username, a_oldPassword, a_newPassword);
    }

    /// <summary>
    /// Returns the first non-null user in list order. A provider that throws is logged at debug
    /// level and skipped, and null means no provider matched.
    /// </summary>
    public override MembershipUser GetUser(object a_providerUserKey, bool a_userIsOnline)
    {
      foreach(MembershipProvider provider in Providers)
      {
        try
        {
          MembershipUser user = provider.GetUser(a_providerUserKey, a_userIsOnline);
          if(user != null)
          {
            return user;
          }
        }
        catch(Exception exc)
        {
          Logger.LogDebug(Name,
                          "GetUser: problem podczas wywołania {0}.GetUser({1}, {2}).",
                          exc,
                          provider.Name,
                          a_providerUserKey,
                          a_userIsOnline);
        }
      }
      return null;
    }

    public override MembershipUser GetUser(string a_username, bool a_userIsOnline)
    {
      foreach(MembershipProvider provider in Providers)
      {
        try
        {
          MembershipUser user = provider.GetUser(a_username, a_userIsOnline);
          if(user != null)
          {
            return user;
          }
        }
        catch(Exception exc)
        {
          Logger.LogDebug(Name,
                          "GetUser: problem podczas wywołania {0}.GetUser(\"{1}\", {2}).",
                          exc,
                          provider.Name,
                          a_username,
                          a_userIsOnline);
        }
      }
      return null;
    }

    public override MembershipUserCollection GetAllUsers(int a_pageIndex, int a_pageSize, out int a_totalRecords)
    {
      MembershipUserCollection allUsers = new MembershipUserCollection();
      StringCollection allUsernames = new StringCollection();
      // Position of the first distinct name on the requested page; for example, page 2 of size 10
      // starts at position 20.
      int minRowIndex = a_pageIndex * a_pageSize;
      int maxRowIndex = 0;
      foreach(MembershipProvider provider in Providers)
      {
        ICustomUsername customProvider = provider as ICustomUsername;
        // Providers implementing ICustomUsername choose the name used for de-duplication; all
        // others use UserName unchanged.
        Func<MembershipUser, string> getCustomUsername = customProvider == null ? (Func<MembershipUser, string>)
          (a_user => a_user.UserName) : customProvider.GetCustomUsername;
        MembershipUserCollection users;
        try
        {
          int total;
          // Each provider returns its whole list in one call, so paging is applied here over the
          // merged, de-duplicated names.
          users = provider.GetAllUsers(0, int.MaxValue, out total);
        }
        catch(Exception exc)
        {
          Logger.LogDebug(Name,
                          "GetAllUsers: problem podczas wywołania {0}.GetAllUsers(0, int.MaxValue, out int).",
                          exc,
                          provider.Name);
          continue;
        }
        foreach(MembershipUser user in users)
        {
          string username;
          try
          {
            username = getCustomUsername(user);
          }
          catch(Exception exc)
          {
            Logger.LogDebug(Name,
                            "GetAllUsers: problem podczas wywołania " +
                            "{0}.GetCustomUsername(MembershipUser: ID={1}, username=\"{2}\").",
                            exc,
                            provider.Name,
                            user.ProviderUserKey,
                            user.UserName);
            continue;
          }
          // Add runs only for a new non-empty name and returns that name's zero-based position.
          // The user is kept when that position is on the requested page and the page is not yet
          // full. For page 1 of size 10, positions 10 to 19 are returned, and later names are only
          // counted.
          if(!string.IsNullOrEmpty(username) && !allUsernames.Contains(username) && allUsernames.Add(username) >= minRowIndex &&
             maxRowIndex < a_pageSize)
          {
            allUsers.Add(user);
            ++maxRowIndex;
          }
        }
      }
      // Counts the distinct non-empty names from all providers, not just the returned page.
      a_totalRecords = allUsernames.Count;
      return allUsers;
    }
    #endregion
    #region Protected methods

    /// <summary>
    /// Returns null when no provider has the name. A provider whose GetUser throws is logged and
    /// treated as not having the user.
    /// </summary>
    protected MembershipProvider GetFirstProviderContainingUsername(string a_username)
    {
      return Providers
        .FirstOrDefault(a_provider =>
        {
          try
          {
            return a_provider.GetUser(a_username, false) != null;
          }
          catch(Exception exc)
          {
            Logger.LogDebug(Name, "GetFirstProviderContainingUsername: problem podczas wywołania {1}.GetUser(\"{0}\").", exc,
                            a_username, a_provider.Name);
            return false;
          }
        });
    }

    protected MembershipProvider GetFirstProviderContainingUserId(object a_userId)
    {
      return Providers
        .FirstOrDefault(a_provider =>
        {
          try
          {
            return a_provider.GetUser(a_userId, false) != null;
          }
          catch(Exception exc)
          {
            Logger.LogDebug(Name, "GetFirstProviderContainingUserId: problem podczas wywołania {1}.GetUser({0}).", exc, a_userId,
                            a_provider.Name);
            return false;
          }
        });
    }
    #endregion
  }
}
