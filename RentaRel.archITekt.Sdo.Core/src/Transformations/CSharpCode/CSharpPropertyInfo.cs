/*
 * Wraps one property declaration and answers modifier and accessor questions from its syntax,
 * without a semantic model.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
  class CSharpPropertyInfo
  {
    public CSharpPropertyInfo(PropertyDeclarationSyntax syntax)
    {
      Syntax = syntax;
    }

    public string Name => Syntax.Identifier.ToString();
    public bool IsPublic => Syntax.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.PublicKeyword);
    public bool IsVirtual => Syntax.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.VirtualKeyword);

    /// <summary>
    /// False for expression-bodied properties and for any property without an accessor list. An
    /// init accessor is a different syntax kind and does not count as a setter.
    /// </summary>
    public bool HasSetter =>
      Syntax.AccessorList?.Accessors.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.SetAccessorDeclaration) == true;

    /// <summary>
    /// An expression-bodied property such as 'int X =&gt; 1;' has no accessor list but still counts
    /// as having a getter.
    /// </summary>
    public bool HasGetter =>
      Syntax.AccessorList?.Accessors.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.GetAccessorDeclaration) == true ||
      Syntax.ExpressionBody != null;

    public PropertyDeclarationSyntax Syntax { get; }
  }
}
