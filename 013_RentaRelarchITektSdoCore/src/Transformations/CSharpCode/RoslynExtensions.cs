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
    /// Walks Parent links up to the root of the tree; a node with no parent returns itself.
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
