using System;

namespace Hierarchy.ServiceLayer.Utils
{
    /// <summary>
    /// Check class contains methods for testing type invariants.
    /// </summary>
    public static class Check
    {
        /// <summary>
        /// Require - is a method for throwing ArgumentException with message when parameter of this function is false.
        /// </summary>
        /// <param name="a_assertion">boolean assertion - throw if false</param>
        /// <param name="a_message">message connected with thrown exception</param>
        public static void Require(bool a_assertion, string a_message)
        {
            // Throws only when the assertion is false. A true assertion returns with no effect.
            if (a_assertion == false)
            {
                // The message is passed as given, with no parameter name set.
                throw new ArgumentException(a_message);
            }
        }
    }
}
