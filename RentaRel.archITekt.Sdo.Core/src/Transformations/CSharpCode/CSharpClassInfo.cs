/*
 * Wraps a Roslyn class declaration and reads its modifiers, name, namespace, instance constructors
 * and properties from the syntax alone, without a semantic model. Properties are wrapped as
 * CSharpPropertyInfo through ToInfo on first access and then cached. The namespace comes from an
 * enclosing block namespace, or else from a file-scoped namespace that appears before the class in
 * the same tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode
{
  class CSharpClassInfo
  {
    private readonly ClassDeclarationSyntax _syntax;
    private readonly Lazy<IReadOnlyCollection<CSharpPropertyInfo>> _properties;
    public CSharpClassInfo(ClassDeclarationSyntax syntax)
    {
      _syntax = syntax;
      // Lazy builds the property list once, on the first read of Properties, and every later read
      // returns that same list.
      _properties =
        new Lazy<IReadOnlyCollection<CSharpPropertyInfo>>(() => syntax.Members.OfType<PropertyDeclarationSyntax>().Select(i => i.ToInfo()).ToList());
    }

    public bool IsPartial => _syntax.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.PartialKeyword);
    public bool IsPublic => _syntax.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.PublicKeyword);
    public bool IsStatic => _syntax.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.StaticKeyword);
    public bool IsAbstract => _syntax.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.AbstractKeyword);
    public bool IsSealed => _syntax.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.SealedKeyword);

    public string Name => _syntax.Identifier.ToString();
    public string Namespace
    {
      get
      {
        // A file-scoped namespace is a different syntax type, so this finds only block-form
        // namespaces around the class.
        var nsFileScope = _syntax.NearestParentOrDefault<NamespaceDeclarationSyntax>()?.Name.ToString();
        if (nsFileScope != null) return nsFileScope;

        // has child file scoped ns?
        var nsChildFileScoped = _syntax.TopParentOrSelf()
          .DescendantNodesAndSelf()
          .TakeWhile(i => i != _syntax)
          .OfType<FileScopedNamespaceDeclarationSyntax>()
          .FirstOrDefault()
          ?.Name.ToString();
        // The pre-order walk stops at the class node, so only a file-scoped namespace declared
        // before it can match. The result is null when no namespace of either form is found.
        return nsChildFileScoped;
      }
    }

    /// <summary>
    /// Only instance constructors count, so a class with just a static constructor gives false.
    /// </summary>
    public bool HasCtor => _syntax.Members.OfType<ConstructorDeclarationSyntax>().Any(i => i.Modifiers.Any(Microsoft.CodeAnalysis.CSharp.SyntaxKind.StaticKeyword) == false);
    public IReadOnlyCollection<CSharpPropertyInfo> Properties => _properties.Value;
  }
}
