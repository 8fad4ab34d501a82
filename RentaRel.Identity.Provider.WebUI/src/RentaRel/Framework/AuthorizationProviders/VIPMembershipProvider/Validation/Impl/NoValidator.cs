/*
 * Pass-through validator: Validate accepts every value and ErrorMessage stays null, so a reader
 * using it never throws a validation error, whatever type or content the value has.
 */
using System;

namespace RentaRel.Framework.AuthorizationProviders.VIPMembershipProvider.Validation.Impl
{
  /// <summary>
  /// Implementation of <see cref="IValidator"/> which validates all checked values.
  /// </summary>
  internal class NoValidator : IValidator
  {
    #region IValidator Members

    /// <summary>
    /// Returns <see langword="null"/>
    /// </summary>
    public string ErrorMessage
    {
      get { return null; }
    }

    /// <summary>
    /// Always returns <see langword="true"/> (specified <paramref name="value"/> is always valid) regardless what type it actually is.
    /// </summary>
    /// <param name="value">Value which is checked. Check depends on implementation.</param>
    /// <returns><see langword="true"/>, alwasys.</returns>
    public bool Validate(Object value)
    {
      return true;
    }

    #endregion
  }
}
