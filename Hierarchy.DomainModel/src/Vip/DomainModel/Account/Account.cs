/*
 * Account that tracks which applications it is active in and holds at most one authentication
 * provider per concrete type, plus activation, removal and audit fields. Applications and
 * providers live in private lists that callers see only through read-only wrappers, so every
 * change goes through the Activate/Deactivate and Add/Remove methods.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AuditListener;
using History;
using Vip.DomainModel.Role;

namespace Vip.DomainModel.Account
{
    using Application = Application.Application;

    public class Account : IHistoryEntity, IAuditEntity
    {
        readonly IList<Application> _applications = new List<Application>();
        readonly IList<IAuthenticationProvider> _authenticationProviders = new List<IAuthenticationProvider>();

        /// <summary>
        /// Wraps the live list instead of copying it, so a caller holding the wrapper sees later
        /// additions and removals.
        /// </summary>
        public virtual ReadOnlyCollection<Application> Applications { get { return new ReadOnlyCollection<Application>(_applications); } }
        public virtual ReadOnlyCollection<IAuthenticationProvider> AuthenticationProviders { get { return new ReadOnlyCollection<IAuthenticationProvider>(_authenticationProviders); } }

        public virtual bool IsActive { get; protected set; }
        public virtual int Id { get; protected set; }
        public virtual string Name { get; protected set; }
        public virtual bool IsRemoved { get; protected set; }
        public virtual string SynchronizationId { get; protected set; }
        
        public virtual int Creator { get; set; }
        public virtual System.DateTime? Created { get; set; }
        public virtual int Modifier { get; set; }
        public virtual System.DateTime? Modified { get; set; }

        public virtual IList<Profile> Profiles { get; protected set; }

        public virtual void ActivateInApplication(Application a_app)
        {
            // Duplicates are detected by Id, so a different Application object with an Id already
            // present is ignored.
            if (_applications.Any(o => o.Id == a_app.Id) == false)
                _applications.Add(a_app);
        }

        public virtual void AddAuthenticationProvider(IAuthenticationProvider a_authenticationProvider)
        {
            // The back-reference is set before the replacement check, so the provider points to
            // this account whether it is new or replaces an existing one.
            a_authenticationProvider.Account = this;
            // Replacement matches the exact runtime type: adding a second PasswordAuthentication
            // drops the first, while an instance of a subclass would sit beside it.
            var oldAuthPasswordProvider=_authenticationProviders.Where(o => o.GetType() == a_authenticationProvider.GetType()).FirstOrDefault();
            if (oldAuthPasswordProvider != null)
                _authenticationProviders.Remove(oldAuthPasswordProvider);
            _authenticationProviders.Add(a_authenticationProvider);
        }

        public virtual void DeactivateInApplication(Application a_app)
        {
            // Removal relies on the element's equality, not on the Id match that
            // ActivateInApplication uses.
            _applications.Remove(a_app);
        }

        public virtual T GetAuthenticationProvider<T>() where T : class, IAuthenticationProvider
        {
            // Uses an is-check, so a provider whose type derives from T also matches; returns null
            // when none does.
            return _authenticationProviders.Select(o => o).Where(o => o is T).FirstOrDefault() as T;
        }

        public virtual void RemoveAuthenticationProvider<T>() where T : IAuthenticationProvider
        {
            // The query is lazy and re-runs on every Count() and foreach, so each pass sees the
            // already shrunk list; removing one item and then breaking avoids changing the list
            // while it is being enumerated. Only exact type matches are removed, unlike in
            // GetAuthenticationProvider.
            var toRemove = _authenticationProviders.Select(o => o).Where(o => o.GetType() == typeof(T));

            while (toRemove.Count() > 0)
            {
                foreach (var item in toRemove)
                {
                    _authenticationProviders.Remove(item);
                    break;
                }
            }
        }

        public virtual void Activate()
        {
            IsActive = true;
        }

        public virtual void Deactivate()
        {
            IsActive = false;
        }

        public virtual void SetRemoved()
        {
            IsRemoved = true;
        }

        public Account() { }
    }
}
