/*
 * Reads a compiled assembly with Mono.Cecil, finds one class by name and namespace, and describes
 * each of its properties whose name is among the input candidates: parsed type, nullability,
 * summary, dependencies and attribute errors. Dependencies come from a depth-first walk of each
 * getter's IL calls. Getters carrying a schema path attribute, and getters of other candidate
 * properties on the same class, yield paths. Other calls into methods resolvable within the
 * analyzed assembly are followed recursively. Paths from DependsOn attributes are merged in, and
 * RefsOptimizer then drops any path that is the parent of another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Analysis
{
    internal static class CecilAggregateAnalyzer
    {
        /// <summary>
        /// The class is located eagerly, and First throws if it is absent. The returned Select is
        /// deferred, so FindReferences and SummaryLoader run again on every enumeration.
        /// </summary>
        public static IEnumerable<CSharpAggregateInfo> AnalyzeAssembly(Stream assembly, CSharpAnalysisInput input)
        {
            // Load the sdo_class
            var sdoClass = AssemblyDefinition.ReadAssembly(assembly).MainModule.Types
                .First(i => i.Name == input.ClassName && i.Namespace == input.Namespace);

            // Candidate names with no matching property are silently dropped.
            var names = input.Candidates.Select(i => i.Name).ToHashSet();
            var candidates = sdoClass.Properties.Where(i => names.Contains(i.Name)).ToList();
            // siblings holds only the matched names and lets a getter call be recognised as a
            // reference to another candidate.
            var siblings = candidates.Select(i => i.Name).ToHashSet();
            var localPath = Naming.DataPathFromNamespace(input.Namespace);
            
            return candidates.Select(i =>
            {
                var (deps, errors) = FindReferences(i, localPath, siblings);
                var rawType = i.GetMethod.MethodReturnType.ReturnType.FullName;
                // When parsing fails, RawType falls back to Cecil's full type name.
                var parsed = TypeParsing.FromStringOrNull(rawType);

                return new CSharpAggregateInfo
                {
                    AttemptedClrType = parsed,
                    RawType = parsed != null ? parsed.ToCompilableString() : rawType,
                    CanBeNull = i.CanBeNull(),
                    Name = i.Name,
                    Summary = input.SummaryLoader(i.Name),
                    Dependencies = deps.ToList(),
                    Errors = errors.ToList()
                };
            });
        }

        private static (IEnumerable<string> dependencies, IEnumerable<string> errors) FindReferences(
            PropertyDefinition property, SchemaPath localPath, IReadOnlyCollection<string> siblings)
        {
            // Only the first constructor argument of each DependsOn attribute is read. A missing
            // argument, an empty string or a non-string value marks the entry invalid and later
            // produces an error message.
            var attributeValues = property.CustomAttributes
                .Where(i => i.AttributeType.Name == AttributeNames.DependsOn)
                .Select(i => i.ConstructorArguments.FirstOrDefault().Value)
                .Select(i => (valid: i is string s && !string.IsNullOrEmpty(s), value: i as string, raw: i)).ToList();

            // A getter without a body, such as an abstract one, yields no dependencies and also no
            // DependsOn values or errors.
            if (property.GetMethod.Body == null)
            {
                return (Enumerable.Empty<string>(), Enumerable.Empty<string>());
            }

            var dependencies = new List<string>();

            // The stack holds the full names of the methods on the current call chain and stops
            // recursion on cycles. A method reached through two different chains is walked twice.
            void Walk(MethodDefinition currentMethod, Stack<string> stack, ICollection<string> result)
            {
                if (currentMethod.Body == null) return;
                stack.Push(currentMethod.FullName);

                foreach (var instruction in currentMethod
                    .Body.Instructions.Where(i => i.IsInvokeInstruction()))
                {
                    if (!(instruction.Operand is MethodReference mr)) continue;
                    // Only methods from the analyzed assembly are followed. Calls into types from
                    // referenced assemblies are skipped.
                    if (mr.DeclaringType.Scope.MetadataScopeType == MetadataScopeType.AssemblyNameReference) continue;

                    var method = mr.Resolve();
                    if (method == null)
                    {
                        continue;
                    }

                    // The schema path attribute wins. Only when it is absent does a sibling getter
                    // give a path relative to the class's namespace path.
                    if (TryGetSchemaPath(method, out var rawPath) || TryGetLocalPath(method, out rawPath))
                    {
                        if (!string.IsNullOrEmpty(rawPath))
                        {
                            result.Add(rawPath);
                        }

                        // A sibling getter is not entered, since its own references belong to that
                        // sibling. Other schema-path getters are still walked.
                        if (GetSiblingPathIfApplicable(method) != null) continue;
                    }

                    if (!stack.Contains(method.FullName))
                    {
                        Walk(method, stack, result);
                    }
                }

                stack.Pop();
            }

            var stackArr = new Stack<string>();
            Walk(property.GetMethod, stackArr, dependencies);

            var optimized = RefsOptimizer.Optimize(dependencies.Concat(attributeValues.Where(i => i.valid).Select(i => i.value)));
            var invalidated = attributeValues.Where(i => !i.valid).Select(InvalidAttributeMessage);
            return (optimized, invalidated);

            string InvalidAttributeMessage((bool valid, string value, object raw) i)
                => Lang.CSharpAnalysisInvalidAttributeValue
                    .Replace("%value%", i.raw?.ToString())
                    .Replace("%dependsOn%", AttributeNames.DependsOn)
                    .Replace("%property%", property.Name);

            bool TryGetLocalPath(MethodDefinition method, out string path)
            {
                path = null;
                var siblingPath = GetSiblingPathIfApplicable(method);
                if (string.IsNullOrEmpty(siblingPath)) return false;
                path = localPath.Combine(siblingPath).ToString();
                return true;
            }

            string GetSiblingPathIfApplicable(MethodDefinition method)
            {
                // Only getters declared on the analyzed class count; for example get_Total gives
                // Total if Total is a candidate.
                if (!method.IsGetter || (method.DeclaringType != property.DeclaringType)) return null;
                var name = method.Name.Substring("get_".Length);
                return !siblings.Contains(name) ? null : name;
            }
        }

        private static bool CanBeNull(this ICustomAttributeProvider property)
        {
            // Matches by simple attribute name, so the attribute's namespace is ignored.
            return property.CustomAttributes.Any(i => i.AttributeType.Name == AttributeNames.CanBenNull);
        }

        private static bool TryGetSchemaPath(MethodDefinition method, out string path)
        {
            path = null;
            if (!method.IsGetter) return false;
            var declaringType = method.DeclaringType;
            var propName = method.Name.Substring("get_".Length);
            // The property is found again by stripping the get_ prefix from the getter's name.
            var attr = declaringType.Properties.First(i=>i.Name == propName).CustomAttributes.FirstOrDefault(i =>
                i.AttributeType.FullName == AttributeNames.SchemaPathFullName);
            if (attr == null) return false;
            path = (string)attr.ConstructorArguments[0].Value;
            return true;
        }

        private static bool IsInvokeInstruction(this Instruction instruction)
        {
            // ldftn and ldvirtftn let lambda and delegate bodies be walked, and newobj lets
            // constructors be walked.
            return instruction.OpCode == OpCodes.Call
                   || instruction.OpCode == OpCodes.Callvirt
                   || instruction.OpCode == OpCodes.Ldftn
                   || instruction.OpCode == OpCodes.Ldvirtftn
                   || instruction.OpCode == OpCodes.Jmp
                   || instruction.OpCode == OpCodes.Newobj;
        }
    }

    internal static class RefsOptimizer
    {
        /// <summary>
        /// This function will remove redundant sub references from list
        /// </summary>
        public static IEnumerable<string> Optimize(IEnumerable<string> allRefs)
        {
            var referencesParentalized =
                allRefs
                    .Distinct()
                    .Select(i => new
                    {
                        Path = i,
                        Parent = ParentPath(i)
                    })
                    .ToList();

            var allParents = referencesParentalized.Select(i => i.Parent).Distinct().ToHashSet();

            // Example: for \A and \A\B, the parents are \ and \A. Because \A is a parent, it is
            // removed and \A\B stays. First-occurrence order is kept.
            return referencesParentalized
                .Select(i => i.Path)
                .Where(i => !allParents.Contains(i));

            string ParentPath(string path)
            {
                // Paths use backslashes. Both \A (index 0) and A (index -1) get the root \ as
                // their parent.
                var index = path.LastIndexOf('\\');
                if (index <= 0) return "\\";
                return path.Substring(0, index);
            }
        }
    }
}
