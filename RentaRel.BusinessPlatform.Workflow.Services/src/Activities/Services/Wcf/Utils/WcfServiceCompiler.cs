/*
 * Compiles C# source strings into one in-memory assembly with the CodeDOM C# provider, referencing
 * a fixed set of framework assemblies. Any compiler diagnostic turns into a single exception that
 * lists every diagnostic.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text;
using System.Xml;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf.Utils
{
    internal static class WcfServiceCompiler
    {
        /// <summary>
        /// A new array is built on each access. It holds the file locations of the assemblies that
        /// define core types, generic collections, LINQ, XML, DataTable, XDocument, data
        /// annotations, the WCF service model and data contracts, so generated proxy code can use
        /// them without its own references.
        /// </summary>
        internal static string[] DefaultAssemblies => new[]
        {
            typeof(int).Assembly.Location,
            typeof(System.Collections.Generic.Queue<>).Assembly.Location,
            typeof(Enumerable).Assembly.Location,
            typeof(XmlElement).Assembly.Location,
            typeof(DataTable).Assembly.Location,
            typeof(System.Xml.Linq.XDocument).Assembly.Location,
            typeof(DisplayAttribute).Assembly.Location,
            typeof(ServiceContractAttribute).Assembly.Location,
            typeof(DataMemberAttribute).Assembly.Location
        };

        public static Assembly Compile(string compilationPath, string[] sources)
        {
            using (var provider = new Microsoft.CSharp.CSharpCodeProvider())
            {
                var parameters = new CompilerParameters
                {
                    GenerateInMemory = true,
                    TempFiles = new TempFileCollection(compilationPath, false)
                };
                
                parameters.ReferencedAssemblies.AddRange(DefaultAssemblies);

                CompilerResults results = provider.CompileAssemblyFromSource(parameters, sources);
                
                // The Errors collection also holds warnings, so a warning alone is enough to
                // throw. Each listed line shows the error number, text, IsWarning flag and source
                // line.
                if (results?.Errors != null && results.Errors.Count > 0)
                {
                    StringBuilder errors = new StringBuilder();
                    foreach (CompilerError error in results.Errors)
                    {
                        errors.AppendLine(error.ErrorNumber + ": " + error.ErrorText + " " + error.IsWarning + " " + error.Line);
                    }
                    throw new Exception($"Wcf service compile errors:\n{errors}");
                }

                return results.CompiledAssembly;
            }
        }
    }
}
