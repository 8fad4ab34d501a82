/*
 * Merges several ASP.NET role providers into one. The providers come from the optional "order"
 * setting or, without it, from Roles.Providers minus this instance. The list is built lazily and
 * cached under a reader-writer lock, using the same double check as the composite membership
 * provider. Yes/no checks succeed when any provider says yes, and list queries return the distinct
 * union of all providers' results. A provider that throws is logged at debug level and counts as
 * false or empty.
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
  public abstract class CompositeRoleProvider : RoleProvider
  {
    /// <summary>
    /// Guards the one-time build of m_Providers.
    /// </summary>
    private readonly ReaderWriterLockSlim m_Lock = new ReaderWriterLockSlim();
    private List<RoleProvider> m_Providers;
    /// <summary>
    /// Names from the "order" setting, or null to use every provider in Roles.Providers.
    /// </summary>
    private StringCollection m_Order;

    protected virtual IEnumerable<RoleProvider> Providers
    {
      get
      {
        // Fast path once the list exists. The read lock must be released before the write lock is
        // requested, and the null check is repeated inside it.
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
          if(m_Providers == null)
          {
            m_Providers = new List<RoleProvider>();
            if(m_Order != null)
            {
              foreach(string providerName in m_Order)
              {
                RoleProvider provider = Roles.Providers[providerName];
                if(provider != null && !m_Providers.Contains(provider))
                {
                  m_Providers.Add(provider);
                }
              }
            }
            else
            {
              foreach(RoleProvider provider in Roles.Providers)
              {
                m_Providers.Add(provider);
              }
            }
            // Excludes this composite so it never queries itself recursively.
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

    #region Overrides of RoleProvider

    /// <summary>
    /// Must run before Providers is first read, because the list is then cached; the "order" value
    /// is split on commas and semicolons and each name is trimmed.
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
    /// Any stops at the first provider returning true, so later providers are not called.
    /// </summary>
    public override bool IsUserInRole(string a_username, string a_roleName)
    {
      return Providers.Any(a_provider =>
      {
        try
        {
          return a_provider.IsUserInRole(a_username, a_roleName);
        }
        catch(Exception exc)
        {
          Logger.LogDebug(Name,
                          "IsUserInRole: problem podczas wywołania {0}.IsUserInRole(\"{1}\", \"{2}\").",
                          exc,
                          a_provider.Name,
                          a_username,
                          a_roleName);
          return false;
        }
      });
    }

    /// <summary>
    /// Concatenates the roles from every provider, then Distinct removes exact duplicates with
    /// case-sensitive comparison, so "Admin" and "admin" both remain.
    /// </summary>
    public override string[] GetRolesForUser(string a_username)
    {
      return Providers.SelectMany(a_provider =>
      {
        try
        {
          return a_provider.GetRolesForUser(a_username);
        }
        catch(Exception exc)
        {
          Logger.LogDebug(Name, "GetRolesForUser: problem podczas wywołania {0}.GetRolesForUser(\"{1}\").", exc,
                          a_provider.Name, a_username);
          return new string[0];
        }
      }).Distinct().ToArray();
    }

    /// <summary>
    /// True when any provider knows the role.
    /// </summary>
    public override bool RoleExists(string a_roleName)
    {
      return Providers.Any(a_provider =>
      {
        try
        {
          return a_provider.RoleExists(a_roleName);
        }
        catch(Exception exc)
        {
          Logger.LogDebug(Name, "RoleExists: problem podczas wywołania {0}.RoleExists(\"{1}\").", exc,
                          a_provider.Name, a_roleName);
          return false;
        }
      });
    }

    public override string[] GetUsersInRole(string a_roleName)
    {
      return Providers.SelectMany(a_provider =>
      {
        try
        {
          return a_provider.GetUsersInRole(a_roleName);
        }
        catch(Exception exc)
        {
          Logger.LogDebug(Name, "GetUsersInRole: problem podczas wywołania {0}.GetUsersInRole(\"{1}\").", exc,
                          a_provider.Name, a_roleName);
          return new string[0];
        }
      }).Distinct().ToArray();
    }

    public override string[] GetAllRoles()
    {
      return Providers.SelectMany(a_provider =>
      {
        try
        {
          return a_provider.GetAllRoles();
        }
        catch(Exception exc)
        {
          Logger.LogDebug(Name, "GetAllRoles: problem podczas wywołania {0}.GetAllRoles().", exc, a_provider.Name);
          return new string[0];
        }
      }).Distinct().ToArray();
    }

    /// <summary>
    /// Each provider applies its own matching, and the results are merged and de-duplicated like
    /// GetRolesForUser.
    /// </summary>
    public override string[] FindUsersInRole(string a_roleName, string a_usernameToMatch)
    {
      return Providers.SelectMany(a_provider =>
      {
        try
        {
          return a_provider.FindUsersInRole(a_roleName, a_usernameToMatch);
        }
        catch(Exception exc)
        {
          Logger.LogDebug(Name, "FindUsersInRole: problem podczas wywołania {0}.FindUsersInRole(\"{1}\", \"{2}\").", exc,
                          a_provider.Name, a_roleName, a_usernameToMatch);
          return new string[0];
        }
      }).Distinct().ToArray();
    }

    /// <summary>
    /// A plain stored value; it is not passed on to the inner providers.
    /// </summary>
    public override string ApplicationName { get; set; }
    #endregion
  }
}
