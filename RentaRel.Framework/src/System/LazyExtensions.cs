/*
 * Makes a Lazy run its factory early. Force reads Value and returns the same instance, and Create
 * wraps a value that is already known and forces it.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace System
{
    public static class LazyExtensions
    {
        public static Lazy<T> Force<T>(this Lazy<T> lazy)
        {
            var x = lazy.Value;
            return lazy;
        }

        public static Task<T> GetValueAsync<T>(this Lazy<T> lazy)
        {
            return Task.Factory.StartNew(() => lazy.Value);
        }

        public static Lazy<T> Create<T>(T value)
        {
            return new Lazy<T>(() => value, false).Force();
        }
    }
}
