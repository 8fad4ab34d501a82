// Stand-in for Owin's IAppBuilder (package Owin, not served): the contract through which a site's
// OWIN start-up class adds middleware to the request pipeline.
using System;
using System.Collections.Generic;

namespace Owin {
  /// <summary>
  /// Builds an OWIN request pipeline out of middleware.
  /// </summary>
  public interface IAppBuilder {
    /// <summary>
    /// Gets the properties shared by the start-up code and the host (server name, default sign-in type…).
    /// </summary>
    IDictionary<string, object> Properties { get; }

    /// <summary>
    /// Adds a middleware to the pipeline.
    /// </summary>
    /// <param name="a_middleware">A middleware type or a delegate taking the next step.</param>
    /// <param name="a_args">Further constructor arguments of a middleware type.</param>
    /// <returns>This builder.</returns>
    IAppBuilder Use(object a_middleware, params object[] a_args);

    /// <summary>
    /// Builds the pipeline into a delegate of the given type.
    /// </summary>
    object Build(Type a_returnType);

    /// <summary>
    /// Creates a builder for a branch that shares the properties of this one.
    /// </summary>
    IAppBuilder New();
  }
}
