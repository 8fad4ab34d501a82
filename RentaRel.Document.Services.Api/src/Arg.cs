using System;

namespace RentaRel.Document.Services.Api
{
    /// <summary>
    /// Argument checks that throw the standard argument exceptions, naming the argument.
    /// </summary>
    public static class Arg
    {
        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> when <paramref name="value"/> is <see langword="null"/>.
        /// </summary>
        public static void NotNull(string name, object value)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }

        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> when <paramref name="value"/> is <see langword="null"/>, and
        /// <see cref="ArgumentException"/> when it is empty.
        /// </summary>
        public static void NotNullNorEmpty(string name, string value)
        {
            NotNull(name, value);
            if (value.Length == 0)
                throw new ArgumentException("The value must not be empty.", name);
        }
    }
}
