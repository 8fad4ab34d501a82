/*
 * Two levels of aggregate similarity, each with a localized description key from Lang.
 */
using RentaRel.Framework.ComponentModel.LocalizedAttributes;

namespace RentaRel.archITekt.Sdo.Core;

public enum SimilarityLevel
{
  [LocalizedDescription("SimilarityLevelSimilar", typeof(Lang))]
  Similar,

  [LocalizedDescription("SimilarityLevelSame", typeof(Lang))]
  Same
}
