/*
 * Asks each wrapped generator, in the order given, for a method and returns the first non-null
 * result. Select is lazy, so later generators are not called once one succeeds, and if every
 * generator returns null, First throws InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RentaRel.Framework.Serialization.Common
{
    public class CombinedMethodGenerator<T> : IMethodGenerator<T>
    {
        private readonly IReadOnlyList<IMethodGenerator<T>> _generators;

        public CombinedMethodGenerator(params IMethodGenerator<T>[] generators)
        {
            _generators = generators.ToList();
        }

        public T GenerateMethod(Type type, ICustomAttributeProvider attributeProvider)
        {
            return _generators.Select(i => i.GenerateMethod(type, attributeProvider)).First(i => i != null);
        }
    }
}
