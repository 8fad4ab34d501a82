/*
 * Rejects any value found in a common-password list embedded in the assembly. The list is read
 * once, on first use, into a static case-insensitive set, and each call to Validate is a single
 * lookup.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Account.ServiceLayer.Utils.CredentialsValidation;
using Account.ServiceLayer.Utils.CredentialsValidation.Abstract;

namespace RentaRel.Identity.Provider.ServiceLayer.Account.Utils.CredentialsValidation.Impl
{
    internal class CommonPasswordValidator : IRegexValidator
    {
        public ValidationResult Validate(string a_value)
        {
            // The match is exact and ignores case only, so if "abc123" is listed, "ABC123" is
            // rejected but "abc1234" passes.
            return new ValidationResult() { IsValid = !CommonPasswords.Contains(a_value) };
        }

        /// <summary>
        /// The static initializer loads the list on first use of the type, and all instances share
        /// it. If the resource cannot be read, the failure surfaces as a type initialization
        /// exception.
        /// </summary>
        private static HashSet<string> CommonPasswords { get; } = LoadPasswordList();

        private static HashSet<string> LoadPasswordList()
        {
            var resourceName = "RentaRel.Identity.Provider.ServiceLayer.Account.Resource.CommonPasswords12+.txt";
            var currentAssembly = typeof(CommonPasswordValidator).GetTypeInfo().Assembly;

            using (var stream = currentAssembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                // Duplicate lines, including ones that differ only in case, collapse into one
                // entry. The set is filled completely before the reader is disposed.
                return new HashSet<string>(ReadLines(reader), System.StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Yields lines lazily, so the reader must stay open until the caller has finished
        /// enumerating, as the HashSet constructor does above.
        /// </summary>
        internal static IEnumerable<string> ReadLines(StreamReader reader)
        {
            while (!reader.EndOfStream)
                yield return reader.ReadLine();
        }
    }
}
