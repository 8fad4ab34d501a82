/*
 * Uses the Roslyn semantic model to describe each candidate property of a generated class: its
 * type, a nullability flag, its summary, and which data paths it depends on. AnalyzeSyntax
 * resolves each property symbol and hands it to FindReferences. That method walks the identifiers
 * in the getter and recurses into methods declared in the same syntax tree. It collects referenced
 * properties as schema paths, then merges paths declared through DependsOn attributes and passes
 * the set to RefsOptimizer. Invalid DependsOn values come back as error strings, not exceptions.
 */
using Microsoft.CodeAnalysis;
using VTS2.Base.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.CSharp;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Analysis;

static class SemanticAggregateAnalyzer
{
    public static IEnumerable<CSharpAggregateInfo> AnalyzeSyntax(CSharpAnalysisInput input)
    {
        // Names of all candidates; Local uses this to drop properties of the same type that are
        // not candidates themselves.
        var siblings = input.Candidates.Select(i => i.Name).ToHashSet();
        SchemaPath localPath = Naming.DataPathFromNamespace(input.Namespace);
        // The query is lazy, so a missing symbol throws only when the caller enumerates the
        // result.
        return from i in input.Candidates
               let property = input.Model.GetDeclaredSymbol(i.Syntax) ?? throw new InvalidOperationException("Unexpected analysis error. Property symbol declaration missing " + i.Name + ".")
               let dependsOnAndErrors = FindReferences(property, i.Syntax, input.Model, localPath, siblings)
               let dependsOn = dependsOnAndErrors.Item1
               let errors = dependsOnAndErrors.Item2
               select new CSharpAggregateInfo
               {
                   // The parsed CLR type may be null when the type text is not recognised; RawType
                   // keeps the original text either way.
                   AttemptedClrType = TypeParsing.FromStringOrNull(property.Type.ToString()),
                   RawType = property.Type.ToString() ,
                   CanBeNull = CanBeNull(property),
                   Dependencies = dependsOn.ToList(),
                   Summary = input.SummaryLoader.Invoke(property.Name),
                   Name = property.Name,
                   Errors = errors.ToList(),
               };
    }

    /// <summary>
    /// Lets SchemaPathOrNull match the schema-path attribute by assembly identity rather than by
    /// name alone.
    /// </summary>
    static readonly AssemblyIdentity ThisAssembly = AssemblyIdentity.FromAssemblyDefinition(typeof(SemanticAggregateAnalyzer).Assembly);

    private static (IEnumerable<string> dependsOn, IEnumerable<string> errors) FindReferences(IPropertySymbol symbol, PropertyDeclarationSyntax syntax, SemanticModel model, SchemaPath localPath, IReadOnlyCollection<string> siblings)
    {
        // Expression-bodied properties use the arrow body; otherwise the get accessor is taken,
        // and First throws if there is none.
        var body = (SyntaxNode)syntax.ExpressionBody ?? syntax.AccessorList.Accessors.First(i => i.IsKind(Microsoft.CodeAnalysis.CSharp.SyntaxKind.GetAccessorDeclaration));
        HashSet<string> directRefs = new();
        // Method symbols already walked, seeded with the property's own getter.
        HashSet<IMethodSymbol> visited = new(SymbolEqualityComparer.Default) { symbol.GetMethod };

        // Finds an explicit set of dependencies
        var (explicitRefs, invalidRefsErrors) = FindExplicitRefs(symbol);

        // The local function fills directRefs and visited, which it shares with this method.
        FindReferencesInsideExpression(body);

        // Errors come only from explicit attributes; discovered references never produce errors.
        return (RefsOptimizer.Optimize(directRefs.Concat(explicitRefs)), invalidRefsErrors);

        void FindReferencesInsideExpression(SyntaxNode body)
        {
            // Identifiers that resolve to no symbol are dropped.
            var symbols = body.DescendantNodes()
                              .OfType<IdentifierNameSyntax>()
                              .ToList()
                              .Select(i => model.GetSymbolInfo(i))
                              .Select(e => e.Symbol)
                              .Where(i => i is not null);

            // Only properties declared in source count. A schema-path attribute takes priority
            // over the local path, and null or empty results are skipped.
            foreach (var arg in symbols.ToList()
                                       .Distinct(SymbolEqualityComparer.Default)
                                       .OfType<IPropertySymbol>()
                                       .Where(i => i.DeclaringSyntaxReferences.Length > 0)
                                       .Select(i => SchemaPathOrNull(i) ?? Local(i))
                                       .Where(e => !string.IsNullOrEmpty(e)))
            {
                directRefs.Add(arg!);
            }

            // Only methods declared as MethodDeclarationSyntax in the same syntax tree are
            // followed. Because visited is updated before recursing, each method is walked at most
            // once, so mutually recursive methods still terminate.
            foreach (var callee in symbols.ToList()
                                          .Distinct(SymbolEqualityComparer.Default)
                                          .OfType<IMethodSymbol>()
                                          .Select(i => new { Symbol = i, SyntaxReference = i.DeclaringSyntaxReferences.FirstOrDefault() })
                                          .Where(i => i.SyntaxReference is not null && i.SyntaxReference.SyntaxTree == body.SyntaxTree)
                                          .Select(i => new { i.Symbol, Syntax = i.SyntaxReference!.GetSyntax() as MethodDeclarationSyntax })
                                          .Where(i => i.Syntax is not null && !visited.Contains(i.Symbol)))
            {
                var calleeSyntax = callee.Syntax!;
                //We need this for handling recursion
                visited.Add(callee.Symbol);

                // A block body is used when present, otherwise the expression body.
                FindReferencesInsideExpression(calleeSyntax.Body ?? (SyntaxNode) calleeSyntax.ExpressionBody!);
            }
        }

        string? Local(IPropertySymbol property)
        {
            // Properties of other types never become local references.
            if (!property.ContainingType.Equals(symbol.ContainingType, SymbolEqualityComparer.Default))
            {
                return null;
            }

            if (!siblings.Contains(property.Name))
            {
                // Not our Sdo class property,
                // Likely inherited from baseclass so we don't
                // Want to include it
                return null;
            }

            // The path is the namespace-derived path with the property name appended.
            return localPath.Combine(property.Name).ToString();
        }

    }

    static (IEnumerable<string> dependsOn, IEnumerable<string> errors) FindExplicitRefs(ISymbol symbol)
    {
        // Reads the first constructor argument of each DependsOn attribute; a non-string or empty
        // value is marked invalid but its raw value is kept for the error text.
        var dependsOn = (from i in symbol.GetAttributes()
                         where i.AttributeClass!.Name == AttributeNames.DependsOn
                         let path = i.ConstructorArguments.FirstOrDefault().Value
                         let pathOrNull = path as string
                         select (IsValid: pathOrNull is not null && !string.IsNullOrEmpty(pathOrNull), Path: path as string, Original: path))
                        .ToList();


        // Fills the message template's placeholders with the bad value, the attribute name and the
        // property name.
        var errors = from i in dependsOn
                     where i.IsValid is false
                     select Lang.CSharpAnalysisInvalidAttributeValue.Replace("%value%", i.Original?.ToString())
                                                                    .Replace("%dependsOn%", AttributeNames.DependsOn)
                                                                    .Replace("%property%", symbol.Name);
       
        return (
                from i in dependsOn
                where i.IsValid
                select i.Path!
                , errors);
    }

    /// <summary>
    /// Matches the attribute by class name only, from any assembly.
    /// </summary>
    private static bool CanBeNull(this ISymbol property) => property.GetAttributes().Any(i => i.AttributeClass!.Name == AttributeNames.CanBenNull);
   
    private static string? SchemaPathOrNull(ISymbol property)
    {
        // It's important to only sure identity (not just attribute name)
        // Since the same pragma might be presend in the schema-file itself.
        var attrs = property.GetAttributes()
                            .FirstOrDefault(i => i.AttributeClass!.ContainingAssembly.Identity == ThisAssembly &&
                                                 i.AttributeClass!.Name == AttributeNames.SchemaPathName &&
                                                 i.AttributeClass!.ContainingNamespace?.ToString() == AttributeNames.SchemaPathNamespace);
        if (attrs is null)
        {
            return null;
        }

        // Takes the attribute's first constructor argument as the path.
        return attrs.ConstructorArguments[0].Value!.ToString();
    }
}
