/*
 * Guard helpers: one throws InvalidOperationException when a condition is false, the other throws
 * ArgumentNullException when a value is null.
 */
using System;

namespace Velrato.Core.Interfaces
{
    public static class Check
    {
        public static void AssertException(bool condition, string message)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message);
            }
        }

        public static void ArgumentNotNull(object argument, string message)
        {
            if (argument == null)
            {
                // The reported parameter name is always the literal "argument", not the caller's
                // parameter.
                throw new ArgumentNullException("argument", message);
            }
        }
    }
}
