/*
 * Maps validator names to single IValidator instances created once in the static initializer.
 * Every caller asking for the same name gets the same shared object, so any state a validator
 * keeps is shared too, such as BooleanValidator's ErrorMessage.
 */
using System.Collections.Generic;
using RentaRel.Framework.AuthorizationProviders.VIPMembershipProvider.Validation.Impl;

namespace RentaRel.Framework.AuthorizationProviders.VIPMembershipProvider.Validation
{
  /// <summary>
  /// Provides <see cref="IValidator"/> implementations, for example, for validation string value for <see cref="MembershipProvider"/> configuration.
  /// </summary>
  public static class ValidatorFactory
  {
    #region Constants / Static Fields

    private static IDictionary<string, IValidator> _map = new Dictionary<string, IValidator>()
    {
      { "NoValidator", new NoValidator() },
      { "BooleanValidator", new BooleanValidator() }
    };

    #endregion


    #region Public Methods

    /// <summary>
    /// Returns <see cref="IValidator"/> implementation for specified <paramref name="name"/>
    /// </summary>
    /// <param name="name">Name of validator to retrieve</param>
    /// <returns>Valid <see cref="IValidator"/> implementation or <see cref="NoValidator"/> if specified name is not recognized.</returns>
    public static IValidator GetValidator(string name)
    {
      // Lookup is case-sensitive, and unknown names fall back to the pass-through entry, so
      // "booleanValidator" yields NoValidator and accepts anything. A null name makes ContainsKey
      // throw ArgumentNullException.
      if (!_map.ContainsKey(name))
        return _map["NoValidator"];

      return _map[name];
    }

    #endregion
  }
}
