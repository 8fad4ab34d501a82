/*
 * Extension helpers over Roslyn syntax. ToInfo wraps class and property declarations in the info
 * types, and two helpers follow Parent links up the tree.
 */
using Microsoft.CodeAnalysis.CSharp.Syntax;
using RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
  static class RoslynExtensions
  {
    public static CSharpClassInfo ToInfo(this ClassDeclarationSyntax syntax)
    {
      return new CSharpClassInfo(syntax);
    }

    public static CSharpPropertyInfo ToInfo(this PropertyDeclarationSyntax syntax)
    {
      return new CSharpPropertyInfo(syntax);
    }

    /// <summary>
    /// The closest ancestor of type T, or null when there is none.
    /// </summary>
    public static T NearestParentOrDefault<T>(this Microsoft.CodeAnalysis.SyntaxNode syntax) where T : Microsoft.CodeAnalysis.SyntaxNode
    {
      // The walk starts at Parent, so the node itself never matches even when it is a T.
      for (var node = syntax.Parent; node != null; node = node.Parent)
      {
        if (node is T match) return match;
      }
      return null;
    }

    /// <summary>
    /// Returns the root of the node's tree, or the node itself when it has no parent.
    /// </summary>
    public static Microsoft.CodeAnalysis.SyntaxNode TopParentOrSelf(this Microsoft.CodeAnalysis.SyntaxNode syntax)
    {
      var node = syntax;

      while (true)
      {
        if (node.Parent == null) return node;
        node = node.Parent;
      }
    }
  }
}
