/*
 * Turns user C# source into aggregate descriptions along with compiled assembly and PDB streams.
 * Load first parses the source and finds the entry class by name, namespace and modifiers;
 * structural errors end the run there. Otherwise it validates each public property, compiles the
 * user tree together with generated code, and reads aggregates from the emitted IL when
 * compilation succeeds or from the semantic model when it fails. Compile, property, aggregate and
 * constructor errors are then gathered into one list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Analysis;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode;

internal static class UserCodeLoader
{
    public static UserCodeLoadResult Load(UserCodeInput input)
    {
        // parse class and pull out all public properties
        var (candidates, tree, hasCtor) = ParseUserCode(input, out var structuralErrors);
        // When no class fits, ParseUserCode returns a default tuple, so candidates and tree are
        // null; this check must come before either one is used.
        if (structuralErrors.Count > 0)
            return Error(structuralErrors);

        // validate properties and discover semantic errors
        var validated = candidates.Select(i => (Error: ValidateProperty(i), Property: i)).ToList();
        // Generated source strings are parsed under the name "generated" and added next to
        // ready-made syntax trees; EmitSource selects Debug optimization, and any other option
        // selects Release.
        var compilation = Roslyn.CreateCompilation(
            [tree, ..input.GeneratedCode.Select(i => CSharp.Parse(i, input.CSharpOptions, "generated")), ..input.GeneratedSyntax],
            input.CSharpOptions == CSharpOptions.EmitSource ? OptimizationLevel.Debug : OptimizationLevel.Release);
        var compile = Compile(compilation);
        var model = compilation.GetSemanticModel(tree);

        // SummaryLoader searches all validated properties, including ones that failed validation,
        // and First throws when no property has the requested name.
        var analysis = new CSharpAnalysisInput
        {
            ClassName = input.ClassName,
            Namespace = input.Namespace,
            Candidates = validated.Where(i => i.Error == null).Select(i => i.Property).ToList(),
            Model = model,
            SummaryLoader = i => model
                .GetDeclaredSymbol(validated.First(j => j.Property.Name == i).Property.Syntax)?
                .ReadDocumentationSummaryOrNull()
        };
        // parse the final aggregates from the IL
        var aggregates = compile.Success ? CecilAggregateAnalyzer.AnalyzeAssembly(compile.Assembly, analysis).ToList() :
                // discover semantic errors which can not be detected from the IL
                SemanticAggregateAnalyzer.AnalyzeSyntax(analysis).ToList();
        // group errors together
        var errors = compile.CompilationErrors.Concat(validated.Where(i => i.Error != null).Select(i => i.Error))
            .Concat(aggregates.SelectMany(i => i.Errors)).MarkNotNull().ToList();
        // hasCtor reflects every class in the file, not only the entry class.
        if (hasCtor)
            errors.Add(Lang.CSharpAnalysisConstructorForbidden);

        return new UserCodeLoadResult
        {
            Aggregates = aggregates,
            Assembly = compile.Assembly,
            Pdb = compile.Pdb,
            Errors = errors
        };
    }

    /// <summary>
    /// Returns the summary on one line, or null when there is no doc comment, the XML fails to load
    /// or there is no summary element; with no XmlResolver set, external references are not
    /// resolved.
    /// </summary>
    private static string ReadDocumentationSummaryOrNull(this ISymbol symbol)
    {
        var xml = symbol.GetDocumentationCommentXml();
        if (string.IsNullOrEmpty(xml))
            return null;

        var xmlDoc = new XmlDocument { XmlResolver = null };
        try { xmlDoc.LoadXml(xml); }
        catch { return null;  }
        var summary = xmlDoc.SelectSingleNode("//summary")?.InnerText;

        if (summary == null)
            return null;
        // For example, "\n  Total amount\n  in EUR\n" becomes "Total amount in EUR".
        var lines = summary.Trim().Split('\n').Select(i => i.Trim());
        // Stitch lines together with spaces, not newlines
        return string.Join(" ", lines);
    }

    /// <summary>
    /// On failure only error-severity diagnostics are kept, each prefixed with its zero-based start
    /// line and character, and Assembly and Pdb stay null.
    /// </summary>
    private static CompilationResult Compile(Compilation compilation)
    {
        var dllStream = new MemoryStream();
        var pdbStream = new MemoryStream();
        var emit = compilation.Emit(dllStream, pdbStream);
        
        if (!emit.Success)
        {
            return new CompilationResult
            {
                CompilationErrors = emit.Diagnostics.Where(i => i.Severity == DiagnosticSeverity.Error).Select(i =>
                    $"({i.Location.GetLineSpan().StartLinePosition}) {i.GetMessage()}").ToList()
            };
        }

        // Both streams are rewound so that readers start at the beginning.
        dllStream.Position = 0;
        pdbStream.Position = 0;

        return new CompilationResult
        {
            Assembly = dllStream,
            Pdb = pdbStream,
            CompilationErrors = Array.Empty<string>()
        };
    }

    private class CompilationResult
    {
        /// <summary>
        /// Success depends only on an empty error list, so a successful emit must set
        /// CompilationErrors to an empty collection, not null.
        /// </summary>
        public bool Success => CompilationErrors.Count == 0;
        public IReadOnlyCollection<string> CompilationErrors { get; set; }
        public MemoryStream Assembly { get; set; }
        public MemoryStream Pdb { get; set; }
    }

    private static (IEnumerable<CSharpPropertyInfo>, SyntaxTree, bool) ParseUserCode(UserCodeInput input,
        out IReadOnlyCollection<string> errors)
    {
        errors = Array.Empty<string>();

        var tree = CSharp.Parse(input.UserCode, input.CSharpOptions, input.ClassName);
        var classesInFile = tree.GetRoot()
            .DescendantNodes()
            .OfType<ClassDeclarationSyntax>()
            .Select(i => i.ToInfo()).ToList();
        // Several partial declarations can match, and their public properties are merged into one
        // candidate list.
        var classesInFileMatched = classesInFile.Where(i =>
                i.IsPartial &&
                !i.IsAbstract &&
                !i.IsSealed &&
                !i.IsStatic &&
                i.IsPublic &&
                i.Name == input.ClassName &&
                i.Namespace == input.Namespace)
            .ToList();

        // any partial class matches in source code analysis
        if (classesInFileMatched.Count > 0)
        {
            return (
                classesInFileMatched
                    .SelectMany(i => i.Properties)
                    .Where(a => a.IsPublic),
                tree,
                classesInFile.Any(i => i.HasCtor));
        }

        // This fallback match is used only to explain why no class qualified.
        var nameMatch = classesInFile.FirstOrDefault(i => i.Name == input.ClassName);
        // no class matching the provider name exists
        if (nameMatch == null)
        {
            errors = new[] { Lang.CSharpAnalysisClassMissing.Replace("%name%", input.ClassName) };
            return default;
        }

        // InspectError repeats every match condition except the name, so a class found by name
        // must fail at least one of them; an empty result means the two checks disagree. For
        // example, a class that is correct apart from its namespace yields only the namespace
        // message.
        errors = InspectError().ToList();
        if (errors.Count == 0)
        {
            throw new InvalidOperationException(
                "Validation yielded no errors. There is a mismatch between candiate selection and error producing code.");
        }

        // class found but some problems prevent it from being used as an entry point
        return default;

        IEnumerable<string> InspectError()
        {
            if (!nameMatch.IsPartial)
                yield return Lang.CSharpAnalysisPartialClass;
            if (nameMatch.IsAbstract)
                yield return Lang.CSharpAnalysisNonAbstract;
            if (nameMatch.IsSealed)
                yield return Lang.CSharpAnalysisNonSealed;
            if (!nameMatch.IsPublic)
                yield return Lang.CSharpAnalysisPublicClass;
            if (nameMatch.IsStatic)
                yield return Lang.CSharpAnalysisNonStatic;
            if (nameMatch.Namespace != input.Namespace)
                yield return Lang.CSharpAnalysisInvalidNamespace.Replace("%namespace%", input.Namespace);
        }
    }

    /// <summary>
    /// Only the first failing rule is reported, checked in this order: virtual, no setter, getter
    /// present, public.
    /// </summary>
    private static string ValidateProperty(CSharpPropertyInfo property)
    {
        if (!property.IsVirtual)
            return Lang.CSharpAnalysisVirtualRequired.Replace("%name%", property.Name);
        if (property.HasSetter)
            return Lang.CSharpAnalysisNoSetters.Replace("%name%", property.Name);
        if (!property.HasGetter)
            return Lang.CSharpAnalysisGetterRequired.Replace("%name%", property.Name);
        if (!property.IsPublic)
            return Lang.CSharpAnalysisMustBePublic.Replace("%name%", property.Name);
        return null;
    }

    private static UserCodeLoadResult Error(IReadOnlyCollection<string> errors)
    {
        // The error result has empty aggregates and no assembly or PDB.
        return new UserCodeLoadResult { Aggregates = Array.Empty<CSharpAggregateInfo>(), Errors = errors };
    }
}
