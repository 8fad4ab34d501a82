/*
 * Uses MEF to gather every exported IDiagnosableFactory from a container and registers them with a
 * Diagnoser, the shared default one when none is given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace RentaRel.Framework.Environment.Diagnostics
{
  public class MefDiagnosableFactoryComposer
  {
    [ImportMany(typeof(IDiagnosableFactory))]
    private List<IDiagnosableFactory> m_mefFactories = new List<IDiagnosableFactory>();

    public void Compose(CompositionContainer a_container)
    {
      if (a_container == null)
      {
        throw new ArgumentNullException("a_container");
      }
      Compose(a_container, Diagnoser.Default);
    }

    public void Compose(CompositionContainer a_container, Diagnoser a_diagnoser)
    {
      if (a_container == null)
      {
        throw new ArgumentNullException("a_container");
      }
      if (a_diagnoser == null)
      {
        throw new ArgumentNullException("a_diagnoser");
      }

      // ComposeParts fills the ImportMany list from the container's exports, and only after that
      // are the factories copied into the diagnoser.
      AttributedModelServices.ComposeParts(a_container, this);
      a_diagnoser.AddFactories(m_mefFactories);
    }
  }
}
