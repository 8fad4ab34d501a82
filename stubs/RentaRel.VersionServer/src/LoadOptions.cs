// Stands in for RentaRel.VersionServer.LoadOptions, what a query loads with each version. The stand-in keeps
// every version whole in memory, so each option gives the same full description.
using System;

namespace RentaRel.VersionServer {
  [Flags]
  public enum LoadOptions {
    Basics = 0,
    ExtendedBasics = 1,
    WithContent = 2
  }
}
